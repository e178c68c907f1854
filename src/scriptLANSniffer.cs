/*
 * Finds and advertises games on the local network over UDP broadcast, through one instance that
 * persists across scene loads. Host binds a socket to the server port, and Update then broadcasts
 * a semicolon-separated advert to the client port once per interval. Search binds the client port
 * and chains asynchronous receives, and their callback parses each datagram into a
 * ReceivedMessage. On the main thread, Update merges ready messages into the server list by sender
 * IP and drops stale entries; GetServers and the Search overload with out parameters read that
 * list. sm_lock is shared by the receive callback, Update, Stop and Shut.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Text;

public sealed class scriptLANSniffer : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake keeps this slot, and any later copy is destroyed in Awake.
    /// </summary>
    public static scriptLANSniffer sm_this = null;
    private static UdpClient sm_objUDPClient;

    public const int MODE_IDLE = 0;
    public const int MODE_SEARCH = 1;
    public const int MODE_HOST = 2;

    /// <summary>
    /// Searchers bind this port and hosts send adverts to it, while a host's own socket binds
    /// SNIFFER_SERVER_PORT.
    /// </summary>
    private static int SNIFFER_CLIENT_PORT = 22043;
    // Where hosts send their advertisement.
    public static IPAddress sm_broadcastAddress = IPAddress.Broadcast;
    private static int SNIFFER_SERVER_PORT = 22044;

    public static int sm_mode = MODE_IDLE;
    private
    static float sm_timeLastMessageSent = 0f;
    static float sm_intervalMessageSending = 1f;
    /// <summary>
    /// A server whose last advert is older than this many seconds is dropped from the list.
    /// </summary>
    private float sm_timeServersLive = 5f;

    /// <summary>
    /// The receive callback fills the first list from another thread, and Update empties it every
    /// frame. The second list holds at most one entry per sender IP.
    /// </summary>
    static List<ReceivedMessage> sm_lstReceivedMessages = new List<ReceivedMessage>();
    static List<ReceivedMessage> sm_lstServers = new List<ReceivedMessage>();

    static private string sm_networkPlayerIPAddress = string.Empty;
    /// <summary>
    /// Update copies Time.time here each frame, and the receive callback stamps messages with this
    /// copy, so a message's time is that of the last Update before it arrived.
    /// </summary>
    static private float sm_time = 0f;
    static private object sm_lock = new object();

    private void Start()
    {
        sm_networkPlayerIPAddress = Network.player.ipAddress;
    }

    private void Awake()
    {
        if (sm_this != null)
        {
            // DestroyImmediate removes the duplicate at once, before its Start, Update or
            // OnDestroy logic can act on the shared statics.
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            sm_this = this;
        }
    }

    void OnDestroy()
    {
        // Closes whichever socket the current mode opened.
        if (sm_mode == MODE_HOST)
            Shut();
        else if (sm_mode == MODE_SEARCH)
            Stop();
    }

    void Update()
    {
        // The time is refreshed even while idle, so a later search starts with a current stamp.
        sm_time = Time.time;

        if (sm_mode == MODE_IDLE)
            return;

        lock (sm_lock)
        {
            if (sm_mode == MODE_SEARCH)
            {
                for (int i = 0; i < sm_lstReceivedMessages.Count; i++)
                {
                    ReceivedMessage r = sm_lstReceivedMessages[i];

                    // Messages of another game type, or with a numeric field that failed to parse,
                    // are skipped.
                    if (r.m_isReady)
                    {
                        bool isDuplicate = false;

                        for (int j = 0; j < sm_lstServers.Count; j++)
                        {
                            ReceivedMessage t = sm_lstServers[j];

                            // Servers are keyed by sender IP, so a newer advert from a host replaces
                            // its entry whole.
                            if (t.m_ip == r.m_ip)
                            {
                                isDuplicate = true;

                                // Only a strictly newer advert replaces the entry; an equal or
                                // older time keeps the existing one.
                                if (t.m_time < r.m_time)
                                {
                                    sm_lstServers[j] = r;
                                }
                            }
                        }

                        if (!isDuplicate)
                        {
                            sm_lstServers.Add(r);
                        }
                    }
                }

                {
                    // Removing an entry inside foreach invalidates the enumerator, so the scan
                    // restarts after each removal. It ends when a pass reaches the last entry
                    // without removing anything. With a live time of 5, an entry stamped at 10
                    // goes once sm_time passes 15.
                    bool noneExpired = false;

                    while (!noneExpired && sm_lstServers.Count > 0)
                    {
                        foreach (ReceivedMessage t in sm_lstServers)
                        {
                            if (sm_time > t.m_time + sm_timeServersLive)
                            {
                                sm_lstServers.Remove(t);

                                break;
                            }

                            if (sm_lstServers[sm_lstServers.Count - 1].Equals(t))
                            {
                                noneExpired = true;
                            }
                        }
                    }
                }

                // Every message is discarded after the merge, whether it was used or not.
                sm_lstReceivedMessages.Clear();
            }

            if (sm_mode == MODE_HOST)
            {
                // Returning here also releases the lock. With an interval of 1, every frame within
                // one second of the last send sends nothing.
                if (sm_time < sm_timeLastMessageSent + sm_intervalMessageSending)
                    return;

                sm_timeLastMessageSent = sm_time;

                // The field order matches the parse in Receive: game type, game name, connected
                // players, player limit, comment, then the game's server port.
                string sendThis = sm_gameTypeName + ";" + sm_gameName + ";" + sm_connectedPlayers + ";" + sm_playerLimit + ";" + sm_comment + ";" + sm_serverPort;

                byte[] bSendData = Encoding.ASCII.GetBytes(sendThis);
                sm_objUDPClient.Send(bSendData, bSendData.Length, new IPEndPoint(sm_broadcastAddress, SNIFFER_CLIENT_PORT));
            }
        }
    }

    [Obfuscar.Obfuscate]
    public static bool
    Search
    (
        out string serverIP,
        out int serverPort,
        int iD
    )
    {
        // Reads the iD-th entry of the current server list, or reports "ERROR" and port 0 when iD
        // is past its end.
        int count = sm_lstServers.Count;

        if (iD >= count)
        {
            serverIP = "ERROR";
            serverPort = 0;

            return false;
        }

        ReceivedMessage r = sm_lstServers[iD];

        serverIP = r.m_ip;
        serverPort = r.m_serverPort;

        return true;
    }

    [Obfuscar.Obfuscate]
    public static List<HostData> GetServers()
    {
        List<HostData> searchResults = new List<HostData>();

        foreach (ReceivedMessage r in sm_lstServers)
        {
            // Full hosts, and hosts whose comment scriptNetworkManager.checkCanConnectToHost
            // rejects, are left out, so result indices need not match the indices Search uses.
            if (r.m_connectedPlayers >= r.m_playerLimit)
                continue;

            if (!scriptNetworkManager.checkCanConnectToHost(r.m_comment))
                continue;

            HostData data = new HostData();

            data.comment = r.m_comment;
            data.connectedPlayers = r.m_connectedPlayers;
            data.gameName = r.m_gameName;
            data.ip = new string[1];
            data.ip[0] = r.m_ip;
            data.playerLimit = r.m_playerLimit;
            data.port = r.m_serverPort;

            searchResults.Add(data);
        }

        return searchResults;
    }

    [Obfuscar.Obfuscate]
    public static void SetPlayerCounts(int connectedPlayers, int playerLimit)
    {
        // The new counts go out with the next broadcast advert.
        sm_connectedPlayers = connectedPlayers;
        sm_playerLimit = playerLimit;
    }

    [Obfuscar.Obfuscate]
    public static void
    Host
    (
        string gameTypeName,
        string gameName,
        string comment,
        int serverPort
    )
    {
        // A second call while hosting changes nothing, including the name, comment and port.
        if (sm_mode == MODE_HOST)
            return;

        sm_mode = MODE_HOST;

        sm_objUDPClient = new UdpClient(SNIFFER_SERVER_PORT);
        sm_objUDPClient.EnableBroadcast = true;

        sm_gameTypeName = gameTypeName;
        sm_gameName = gameName;
        sm_comment = comment;
        sm_serverPort = serverPort;

        // Stamping the last send as now delays the first advert by one interval.
        sm_timeLastMessageSent = Time.time;
    }

    [Obfuscar.Obfuscate]
    public static void Shut()
    {
        if (sm_objUDPClient != null)
        {
            // Let go before it is closed, as Stop does.
            UdpClient client = sm_objUDPClient;
            lock (sm_lock)
            {
                sm_objUDPClient = null;
            }
            client.Close();
        }

        sm_mode = MODE_IDLE;
    }

    [Obfuscar.Obfuscate]
    public static void Search(string gameTypeName)
    {
        // A second call while searching is ignored, even with a different game type. Otherwise
        // both lists are cleared, so earlier results vanish, and the first receive is armed.
        if (sm_mode == MODE_SEARCH)
            return;

        sm_mode = MODE_SEARCH;

        sm_gameTypeName = gameTypeName;

        sm_objUDPClient = new UdpClient(SNIFFER_CLIENT_PORT);
        sm_objUDPClient.EnableBroadcast = true;

        sm_lstReceivedMessages.Clear();
        sm_lstServers.Clear();

        _receive();
    }

    [Obfuscar.Obfuscate]
    public static void Stop()
    {
        if (sm_objUDPClient != null)
        {
            // Let go before it is closed, so the receive the close completes finds it gone.
            UdpClient client = sm_objUDPClient;
            lock (sm_lock)
            {
                sm_objUDPClient = null;
            }
            client.Close();
        }

        sm_mode = MODE_IDLE;
    }

    [Obfuscar.Obfuscate]
    private static void _receive()
    {
        // The client itself is passed as the async state, so the callback can tell whether this
        // client is still the current one.
        sm_objUDPClient.BeginReceive(new System.AsyncCallback(Receive), sm_objUDPClient);
    }

    [Obfuscar.Obfuscate]
    private static void Receive(System.IAsyncResult objResult)
    {
        lock (sm_lock)
        {
            // EndReceive overwrites this placeholder endpoint with the sender's address.
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            byte[] bReceiveData = null;

            // A receive of a client that Stop let go does nothing, and arms none on a newer one.
            bool current = objResult.AsyncState == sm_objUDPClient;
            if (current)
            {
                // A socket error loses this message only; the next receive is armed below.
                try
                {
                    bReceiveData = sm_objUDPClient.EndReceive(objResult, ref sender);
                }
                catch (SocketException)
                {
                }
            }

            // Failed receives, stale clients and empty datagrams add no message.
            if (bReceiveData != null && bReceiveData.Length > 0)
            {
                string rMsg = Encoding.ASCII.GetString(bReceiveData);

                ReceivedMessage m = new ReceivedMessage();

                m.m_time = sm_time;
                m.m_ip = sender.Address.ToString();

                string[] fields = rMsg.Split(';');
                int count = fields.Length;

                // A message is ready only when its first field equals sm_gameTypeName and every
                // numeric field present parses. Missing trailing fields keep their defaults, so
                // "X;Game;1;4" with game type X is ready, with a null comment and port 0.
                if (count > 0 && fields[0] == sm_gameTypeName)
                {
                    m.m_isReady = true;
                }
                else
                {
                    m.m_isReady = false;
                }

                if (count > 1)
                {
                    m.m_gameName = fields[1];
                }
                if (count > 2)
                {
                    if (!int.TryParse(fields[2], out m.m_connectedPlayers))
                        m.m_isReady = false;
                }
                if (count > 3)
                {
                    if (!int.TryParse(fields[3], out m.m_playerLimit))
                        m.m_isReady = false;
                }
                if (count > 4)
                {
                    m.m_comment = fields[4];
                }
                if (count > 5)
                {
                    if (!int.TryParse(fields[5], out m.m_serverPort))
                        m.m_isReady = false;
                }

                sm_lstReceivedMessages.Add(m);
            }

            // A new receive is armed only while searching and only for the current client, so Stop
            // ends the chain.
            if (sm_mode == MODE_SEARCH && current)
                _receive();
        }
    }

    /// <summary>
    /// Being a struct, an entry is copied in and out of the lists and is replaced whole, never
    /// changed in place.
    /// </summary>
    private struct ReceivedMessage
    {
        public float m_time;
        public string m_ip;
        public int m_serverPort;

        public bool m_isReady;
        public string m_gameName;
        public int m_connectedPlayers;
        public int m_playerLimit;
        public string m_comment;
    }

    /// <summary>
    /// Waits one frame, then notifies every object before the network manager's cC is called.
    /// </summary>
    IEnumerator OnApplicationQuit()
    {
        yield return StartCoroutine(NotifyQuit());
    }

    [Obfuscar.Obfuscate]
    IEnumerator NotifyQuit()
    {
        // Waits one frame before notifying.
        yield return 0;

        GameObject[] gOs = (GameObject[])FindObjectsOfType(typeof(GameObject));

        foreach (GameObject gO in gOs)
        {
            // Every GameObject in the scene is sent "_" with the argument "7-5"; objects without
            // such a method are passed over without error.
            gO.SendMessage("_", "7-5", SendMessageOptions.DontRequireReceiver);
        }

        // The network manager's cC runs only after all objects have been sent the message.
        scriptNetworkManager.sm_this.cC();
    }

    /// <summary>
    /// These fields make up the advert; the defaults go out until Host and SetPlayerCounts set
    /// them.
    /// </summary>
    public static int sm_connectedPlayers = 0;
    public static int sm_playerLimit = 0;
    public static int sm_serverPort = 0;
    public static string sm_comment = "HI";
    public static string sm_gameName = "N/A";
    public static string sm_gameTypeName = "?";
}
