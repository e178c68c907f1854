// Stand-in for UnityEngine.HostData: a game listed by the master server.
namespace UnityEngine
{
	public sealed class HostData
	{
		public string gameType = "";
		public string gameName = "";
		public string comment = "";
		public int connectedPlayers;
		public int playerLimit;
		public string[] ip = new string[0];
		public int port;
		public bool useNat;
	}
}
