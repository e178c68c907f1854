// Stand-in for UnityEngine.ConnectionTesterStatus: the answers of Network.TestConnection.
namespace UnityEngine
{
	/// <summary>
	/// Connection test outcomes, numbered from zero in this order.
	/// </summary>
	public enum ConnectionTesterStatus
	{
		Error,
		Undetermined,
		PublicIPIsConnectable,
		PublicIPPortBlocked,
		PublicIPNoServerStarted,
		LimitedNATPunchthroughPortRestricted,
		LimitedNATPunchthroughSymmetric,
		NATpunchthroughFullCone,
		NATpunchthroughAddressRestrictedCone
	}
}
