// Stand-in for UnityEngine.NetworkViewID: the id of a network view and the peer that owns it. An id without an
// explicit owner belongs to whichever peer this is.
namespace UnityEngine
{
	public struct NetworkViewID
	{
		internal int m_id;
		internal bool m_hasOwner;
		internal int m_owner;

		internal NetworkViewID(int id, int owner)
		{
			m_id = id;
			m_hasOwner = true;
			m_owner = owner;
		}

		public static NetworkViewID unassigned
		{
			get { return new NetworkViewID(); }
		}

		internal static NetworkViewID OfThisPeer(int id)
		{
			return new NetworkViewID { m_id = id };
		}

		internal bool hasOwner
		{
			get { return m_hasOwner; }
		}

		internal NetworkPlayer owner
		{
			get { return hasOwner ? new NetworkPlayer(m_owner) : Network.player; }
		}

		internal bool isMine
		{
			get { return owner == Network.player; }
		}

		public override string ToString()
		{
			return m_id == 0 ? "Unassigned" : "AllocatedID: " + m_id;
		}

		public override bool Equals(object other)
		{
			return other is NetworkViewID && ((NetworkViewID)other).m_id == m_id;
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		public static bool operator ==(NetworkViewID a, NetworkViewID b)
		{
			return a.m_id == b.m_id;
		}

		public static bool operator !=(NetworkViewID a, NetworkViewID b)
		{
			return a.m_id != b.m_id;
		}
	}
}
