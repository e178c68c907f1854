// Stand-in for UnityEngine.NetworkMessageInfo: who sent an RPC, through which view, and when.
namespace UnityEngine
{
	public struct NetworkMessageInfo
	{
		private NetworkPlayer m_sender;
		private NetworkView m_networkView;
		private double m_timestamp;

		internal NetworkMessageInfo(NetworkPlayer sender, NetworkView view, double timestamp)
		{
			m_sender = sender;
			m_networkView = view;
			m_timestamp = timestamp;
		}

		internal NetworkPlayer sender
		{
			get { return m_sender; }
		}

		internal NetworkView networkView
		{
			get { return m_networkView; }
		}

		internal double timestamp
		{
			get { return m_timestamp; }
		}
	}
}
