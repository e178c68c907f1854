// Stand-in for UnityEngine.Network: legacy networking kept local, with no socket. This peer can be a server or a
// client; the host adds remote peers, delivers their RPCs and reads what this peer sent to them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Network
	{
		private const int SERVER_INDEX = 0;
		private const int FIRST_CLIENT_INDEX = 1;

		// An RPC this peer sent to other peers: Mode is set for a broadcast, Target for an RPC to one player.
		public sealed class SentRPC
		{
			internal NetworkView View;
			public string Method;
			public RPCMode? Mode;
			public NetworkPlayer? Target;
			internal NetworkPlayer Sender;
			public object[] Args;

			internal bool Buffered
			{
				get { return Mode == RPCMode.AllBuffered || Mode == RPCMode.OthersBuffered; }
			}
		}

		private static bool sm_isServer;
		private static bool sm_isClient;
		private static int sm_playerIndex;
		private static int sm_nextPeerIndex;
		private static int sm_nextViewID;
		private static int sm_listenPort;
		private static bool sm_useNat;
		private static List<NetworkPlayer> sm_connections = new List<NetworkPlayer>();

		public static int maxConnections;
		public static string natFacilitatorIP;
		public static int natFacilitatorPort;

		// Host side: what TestConnection answers, and every RPC sent to other peers.
		public static ConnectionTesterStatus ConnectionTestResult;
		public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();

		static Network()
		{
			Reset();
		}

		public static NetworkPlayer player
		{
			get { return new NetworkPlayer(sm_playerIndex); }
		}

		public static bool isServer
		{
			get { return sm_isServer; }
		}

		public static bool isClient
		{
			get { return sm_isClient; }
		}

		public static NetworkPlayer[] connections
		{
			get { return sm_connections.ToArray(); }
		}

		internal static bool IsConnected
		{
			get { return sm_isServer || sm_isClient; }
		}

		internal static int ListenPort
		{
			get { return sm_listenPort; }
		}

		internal static bool UseNat
		{
			get { return sm_useNat; }
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (IsConnected)
			{
				Debug.LogError("Failed to initialize network interface: a connection is already running.");
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			if (connections < 0 || listenPort < 0 || listenPort > 65535)
			{
				return NetworkConnectionError.IncorrectParameters;
			}
			sm_isServer = true;
			sm_playerIndex = SERVER_INDEX;
			sm_nextPeerIndex = FIRST_CLIENT_INDEX;
			maxConnections = connections;
			sm_listenPort = listenPort;
			sm_useNat = useNat;
			EngineHost.SendToAll("OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			return Connect(new string[] { IP }, remotePort);
		}

		public static NetworkConnectionError Connect(HostData hostData)
		{
			return Connect(hostData.ip, hostData.port);
		}

		// Joins a game the master server lists at that address and port as the first client; the server, with that
		// port, is then this peer's one connection.
		private static NetworkConnectionError Connect(string[] IPs, int remotePort)
		{
			if (IsConnected)
			{
				return NetworkConnectionError.AlreadyConnectedToServer;
			}
			if (IPs == null || IPs.Length == 0 || string.IsNullOrEmpty(IPs[0]))
			{
				return NetworkConnectionError.EmptyConnectTarget;
			}
			if (!MasterServer.IsHosted(IPs[0], remotePort))
			{
				EngineHost.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
				return NetworkConnectionError.ConnectionFailed;
			}
			sm_isClient = true;
			sm_playerIndex = FIRST_CLIENT_INDEX;
			sm_connections.Add(new NetworkPlayer(SERVER_INDEX, remotePort));
			EngineHost.SendToAll("OnConnectedToServer", null);
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			Disconnect(200);
		}

		public static void Disconnect(int timeout)
		{
			bool wasClient = sm_isClient;
			if (sm_isServer)
			{
				MasterServer.UnregisterHost();
			}
			sm_isServer = false;
			sm_isClient = false;
			sm_playerIndex = SERVER_INDEX;
			sm_connections.Clear();
			if (wasClient)
			{
				EngineHost.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
		}

		public static ConnectionTesterStatus TestConnection()
		{
			return ConnectionTestResult;
		}

		public static ConnectionTesterStatus TestConnection(bool forceTest)
		{
			return ConnectionTestResult;
		}

		public static ConnectionTesterStatus TestConnectionNAT()
		{
			return ConnectionTestResult;
		}

		public static NetworkViewID AllocateViewID()
		{
			int id = NextViewID();
			return IsConnected ? new NetworkViewID(id, sm_playerIndex) : NetworkViewID.OfThisPeer(id);
		}

		// Host side: an id owned by another peer, to give a view that peer owns.
		public static NetworkViewID AllocateViewID(NetworkPlayer owner)
		{
			return new NetworkViewID(NextViewID(), owner.m_index);
		}

		internal static int NextViewID()
		{
			return ++sm_nextViewID;
		}

		public static void Destroy(GameObject gameObject)
		{
			if (gameObject != null)
			{
				Object.Destroy(gameObject);
			}
		}

		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView view = NetworkView.Find(viewID);
			if (view != null)
			{
				Object.Destroy(view.gameObject);
			}
		}

		// Destroys the objects whose views have an id allocated to that player.
		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (NetworkView view in (NetworkView[])EngineHost.FindObjects(typeof(NetworkView), true, false))
			{
				if (view.m_viewID.hasOwner && view.m_viewID.owner == playerID)
				{
					Object.Destroy(view.gameObject);
				}
			}
		}

		// Drops the buffered RPCs that player sent; this peer keeps only its own.
		public static void RemoveRPCs(NetworkPlayer playerID)
		{
			SentRPCs.RemoveAll(s => s.Buffered && s.Sender == playerID);
		}

		public static void RemoveRPCs(NetworkViewID viewID)
		{
			SentRPCs.RemoveAll(s => s.Buffered && s.View != null && s.View.m_viewID == viewID);
		}

		public static void RemoveRPCsInGroup(int group)
		{
			SentRPCs.RemoveAll(s => s.Buffered && s.View != null && s.View.group == group);
		}

		// Host side: a client joins this server.
		public static NetworkPlayer AddRemotePeer()
		{
			if (!sm_isServer)
			{
				throw new InvalidOperationException("Only a server accepts remote peers.");
			}
			NetworkPlayer peer = new NetworkPlayer(sm_nextPeerIndex++);
			sm_connections.Add(peer);
			EngineHost.SendToAll("OnPlayerConnected", peer);
			return peer;
		}

		// Host side: a client leaves this server.
		public static void RemoveRemotePeer(NetworkPlayer peer)
		{
			if (sm_connections.Remove(peer))
			{
				EngineHost.SendToAll("OnPlayerDisconnected", peer);
			}
		}

		// Host side: an RPC from a remote peer runs here.
		public static void DeliverRPC(NetworkView view, string method, params object[] args)
		{
			view.RunRPC(method, args ?? new object[0]);
		}

		internal static void Record(NetworkView view, string method, RPCMode? mode, NetworkPlayer? target, object[] args)
		{
			SentRPCs.Add(new SentRPC { View = view, Method = method, Mode = mode, Target = target, Sender = player, Args = (object[])args.Clone() });
		}

		internal static void Reset()
		{
			sm_isServer = false;
			sm_isClient = false;
			sm_playerIndex = SERVER_INDEX;
			sm_nextPeerIndex = FIRST_CLIENT_INDEX;
			sm_nextViewID = 0;
			sm_listenPort = 0;
			sm_useNat = false;
			sm_connections.Clear();
			maxConnections = 0;
			natFacilitatorIP = "127.0.0.1";
			natFacilitatorPort = 50005;
			ConnectionTestResult = ConnectionTesterStatus.Error;
			SentRPCs.Clear();
		}
	}
}
