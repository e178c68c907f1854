// Stand-in for UnityEngine.NetworkView: its id and owner, and RPCs, which run the [RPC] methods of the scripts on
// its object on this peer and are recorded in Network.SentRPCs when they go to other peers.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public class NetworkView : Behaviour
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static ConcurrentDictionary<(Type, string), MethodInfo> sm_methods = new ConcurrentDictionary<(Type, string), MethodInfo>();

		[NonSerialized]
		internal NetworkViewID m_viewID;

		public int group;

		// A view without an id gets one, owned by this peer, when it is first asked for it.
		public NetworkViewID viewID
		{
			get
			{
				if (m_viewID.m_id == 0)
				{
					m_viewID = NetworkViewID.OfThisPeer(Network.NextViewID());
				}
				return m_viewID;
			}
			set { m_viewID = value; }
		}

		public bool isMine
		{
			get { return m_viewID.isMine; }
		}

		public static NetworkView Find(NetworkViewID viewID)
		{
			if (viewID.m_id == 0)
			{
				return null;
			}
			foreach (NetworkView view in (NetworkView[])EngineHost.FindObjects(typeof(NetworkView), true, false))
			{
				if (view.m_viewID == viewID)
				{
					return view;
				}
			}
			return null;
		}

		/// <summary>
		/// Any argument type is carried here; Unity's RPCs accept only int, float, string,
		/// NetworkPlayer, NetworkViewID, Vector3 and Quaternion arguments.
		/// </summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			args = args ?? new object[0];
			if (!Network.IsConnected)
			{
				Debug.LogError("Can't send RPC function since no connection was started.");
				return;
			}
			bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			bool remote = Network.connections.Length > 0 && !(mode == RPCMode.Server && Network.isServer);
			if (remote)
			{
				Network.Record(this, name, mode, null, args);
			}
			if (local)
			{
				RunRPC(name, args);
			}
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			args = args ?? new object[0];
			if (!Network.IsConnected)
			{
				Debug.LogError("Can't send RPC function since no connection was started.");
				return;
			}
			if (target == Network.player)
			{
				RunRPC(name, args);
			}
			else
			{
				Network.Record(this, name, null, target, args);
			}
		}

		internal void RunRPC(string name, object[] args)
		{
			bool found = false;
			foreach (Component c in gameObject.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				MethodInfo m = mb == null || mb.m_destroyed ? null : FindMethod(mb.GetType(), name);
				if (m == null)
				{
					continue;
				}
				found = true;
				object[] values = Arguments(m, args);
				if (values == null)
				{
					Debug.LogError("Sending RPC '" + name + "' failed: the arguments do not match the parameters of " + m.DeclaringType.Name + "." + name + ".");
					continue;
				}
				Messages.Run(mb, m, values);
			}
			if (!found)
			{
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'.");
			}
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			return sm_methods.GetOrAdd((type, name), key =>
			{
				for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(FLAGS))
					{
						if (m.Name == key.Item2 && m.IsDefined(typeof(RPC), false))
						{
							return m;
						}
					}
				}
				return null;
			});
		}

		// The values to call m with: args converted to its parameter types.
		private static object[] Arguments(MethodInfo m, object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length != args.Length)
			{
				return null;
			}
			object[] values = new object[ps.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type type = ps[i].ParameterType;
				object arg = args[i];
				if (arg == null ? type.IsValueType : !type.IsInstanceOfType(arg))
				{
					if (!(arg is IConvertible) || !(type.IsPrimitive || type.IsEnum || type == typeof(string)))
					{
						return null;
					}
					try
					{
						arg = type.IsEnum ? Enum.ToObject(type, arg) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return null;
					}
				}
				values[i] = arg;
			}
			return values;
		}
	}
}
