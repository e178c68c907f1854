/*
 * Starts a legacy Unity network server on port 25000 with zero connections and no NAT, and
 * disconnects it when this object is destroyed.
 */
using UnityEngine;

public sealed class scriptTestServer : MonoBehaviour {

	void Awake () {
	}

	void Start() {
		Network.InitializeServer(0, 25000, false);
	}

	void OnDestroy () {
		Network.Disconnect (0);
	}
	
	void OnServerInitialized() {
	}
	
	// Client functions
	void OnConnectedToServer() {
	}
	
	void OnDisconnectedFromServer() {
	}

}
