// Stand-in for UnityEngine.Camera: converts between screen and world for orthographic and perspective cameras,
// and sends the render messages each frame; nothing is drawn. Screen points are pixels from the bottom-left,
// with z the distance in world units in front of the camera.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private const double DEG_TO_RAD = System.Math.PI / 180.0;
		private const float NEAR_CLIP_PLANE = 0.3f;

		public bool orthographic;
		public float orthographicSize = 5f;
		internal float fieldOfView = 60f;
		public float farClipPlane = 1000f;
		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera camera in LiveCameras())
				{
					if (camera.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		private Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		private float aspect
		{
			get { return pixelRect.width / pixelRect.height; }
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, NEAR_CLIP_PLANE));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			float vx = r.width > 0f ? (position.x - r.x) / r.width : 0f;
			float vy = r.height > 0f ? (position.y - r.y) / r.height : 0f;
			float halfHeight = HalfHeightAt(position.z);
			Vector3 local = new Vector3((2f * vx - 1f) * halfHeight * aspect, (2f * vy - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeightAt(local.z);
			Rect r = pixelRect;
			float vx = 0.5f;
			float vy = 0.5f;
			if (halfHeight != 0f)
			{
				vx = (local.x / (halfHeight * aspect) + 1f) * 0.5f;
				vy = (local.y / halfHeight + 1f) * 0.5f;
			}
			return new Vector3(r.x + vx * r.width, r.y + vy * r.height, local.z);
		}

		// Half the height of the view, in world units, at a distance in front of the camera.
		private float HalfHeightAt(float distance)
		{
			if (orthographic)
			{
				return orthographicSize;
			}
			return (float)(distance * System.Math.Tan(fieldOfView * 0.5 * DEG_TO_RAD));
		}

		private static List<Camera> LiveCameras()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (GameObject go in EngineHost.AllObjects.ToArray())
			{
				foreach (Component c in go.m_components)
				{
					Camera camera = c as Camera;
					if (camera != null && EngineHost.IsEnabledAndActive(camera))
					{
						cameras.Add(camera);
					}
				}
			}
			return cameras;
		}

		// Each enabled camera on an active object, lowest depth first, sends OnPreCull, OnPreRender and OnPostRender to its object.
		internal static void RenderAll()
		{
			foreach (Camera camera in LiveCameras().OrderBy(c => c.depth))
			{
				foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
				{
					if (EngineHost.IsEnabledAndActive(camera))
					{
						Messages.Send(camera.m_gameObject, message, null, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
}
