// Stand-in for UnityEngine.Input: axes, keys, mouse and touches that the host sets and the scripts read.
// A change the host makes while frame N is current shows as Down/Up during frame N + 1, the next Step.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds input only in static fields that the Set methods write; no device is read.
	/// </summary>
	public static class Input
	{
		private struct KeyState
		{
			public bool m_held;
			public int m_downFrame;
			public int m_upFrame;
		}

		private static Dictionary<string, float> sm_axes = new Dictionary<string, float>();
		private static Dictionary<KeyCode, KeyState> sm_keys = new Dictionary<KeyCode, KeyState>();
		private static Vector3 sm_mousePosition = Vector3.zero;
		private static Touch[] sm_touches = new Touch[0];

		/// <summary>
		/// Returns the last value SetAxis stored, with no smoothing, and 0 for a name never set,
		/// whereas Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float value;
			return sm_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetKey(KeyCode key)
		{
			KeyState state;
			return sm_keys.TryGetValue(key, out state) && state.m_held;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			KeyState state;
			return sm_keys.TryGetValue(key, out state) && state.m_downFrame == Time.frameCount;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			KeyState state;
			return sm_keys.TryGetValue(key, out state) && state.m_upFrame == Time.frameCount;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static Vector3 mousePosition
		{
			get { return sm_mousePosition; }
		}

		public static int touchCount
		{
			get { return sm_touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return sm_touches[index];
		}

		public static void SetAxis(string axisName, float value)
		{
			sm_axes[axisName] = value;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			KeyState state;
			if (!sm_keys.TryGetValue(key, out state))
			{
				state.m_downFrame = -1;
				state.m_upFrame = -1;
			}
			if (state.m_held == down)
			{
				return;
			}
			state.m_held = down;
			if (down)
			{
				state.m_downFrame = Time.frameCount + 1;
			}
			else
			{
				state.m_upFrame = Time.frameCount + 1;
			}
			sm_keys[key] = state;
		}

		public static void SetMouseButton(int button, bool down)
		{
			SetKey(KeyCode.Mouse0 + button, down);
		}

		public static void SetMousePosition(Vector3 position)
		{
			sm_mousePosition = position;
		}

		public static void SetTouches(params Touch[] touches)
		{
			sm_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		internal static void Reset()
		{
			sm_axes.Clear();
			sm_keys.Clear();
			sm_mousePosition = Vector3.zero;
			sm_touches = new Touch[0];
		}
	}
}
