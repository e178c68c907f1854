using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#if !UNITY_FLASH
using System.Security.Policy;
#endif
using System.Globalization;

public sealed class scriptNetworkManager : MonoBehaviour 
{
	public static scriptNetworkManager sm_this = null;

	public enum ServerMode
	{
		System,
		Personal,
	}

	public static readonly string VERSION = "MULTISPACEv108";
	public static int SERVER_PORT = 25002;
	private static ServerMode sm_currentServerMode = ServerMode.System;
	private static ServerMode sm_nextServerMode = ServerMode.System;
	private static int sm_currentMatchMakingServerIndex = 0;
	private static int sm_nextMatchMakingServerIndex = 0;
	public static List<scriptMatchMakingServer> sm_systemMatchMakingServers = new List<scriptMatchMakingServer>();
	public static List<scriptMatchMakingServer> sm_personalMatchMakingServers = new List<scriptMatchMakingServer>();
	private static float timeoutHostList = 0.0f;
	private static float sm_lastHostListRequest = -1000.0f; // make sure we never block a host-list request at startup
	private static float sm_hostListRefreshTimeout = 10.0f;	// make sure this is comfortably above the masterserver update frequency, otherwise the list won't refresh reliably
	private static ConnectionTesterStatus sm_connectionTestResult = ConnectionTesterStatus.Undetermined;
	private static bool sm_filterNATHosts = false;
	private static bool sm_probingPublicIP = false;
	private static bool sm_serverUsesMasterServer = false;
	private static bool sm_doneTesting = false;
	private static float sm_probeEndTime = 0.0f;
	private static bool sm_useNat = false;
	public static string sm_testMessage = "Undetermined NAT capabilities";
	
	private static float sm_hardResetTimerS = -1.0f;
	
	public static bool sm_networkInit = false;
	public static bool sm_mmRequested = false;
	public static bool sm_mmRequestGot = false;

	///////////////////////////////////////////////////////////////////////////

		
	public static int sm_networkPlayersN = 0;

	///////////////////////////////////////////////////////////////////////////

	public static string sm_versionCC = "00";
	public static string sm_versionOS = "00";

	/////////////////////////////////////////////////////////////////

	void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		scriptMisc.DebugLog(info.ToString(), true);
	}

	/////////////////////////////////////////////////////////////////

	void OnFailedToConnect(NetworkConnectionError info)
	{
		scriptMisc.DebugLog(info.ToString(), true);
	}

	///////////////////////////////////////////////////////////////////////////
	
	void Awake()
	{
		if(sm_this != null)
		{
			DestroyImmediate(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		sm_this = this;
	}

	///////////////////////////////////////////////////////////////////////////
	
	void Start()
	{
		if(!sm_mmRequested)
		{
			sm_mmRequested = true;
			version();
		}

		GameObject ouyaGo = GameObject.Find("OuyaGameObject");
		if(ouyaGo != null)
		{
			sm_versionOS = "OUYA";
		}
		else
		{
			sm_versionOS = "ANDROID";
		}
	}

	///////////////////////////////////////////////////////////////////////////

	/// Fetches the list of matchmaking servers.
	[Obfuscar.Obfuscate]
	public void version()
	{
		if(Application.genuineCheckAvailable && !Application.genuine)
		{
			return;
		}

		if(	(CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "zho")
				|| (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh")
				|| (Application.systemLanguage == SystemLanguage.Chinese))
		{
			return;
		}

		WWW www = new WWW("http://matchmaking.example/Multispace/multiSpace-A1233883.php");

		StartCoroutine(WaitVersion(www));
	}

	///////////////////////////////////////////////////////////////////////////

	/// Fetches the list of matchmaking servers.
	[Obfuscar.Obfuscate]
	public void cC()
	{
		if(Application.genuineCheckAvailable && !Application.genuine)
		{
			return;
		}

		WWW www = new WWW("http://matchmaking.example/Multispace/multiSpace-A1741912.php");

		StartCoroutine(WaitVersion(www));
	}

	///////////////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	private static System.Collections.IEnumerator WaitVersion(WWW www)
	{
		yield return www;

		// check for errors; a reply without the '!' after the country is one too
		if(www.error == null && www.text.IndexOf('!') >= 0)
		{
			string[] blocks = www.text.Split('!');
			sm_versionCC = blocks[0];
			string[] sites = blocks[1].Split(',');

			sm_systemMatchMakingServers.Clear();

			try
			{
				foreach(string site in sites)
				{
					string[] data = site.Split(':');
					if((data == null) || (data.Length < 5))
					{
						continue;
					}

					scriptMatchMakingServer server = new scriptMatchMakingServer();

					server.m_screenName = data[0];	
					server.m_mmsIP = data[1];
					server.m_mmsPort = System.Int32.Parse(data[2]);
					server.m_natFacilitatorIP = data[3];
					server.m_natFacilitatorPort = System.Int32.Parse(data[4]);

					sm_systemMatchMakingServers.Add(server);
				}
			}
			catch
			{
			}
			sm_networkInit = false;
		}

		sm_mmRequestGot = true;
	}

	///////////////////////////////////////////////////////////////////////////
	
	void Update()
	{
		if(	(sm_currentServerMode != sm_nextServerMode)
			||
			(sm_nextMatchMakingServerIndex != sm_currentMatchMakingServerIndex))
		{
			sm_currentServerMode = sm_nextServerMode;
			sm_currentMatchMakingServerIndex = sm_nextMatchMakingServerIndex;

			disconnectFromMMServer();
			restartMatchMaking();
		}

		if(sm_hardResetTimerS > 0.0f)
		{
			sm_hardResetTimerS = sm_hardResetTimerS - Time.deltaTime;
			if(sm_hardResetTimerS <= 0.0f)
			{
				hardReset();
			}
		}

		if(!sm_networkInit)
		{
			restartMatchMaking();
		}

		if(!sm_doneTesting)
		{
			checkNAT();
		}
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void setMatchMakingServer(int serverIndex, ServerMode mode)
	{
		MasterServer.ClearHostList();

		if(	(mode == sm_currentServerMode)
			&&
			(serverIndex == sm_currentMatchMakingServerIndex))
		{
			return;
		}

		sm_nextMatchMakingServerIndex = serverIndex;
		sm_nextServerMode = mode;
	}

	/////////////////////////////////////////////////////////////////
	
	[Obfuscar.Obfuscate]
	private void restartMatchMaking()
	{
		List<scriptMatchMakingServer> servers = (sm_currentServerMode == ServerMode.System)
			? sm_systemMatchMakingServers : sm_personalMatchMakingServers;

		if(sm_currentMatchMakingServerIndex < servers.Count)
		{
			scriptMatchMakingServer server = servers[sm_currentMatchMakingServerIndex];
			MasterServer.ipAddress = server.m_mmsIP;
			MasterServer.port = server.m_mmsPort;
			Network.natFacilitatorIP = server.m_natFacilitatorIP;
			Network.natFacilitatorPort = server.m_natFacilitatorPort;
		}

		sm_connectionTestResult = Network.TestConnection();
		sm_networkInit = true;
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void setMasterServerIPPort(string ipAddress, int port)
	{
		if(MasterServer.ipAddress != ipAddress)
		{
			MasterServer.ipAddress = ipAddress;
			MasterServer.port = port;
		}

		if(MasterServer.port != port)
		{
			MasterServer.port = port;
		}
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	private void checkNAT()
	{
		sm_connectionTestResult = Network.TestConnection();
		switch(sm_connectionTestResult)
		{
			case ConnectionTesterStatus.Error:
				sm_testMessage = "Problem determining NAT capabilities. Restarting connection test...";
				sm_doneTesting = true;
				if(sm_hardResetTimerS <= 0.0f)
				{
					sm_hardResetTimerS = 3.0f;
				}
				break;
			case ConnectionTesterStatus.Undetermined:
				sm_testMessage = "Undetermined NAT capabilities. Please wait. Testing more...";
				sm_doneTesting = false;
				break;
			case ConnectionTesterStatus.PublicIPIsConnectable:
				sm_testMessage = "Directly connectable public IP address.";
				sm_useNat = false;
				sm_doneTesting = true;
				break;
			case ConnectionTesterStatus.PublicIPPortBlocked:
				sm_testMessage = "Non-connectble public IP address (port " + SERVER_PORT + " blocked), running a server is impossible.";
				sm_useNat = false;
				if(!sm_probingPublicIP)
				{
					scriptMisc.DebugLog("Testing if firewall can be circumvented", true);
					sm_connectionTestResult = Network.TestConnectionNAT();
					sm_probingPublicIP = true;
					sm_probeEndTime = Time.time + 10;
				}
				else if(Time.time > sm_probeEndTime)
				{
					sm_probingPublicIP = false;		// reset
					sm_useNat = true;
					sm_doneTesting = true;
				}
				break;
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				sm_testMessage = "Public IP address but server not initialized. Restarting connection test...";
				if(sm_hardResetTimerS <= 0.0f)
				{
					sm_hardResetTimerS = 3.0f;
				}
				break;
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
				sm_testMessage = "Limited NAT punchthrough. Cannot connect to all NAT servers.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				sm_testMessage = "Limited NAT punchthrough. Cannot connect to all NAT servers. Running a server is ill adviced as not all can connect.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				sm_testMessage = "NAT punchthrough capable. Can communicate with all servers and clients. Enabling NAT punchthrough.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			case ConnectionTesterStatus.NATpunchthroughFullCone:
				sm_testMessage = "NAT punchthrough capable. Can communicate with all servers and clients. Enabling NAT punchthrough.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			default:
				sm_testMessage = "Error in test routine, got " + sm_connectionTestResult;
				break;
		}
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static NetworkConnectionError startServer(bool useMasterServer, int maxPlayers, string matchName, string myPlayerName)
	{
		if((matchName == null) || (matchName == string.Empty))
		{
			matchName = "???";
		}
		scriptMatchData.sm_matchName = matchName;

		myPlayerName = myPlayerName + "^" + sm_versionCC;

		if(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry)
		{
			myPlayerName += "^" + "Y";
		}
		else
		{
			myPlayerName += "^" + "N";
		}

		myPlayerName = myPlayerName + "^" + sm_versionOS;

		if(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS)
		{
			myPlayerName += "^" + "Y";
		}
		else
		{
			myPlayerName += "^" + "N";
		}

		NetworkConnectionError result = Network.InitializeServer(maxPlayers - 1, SERVER_PORT, sm_useNat);
		if(result == NetworkConnectionError.NoError)
		{
			if(useMasterServer)
			{
				MasterServer.RegisterHost(VERSION, matchName, myPlayerName);
			}
			else
			{
				scriptLANSniffer.Host(VERSION, matchName, myPlayerName, SERVER_PORT);
			}
			sm_serverUsesMasterServer = useMasterServer;
		}

		return result;
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static bool checkCanConnectToHost(string playerName)
	{
		string[] dataArray = playerName.Split('^');
		if((dataArray == null) || (dataArray.Length < 5))
		{
			Debug.Log("MALFORMED MATCH DATA PACKET");
			return false;
		}
		string serverVersionCC = dataArray[1];
		string isCCEnabled = dataArray[2];
		string serverVersionOS = dataArray[3];
		string isOSEnabled = dataArray[4];

		string myVersionCC = sm_versionCC;
		string myVersionOS = sm_versionOS;

		if((isCCEnabled == "Y") && (serverVersionCC != myVersionCC))
		{
			Debug.Log("SERVER DOESN'T ALLOW US - CC - m" + myVersionCC + " s" + serverVersionCC);
			return false;
		}

		if((isOSEnabled == "Y") && (serverVersionOS != myVersionOS))
		{
			Debug.Log("SERVER DOESN'T ALLOW US - OS - m" + myVersionOS + " s" + serverVersionOS);
			return false;
		}

		if(	scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry 
			&& 
			(serverVersionCC != myVersionCC))
		{
			Debug.Log("WE DON'T ALLOW SERVER - CC - m" + myVersionCC + " s" + serverVersionCC);
			return false;
		}
		
		if(	scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS 
			&& 
			(serverVersionOS != myVersionOS))
		{
			Debug.Log("WE DON'T ALLOW SERVER - OS - m" + myVersionOS + " s" + serverVersionOS);
			return false;
		}

		return true;
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static string getPlayerNameOnly(string playerName)
	{
		string[] dataArray = playerName.Split('^');
		return(dataArray[0]);
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void disconnectFromMMServer()
	{
		if(Network.isServer)
		{
			stopServer();
		}
		else
		{
			stopClient();
		}
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void stopServer()
	{
		Network.Disconnect();
		unregisterHostInServer();
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void unregisterHostInServer()
	{
		if(sm_serverUsesMasterServer)
		{
			MasterServer.UnregisterHost();
			if(Network.isServer)
			{
				MasterServer.RegisterHost(VERSION, "N/A", "N/A");
			}
		}
		else
		{
			scriptLANSniffer.Shut();
		}
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void stopClient()
	{
		Network.Disconnect();
		MasterServer.UnregisterHost();
		MasterServer.ClearHostList();
	}

	/////////////////////////////////////////////////////////////////
	
	[Obfuscar.Obfuscate]
	public static void onServerStartUp(scriptGameController gC)
	{
		if(Network.isClient)
		{
			return;
		}
		gC.OnServerInitialized();
	}

	/////////////////////////////////////////////////////////////////
	
	[Obfuscar.Obfuscate]
	public static void hardReset()
	{
		sm_probingPublicIP = false;
		sm_doneTesting = false;
		sm_connectionTestResult = Network.TestConnection(true);
	}

	/////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void requestHostList(bool force)
	{
		if(!force && Time.realtimeSinceStartup < sm_lastHostListRequest + sm_hostListRefreshTimeout)
			return;

		MasterServer.ClearHostList();
		MasterServer.RequestHostList(VERSION);
		sm_lastHostListRequest = Time.realtimeSinceStartup;
	}

	/////////////////////////////////////////////////////////////////
	
	[Obfuscar.Obfuscate]
	public static List<HostData> getHostDataList()
	{
		List<HostData> result = new List<HostData>();
		HostData[] polledHosts = MasterServer.PollHostList();
		foreach (var element in polledHosts)
		{
			if(element.connectedPlayers >= element.playerLimit)
			{
				continue;
			}
			if(element.gameName == "N/A")
			{
				continue;
			}
			if (!checkCanConnectToHost(element.comment))
			{
				continue;
			}
			if(sm_filterNATHosts && element.useNat)
			{
				continue;
			}
			result.Add(element);
		}
		return result;
	}

	/////////////////////////////////////////////////////////////////
	
	[Obfuscar.Obfuscate]
	public static bool getHostData(out HostData hostData, int iD)
	{
		HostData[] polledHosts = MasterServer.PollHostList();
		if((polledHosts == null) || (polledHosts.Length <= 0) || (iD >= polledHosts.Length))
		{
			hostData = new HostData();
			return false;
		}

		hostData = polledHosts[iD];

		return true;
	}

	///////////////////////////////////////////////////////////////////////////
	
	private System.Collections.IEnumerator WaitVersion(string s) 
	{
		yield return StartCoroutine(_WaitVersion(s));
	}

	///////////////////////////////////////////////////////////////////////////
	
	[Obfuscar.Obfuscate]
	private System.Collections.IEnumerator _WaitVersion(string s) 
	{
		yield return 0;

		string[] blocks = s.Split('-');
		sm_networkPlayersN = int.Parse(blocks[0]);
	}
}
