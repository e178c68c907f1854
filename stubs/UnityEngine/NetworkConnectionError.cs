// Stand-in for UnityEngine.NetworkConnectionError: the results of starting or joining a game.
namespace UnityEngine
{
	public enum NetworkConnectionError
	{
		NoError = 0,
		InternalDirectConnectFailed,
		EmptyConnectTarget,
		IncorrectParameters,
		CreateSocketOrThreadFailure,
		AlreadyConnectedToAnotherServer,
		ConnectionFailed,
		AlreadyConnectedToServer,
		TooManyConnectedPlayers,
		RSAPublicKeyMismatch,
		ConnectionBanned,
		InvalidPassword,
		NATTargetNotConnected,
		NATTargetConnectionLost,
		NATPunchthroughFailed
	}
}
