// Stand-in for UnityEngine.GameObject: components, activation, tags, messages and the search by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds its components in m_components with the Transform first, and takes m_isAsset from
	/// EngineHost.CreatingAssets when it is made. It hands activation changes, added components and
	/// messages to EngineHost and Messages, which run the lifecycle.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		internal bool m_awakened;
		private string m_tag = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool register)
		{
			m_name = name;
			m_isAsset = EngineHost.CreatingAssets;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (register)
			{
				EngineHost.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted here, whereas Unity throws when a tag that is not defined is
			// set.
			set { m_tag = value; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			var affected = EngineHost.ActiveHierarchy(this);
			m_activeSelf = value;
			EngineHost.ActivationChanged(affected);
		}

		public void SetActiveRecursively(bool state)
		{
			var affected = EngineHost.ActiveHierarchy(this);
			foreach (Transform t in m_transform.GetComponentsInChildren<Transform>(true))
			{
				t.m_gameObject.m_activeSelf = state;
			}
			EngineHost.ActivationChanged(affected);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = EngineHost.CreateComponent(type, this);
			EngineHost.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			return null;
		}

		internal T[] GetComponents<T>() where T : class
		{
			return (T[])(object)GetComponents(typeof(T));
		}

		internal Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					found.Add(c);
				}
			}
			return EngineHost.ToTypedArray<Component>(found, type);
		}

		internal T GetComponentInChildren<T>() where T : class
		{
			return m_transform.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			return m_transform.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			return m_transform.GetComponentsInChildren<T>(includeInactive);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		internal Camera camera { get { return GetComponent<Camera>(); } }
		internal AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, options);
		}

		public static GameObject Find(string name)
		{
			return EngineHost.FindGameObject(name);
		}

		/// <summary>
		/// Tags match by plain string comparison, so an undefined tag gives an empty array, whereas
		/// Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in (GameObject[])FindObjectsOfType(typeof(GameObject)))
			{
				if (go.m_tag == tag)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}
