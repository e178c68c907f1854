// Part of the UnityEngine stand-in: Instantiate as Unity does it. A deep copy of the hierarchy that copies what
// Unity serializes (public and [SerializeField] fields of serializable types, not [NonSerialized] ones); references
// inside the copied hierarchy point at the copies. The stand-in's own components copy all their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private const int MAX_DEPTH = 7;

		public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceRoot == null)
			{
				// Objects that are neither GameObjects nor components get a shallow
				// MemberwiseClone of every field, where Unity copies their serialized data
				// instead.
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", FLAGS).Invoke(original, null);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Transform[] sources = sourceRoot.transform.GetComponentsInChildren<Transform>(true);
			List<GameObject> copies = new List<GameObject>();
			foreach (Transform st in sources)
			{
				GameObject go = new GameObject(st.gameObject.m_name, false);
				go.m_activeSelf = st.gameObject.m_activeSelf;
				go.tag = st.gameObject.tag;
				go.layer = st.gameObject.layer;
				map[st.gameObject] = go;
				map[st] = go.transform;
				foreach (Component sc in st.gameObject.m_components)
				{
					if (sc is Transform || sc.m_destroyed)
					{
						continue;
					}
					Component c = (Component)Activator.CreateInstance(sc.GetType(), true);
					c.m_gameObject = go;
					go.m_components.Add(c);
					map[sc] = c;
				}
				copies.Add(go);
			}
			foreach (Transform st in sources)
			{
				Transform t = (Transform)map[st];
				if (st != sourceRoot.transform)
				{
					t.m_parent = (Transform)map[st.m_parent];
					t.m_parent.m_children.Add(t);
				}
				t.localPosition = st.localPosition;
				t.localRotation = st.localRotation;
				t.localScale = st.localScale;
				foreach (Component sc in st.gameObject.m_components)
				{
					object c;
					if (!(sc is Transform) && map.TryGetValue(sc, out c))
					{
						CopyComponent(sc, (Component)c, map);
					}
				}
			}
			GameObject root = (GameObject)map[sourceRoot];
			root.m_name = sourceRoot.m_name + "(Clone)";
			root.transform.localPosition = position ?? sourceRoot.transform.position;
			root.transform.localRotation = rotation ?? sourceRoot.transform.rotation;
			EngineHost.Spawned(copies);
			return (Object)map[original];
		}

		private static void CopyComponent(Component source, Component copy, Dictionary<object, object> map)
		{
			Behaviour b = source as Behaviour;
			if (b != null)
			{
				((Behaviour)copy).m_enabled = b.m_enabled;
			}
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				CopyFields(t, source, copy, map, 0);
			}
		}

		private static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		private static void CopyFields(Type t, object source, object copy, Dictionary<object, object> map, int depth)
		{
			bool engine = IsEngineType(t);
			foreach (FieldInfo f in t.GetFields(FLAGS))
			{
				if (f.IsNotSerialized || f.IsLiteral)
				{
					continue;
				}
				if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType, true)))
				{
					continue;
				}
				f.SetValue(copy, CopyValue(f.GetValue(source), engine, map, depth));
			}
		}

		private static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			}
			if (t.IsValueType && t.Namespace == "UnityEngine")
			{
				return true;
			}
			return !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
		}

		private static object CopyValue(object value, bool engine, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return value;
			}
			object mapped;
			if (value is Object)
			{
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					array.SetValue(CopyValue(source.GetValue(i), engine, map, depth), i);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, engine, map, depth));
				}
				return list;
			}
			if (engine || depth >= MAX_DEPTH)
			{
				return engine ? value : null;
			}
			object copy = Activator.CreateInstance(type, true);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				CopyFields(t, value, copy, map, depth + 1);
			}
			return copy;
		}
	}
}
