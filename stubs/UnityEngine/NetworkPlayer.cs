// Stand-in for UnityEngine.NetworkPlayer: a peer of the game, known by its index ("0" is the server), on this machine;
// a joined server keeps its port.
namespace UnityEngine
{
	public struct NetworkPlayer
	{
		private const string LOCAL_ADDRESS = "127.0.0.1";

		internal int m_index;
		private int m_port;

		internal NetworkPlayer(int index, int port = 0)
		{
			m_index = index;
			m_port = port;
		}

		public string ipAddress
		{
			get { return LOCAL_ADDRESS; }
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
