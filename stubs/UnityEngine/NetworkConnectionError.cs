// Stand-in for UnityEngine.NetworkConnectionError: the results of starting or joining a game.
namespace UnityEngine
{
	public enum NetworkConnectionError
	{
		NoError = 0,
		CreateSocketOrThreadFailure,
		IncorrectParameters,
		EmptyConnectTarget,
		AlreadyConnectedToServer,
		ConnectionFailed
	}
}
