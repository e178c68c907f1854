// Stand-in for UnityEngine.NetworkDisconnection: why OnDisconnectedFromServer was sent.
namespace UnityEngine
{
	public enum NetworkDisconnection
	{
		Disconnected
	}
}
