// Part of the UnityEngine stand-in: the host that plays Unity's part. It keeps the world of objects, runs the
// lifecycle messages, coroutines, Invoke and Destroy, steps frames and loads levels. Tests and the start program
// drive it: BuildScene, Assets, Step, SetLevelLoader, Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps live objects in sm_objects and asset objects apart in sm_assets, and delivers
	/// lifecycle messages through Messages, guided by flags on each object and behaviour
	/// (m_awakened, m_awakeCalled, m_startCalled, m_destroyed). Objects made inside BuildScene wait
	/// in sm_deferred until the outermost call returns; then every one is marked awakened before
	/// any Awake runs, so each Awake can reach the whole scene. Instantiate's copies take the same
	/// path through Spawned. Activation changes work by snapshot: callers take ActiveHierarchy
	/// before flipping flags, and ActivationChanged compares each object with its snapshot to send
	/// OnEnable or OnDisable. Each Step runs Start, FixedUpdate, physics, Update, coroutines,
	/// Invoke, LateUpdate and rendering, then destroys what is due and loads a requested level.
	/// </summary>
	public static class EngineHost
	{
		private struct Invocation
		{
			public MonoBehaviour m_target;
			public string m_method;
			public float m_due;
		}

		private static List<GameObject> sm_objects = new List<GameObject>();
		private static List<GameObject> sm_assets = new List<GameObject>();
		private static List<GameObject> sm_deferred = new List<GameObject>();
		private static List<Coroutine> sm_coroutines = new List<Coroutine>();
		private static List<Invocation> sm_invokes = new List<Invocation>();
		private static List<KeyValuePair<Object, float>> sm_destroyQueue = new List<KeyValuePair<Object, float>>();
		private static int sm_deferDepth;
		private static int sm_assetDepth;
		private static string sm_pendingLevel;
		private static Action<string> sm_levelLoader;
		private static List<string> sm_levelNames = new List<string>();

		// Every level loaded, in order; every exception a script threw inside a message, coroutine or Invoke.
		public static readonly List<string> LoadedLevels = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static event Action<string> LevelLoaded;

		internal static bool CreatingAssets
		{
			get { return sm_assetDepth > 0; }
		}

		// Creates objects as a scene holds them: their Awake and OnEnable run once build has set them all up.
		public static void BuildScene(Action build)
		{
			sm_deferDepth++;
			try
			{
				build();
			}
			finally
			{
				sm_deferDepth--;
			}
			if (sm_deferDepth == 0)
			{
				List<GameObject> deferred = new List<GameObject>(sm_deferred);
				sm_deferred.Clear();
				foreach (GameObject go in deferred)
				{
					go.m_awakened = true;
				}
				foreach (GameObject go in deferred)
				{
					if (!go.m_destroyed && go.activeInHierarchy)
					{
						Activate(go);
					}
				}
			}
		}

		// Objects created inside this scope are assets, as prefabs are: no lifecycle, not found by searches.
		public static IDisposable Assets()
		{
			sm_assetDepth++;
			return new Scope(() => sm_assetDepth--);
		}

		private sealed class Scope : IDisposable
		{
			private Action m_end;

			public Scope(Action end)
			{
				m_end = end;
			}

			public void Dispose()
			{
				m_end();
			}
		}

		public static void SetLevelLoader(Action<string> loader)
		{
			sm_levelLoader = loader;
		}

		public static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			RunStarts();
			// FixedUpdate and Physics.Step run exactly once per Step with the whole deltaTime,
			// whereas Unity runs them at a fixed timestep, zero or more times a frame.
			CallAll("FixedUpdate");
			Physics.Step(deltaTime);
			CallAll("Update");
			RunCoroutines();
			RunInvokes();
			CallAll("LateUpdate");
			Camera.RenderAll();
			EndFrame();
		}

		public static void Steps(int frames, float deltaTime)
		{
			for (int i = 0; i < frames; i++)
			{
				Step(deltaTime);
			}
		}

		// Sends a message to every active object, as the engine does for collisions, OnGUI and the like.
		internal static void SendToAll(string message, object value)
		{
			foreach (GameObject go in sm_objects.ToArray())
			{
				Messages.Send(go, message, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		// Ends the world: every object is destroyed without messages, so references the scripts keep in statics
		// compare equal to null, and the stand-in's own state starts afresh.
		public static void Reset()
		{
			foreach (GameObject go in sm_objects.Concat(sm_assets))
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components)
				{
					c.m_destroyed = true;
				}
			}
			sm_objects.Clear();
			sm_assets.Clear();
			sm_deferred.Clear();
			sm_coroutines.Clear();
			sm_invokes.Clear();
			sm_destroyQueue.Clear();
			sm_deferDepth = 0;
			sm_assetDepth = 0;
			sm_pendingLevel = null;
			sm_levelLoader = null;
			sm_levelNames.Clear();
			LoadedLevels.Clear();
			Exceptions.Clear();
			LevelLoaded = null;
			Time.Reset();
			Application.Reset();
			Input.Reset();
			Physics.Reset();
			AudioListener.Reset();
			Screen.Reset();
			Debug.Reset();
			Network.Reset();
			MasterServer.Reset();
			PlayerPrefs.Reset();
			global::UICamera.Reset();
			global::NGUITools.Reset();
		}

		internal static void ReportException(Exception e)
		{
			lock (Exceptions)
			{
				Exceptions.Add(e);
			}
			Debug.LogException(e);
		}

		internal static void Register(GameObject go)
		{
			if (go.m_isAsset)
			{
				sm_assets.Add(go);
				return;
			}
			sm_objects.Add(go);
			if (sm_deferDepth > 0)
			{
				sm_deferred.Add(go);
			}
			else
			{
				go.m_awakened = true;
			}
		}

		// Registers the objects Instantiate made and runs their Awake and OnEnable.
		internal static void Spawned(List<GameObject> copies)
		{
			foreach (GameObject go in copies)
			{
				Register(go);
			}
			foreach (GameObject go in copies)
			{
				if (go.m_awakened && go.activeInHierarchy)
				{
					Activate(go);
				}
			}
		}

		internal static Component CreateComponent(Type type, GameObject go)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform) || type.IsAbstract)
			{
				throw new ArgumentException("Cannot add component of type " + type);
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (go.GetComponent(rc.m_Type0) == null)
				{
					go.AddComponent(rc.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			return c;
		}

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.m_gameObject;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || go.m_isAsset || !go.m_awakened || !go.activeInHierarchy)
			{
				return;
			}
			Awaken(mb);
		}

		private static void Awaken(MonoBehaviour mb)
		{
			if (!mb.m_awakeCalled)
			{
				mb.m_awakeCalled = true;
				Messages.Deliver(mb, "Awake", null);
			}
			if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
			{
				Messages.Deliver(mb, "OnEnable", null);
			}
		}

		private static void Activate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed)
				{
					Awaken(mb);
				}
			}
		}

		private static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_awakeCalled && mb.m_enabled && !mb.m_destroyed)
				{
					Messages.Deliver(mb, "OnDisable", null);
				}
			}
			sm_coroutines.RemoveAll(co => co.m_owner.m_gameObject == go);
		}

		internal static List<KeyValuePair<GameObject, bool>> ActiveHierarchy(GameObject root)
		{
			List<KeyValuePair<GameObject, bool>> states = new List<KeyValuePair<GameObject, bool>>();
			foreach (Transform t in root.transform.GetComponentsInChildren<Transform>(true))
			{
				states.Add(new KeyValuePair<GameObject, bool>(t.m_gameObject, t.m_gameObject.activeInHierarchy));
			}
			return states;
		}

		internal static void ActivationChanged(List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (KeyValuePair<GameObject, bool> state in before)
			{
				GameObject go = state.Key;
				if (go.m_isAsset || !go.m_awakened || go.m_destroyed)
				{
					continue;
				}
				bool now = go.activeInHierarchy;
				if (now && !state.Value)
				{
					Activate(go);
				}
				else if (!now && state.Value)
				{
					Deactivate(go);
				}
			}
		}

		internal static bool IsEnabledAndActive(Behaviour b)
		{
			GameObject go = b.m_gameObject;
			return b.m_enabled && !b.m_destroyed && go != null && !go.m_isAsset && go.m_awakened && go.activeInHierarchy;
		}

		internal static void EnabledChanged(Behaviour b, bool wasOn)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			bool isOn = IsEnabledAndActive(b);
			if (mb == null || isOn == wasOn)
			{
				return;
			}
			if (isOn)
			{
				Awaken(mb);
			}
			else if (mb.m_awakeCalled)
			{
				Messages.Deliver(mb, "OnDisable", null);
			}
		}

		private static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in sm_objects.ToArray())
			{
				foreach (Component c in go.m_components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && IsEnabledAndActive(mb))
					{
						live.Add(mb);
					}
				}
			}
			return live;
		}

		private static void RunStarts()
		{
			bool started = true;
			while (started)
			{
				started = false;
				foreach (MonoBehaviour mb in LiveBehaviours())
				{
					if (!mb.m_startCalled && mb.m_awakeCalled && IsEnabledAndActive(mb))
					{
						mb.m_startCalled = true;
						started = true;
						Messages.Deliver(mb, "Start", null);
					}
				}
			}
		}

		private static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.m_startCalled && IsEnabledAndActive(mb))
				{
					Messages.Deliver(mb, message, null);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			co.m_frame = Time.frameCount;
			Advance(co);
			if (!co.m_done)
			{
				sm_coroutines.Add(co);
			}
			return co;
		}

		private static void Advance(Coroutine co)
		{
			try
			{
				if (!co.m_routine.MoveNext())
				{
					co.m_done = true;
					return;
				}
			}
			catch (Exception e)
			{
				co.m_done = true;
				ReportException(e);
				return;
			}
			co.m_waitingFor = co.m_routine.Current;
			YieldInstruction wait = co.m_waitingFor as YieldInstruction;
			if (wait != null)
			{
				wait.Started();
			}
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in sm_coroutines.ToArray())
			{
				if (co.m_done || co.m_frame == Time.frameCount)
				{
					continue;
				}
				if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
				{
					co.m_done = true;
					continue;
				}
				YieldInstruction wait = co.m_waitingFor as YieldInstruction;
				if (wait != null && wait.KeepWaiting())
				{
					continue;
				}
				co.m_frame = Time.frameCount;
				Advance(co);
			}
			sm_coroutines.RemoveAll(co => co.m_done);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			sm_invokes.Add(new Invocation { m_target = target, m_method = method, m_due = Time.time + time });
		}

		private static void RunInvokes()
		{
			foreach (Invocation inv in sm_invokes.ToArray())
			{
				if (inv.m_due > Time.time)
				{
					continue;
				}
				sm_invokes.Remove(inv);
				if (inv.m_target == null || !inv.m_target.m_gameObject.activeInHierarchy)
				{
					continue;
				}
				Messages.Deliver(inv.m_target, inv.m_method, null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			sm_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void EndFrame()
		{
			foreach (KeyValuePair<Object, float> entry in sm_destroyQueue.ToArray())
			{
				if (entry.Value <= Time.time)
				{
					sm_destroyQueue.Remove(entry);
					if (entry.Key != null)
					{
						DestroyNow(entry.Key);
					}
				}
			}
			if (sm_pendingLevel != null)
			{
				LoadPendingLevel();
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				Transform[] all = go.transform.GetComponentsInChildren<Transform>(true);
				foreach (Transform t in all)
				{
					Deactivate(t.m_gameObject);
				}
				foreach (Transform t in all)
				{
					foreach (Component c in t.m_gameObject.m_components.ToArray())
					{
						DestroyComponent(c, false);
					}
				}
				foreach (Transform t in all)
				{
					t.m_gameObject.m_destroyed = true;
					t.m_destroyed = true;
					sm_objects.Remove(t.m_gameObject);
					sm_assets.Remove(t.m_gameObject);
				}
				if (go.transform.m_parent != null)
				{
					go.transform.m_parent.m_children.Remove(go.transform);
				}
				return;
			}
			Component component = obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted.");
					return;
				}
				DestroyComponent(component, true);
				return;
			}
			obj.m_destroyed = true;
		}

		private static void DestroyComponent(Component c, bool disable)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_destroyed && mb.m_awakeCalled)
			{
				if (disable && IsEnabledAndActive(mb))
				{
					Messages.Deliver(mb, "OnDisable", null);
				}
				Messages.Deliver(mb, "OnDestroy", null);
			}
			if (mb != null)
			{
				sm_coroutines.RemoveAll(co => co.m_owner == mb);
				sm_invokes.RemoveAll(i => i.m_target == mb);
			}
			if (!(c is Transform))
			{
				c.m_gameObject.m_components.Remove(c);
			}
			c.m_destroyed = true;
		}

		internal static void RequestLevel(string name)
		{
			sm_pendingLevel = name;
		}

		internal static int LevelIndex(string name)
		{
			int index = sm_levelNames.IndexOf(name);
			if (index < 0)
			{
				sm_levelNames.Add(name);
				index = sm_levelNames.Count - 1;
			}
			return index;
		}

		private static void LoadPendingLevel()
		{
			string name = sm_pendingLevel;
			sm_pendingLevel = null;
			foreach (GameObject go in sm_objects.ToArray())
			{
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
			sm_destroyQueue.Clear();
			Application.SetLoadedLevel(name, LevelIndex(name));
			LoadedLevels.Add(name);
			Time.LevelLoaded();
			if (LevelLoaded != null)
			{
				LevelLoaded(name);
			}
			if (sm_levelLoader != null)
			{
				BuildScene(() => sm_levelLoader(name));
			}
			SendToAll("OnLevelWasLoaded", LevelIndex(name));
		}

		internal static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
		}

		internal static Object[] FindObjects(Type type, bool includeInactive, bool includeAssets)
		{
			List<Object> found = new List<Object>();
			IEnumerable<GameObject> pool = includeAssets ? sm_objects.Concat(sm_assets) : sm_objects;
			foreach (GameObject go in pool.ToArray())
			{
				if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy))
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						found.Add(c);
					}
				}
			}
			return ToTypedArray<Object>(found, type);
		}

		internal static T[] ToTypedArray<T>(List<T> items, Type elementType)
		{
			Array array = Array.CreateInstance(elementType, items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				array.SetValue(items[i], i);
			}
			return (T[])(object)array;
		}

		internal static GameObject FindGameObject(string name)
		{
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			foreach (GameObject go in sm_objects)
			{
				if (go.m_name != parts[0] || go.m_destroyed || !go.activeInHierarchy || (parts.Length > 1 && go.transform.m_parent != null))
				{
					continue;
				}
				if (parts.Length == 1)
				{
					return go;
				}
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.m_gameObject.activeInHierarchy)
				{
					return t.m_gameObject;
				}
			}
			return null;
		}

		internal static List<GameObject> AllObjects
		{
			get { return sm_objects; }
		}
	}
}
