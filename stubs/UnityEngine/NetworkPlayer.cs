// Stand-in for UnityEngine.NetworkPlayer: a peer of the game, known by its index ("0" is the server); a joined server
// keeps its address and port.
namespace UnityEngine
{
	public struct NetworkPlayer
	{
		private const string LOCAL_ADDRESS = "127.0.0.1";

		internal int m_index;
		private string m_ipAddress;
		private int m_port;

		internal NetworkPlayer(int index, string ipAddress = null, int port = 0)
		{
			m_index = index;
			m_ipAddress = ipAddress;
			m_port = port;
		}

		// This machine's, unless the peer is a server this peer joined at another address.
		public string ipAddress
		{
			get { return m_ipAddress ?? LOCAL_ADDRESS; }
		}

		public int port
		{
			get { return m_port; }
		}

		public string externalIP
		{
			get { return LOCAL_ADDRESS; }
		}

		public override string ToString()
		{
			return m_index.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public override bool Equals(object other)
		{
			return other is NetworkPlayer && ((NetworkPlayer)other).m_index == m_index;
		}

		public override int GetHashCode()
		{
			return m_index;
		}

		public static bool operator ==(NetworkPlayer a, NetworkPlayer b)
		{
			return a.m_index == b.m_index;
		}

		public static bool operator !=(NetworkPlayer a, NetworkPlayer b)
		{
			return a.m_index != b.m_index;
		}
	}
}
