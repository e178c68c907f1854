// Stand-in for UnityEngine.MasterServer: a master server inside the process. This peer's server registers itself;
// the host may add other games; the host list shows the games of the requested type.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class MasterServer
	{
		private static List<HostData> sm_hosts = new List<HostData>();
		private static HostData sm_ownHost;
		private static string sm_requestedType;

		public static string ipAddress;
		public static int port;

		static MasterServer()
		{
			Reset();
		}

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer)
			{
				Debug.LogError("Cannot register a host: the server is not initialized.");
				return;
			}
			UnregisterHost();
			sm_ownHost = new HostData();
			sm_ownHost.gameType = gameTypeName ?? "";
			sm_ownHost.gameName = gameName ?? "";
			sm_ownHost.comment = comment ?? "";
			sm_ownHost.ip = new string[] { Network.player.ipAddress };
			sm_ownHost.port = Network.ListenPort;
			sm_ownHost.useNat = Network.UseNat;
			sm_hosts.Add(sm_ownHost);
		}

		public static void UnregisterHost()
		{
			if (sm_ownHost != null)
			{
				sm_hosts.Remove(sm_ownHost);
				sm_ownHost = null;
			}
		}

		// Host side: a game another machine registered.
		public static void AddHost(HostData host)
		{
			sm_hosts.Add(host);
		}

		public static void RequestHostList(string gameTypeName)
		{
			sm_requestedType = gameTypeName ?? "";
		}

		public static HostData[] PollHostList()
		{
			if (sm_requestedType == null)
			{
				return new HostData[0];
			}
			if (sm_ownHost != null)
			{
				sm_ownHost.connectedPlayers = Network.connections.Length + 1;
				sm_ownHost.playerLimit = Network.maxConnections + 1;
			}
			return sm_hosts.FindAll(h => h.gameType == sm_requestedType).ToArray();
		}

		public static void ClearHostList()
		{
			sm_requestedType = null;
		}

		// Whether a game listed here, of any type, is at that address and port.
		internal static bool IsHosted(string ip, int port)
		{
			return sm_hosts.Exists(h => h.port == port && System.Array.IndexOf(h.ip, ip) >= 0);
		}

		internal static void Reset()
		{
			sm_hosts.Clear();
			sm_ownHost = null;
			sm_requestedType = null;
			ipAddress = "127.0.0.1";
			port = 23466;
		}
	}
}
