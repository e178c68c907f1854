/// <summary>
/// Holds the address and port of a matchmaking server and a NAT facilitator plus a display name,
/// and ToString prints both endpoints as host:port pairs.
/// </summary>
public sealed class scriptMatchMakingServer
{
    public string m_mmsIP;
    public int m_mmsPort;
    public string m_natFacilitatorIP;
    public int m_natFacilitatorPort;

    public string m_screenName = "N/A";

    // ---------------------------
    public override string ToString()
    {
        return string.Format("ip - {0}:{1}, natIp - {2}:{3}", m_mmsIP, m_mmsPort, m_natFacilitatorIP, m_natFacilitatorPort);
    }
}
