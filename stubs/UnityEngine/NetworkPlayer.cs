// Stand-in for UnityEngine.NetworkPlayer: a peer of the game, known by its index ("0" is the server).
namespace UnityEngine
{
	public struct NetworkPlayer
	{
		private const string LOCAL_ADDRESS = "127.0.0.1";

		internal int m_index;

		internal NetworkPlayer(int index)
		{
			m_index = index;
		}

		public string ipAddress
		{
			get { return LOCAL_ADDRESS; }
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
