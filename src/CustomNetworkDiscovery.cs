/*
 * Finds the server by UDP broadcast: the server role broadcasts, and any other role listens. On a
 * broadcast heard while no client exists, it starts a client to that address; waitingForConnection
 * turns false once that connection opens.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CustomNetworkDiscovery : NetworkDiscovery {

	public bool waitingForConnection = true;

	void Start() {
		CustomNetworkManager.Instance.OnClientConnection.AddListener(connectionId => waitingForConnection = false);
		Initialize();
		if (SingletonBehaviour<RoleManager>.Get().role == GameRole.SERVER) {
			StartAsServer();
		} else {
			StartAsClient();
		}
	}

	public override void OnReceivedBroadcast(string fromAddress, string data) {
		CustomNetworkManager manager = CustomNetworkManager.Instance;
		if (manager.client == null) {
			Debug.Log("Found server at " + fromAddress);
			manager.networkAddress = fromAddress;
			manager.StartClient();
		}
	}
}
