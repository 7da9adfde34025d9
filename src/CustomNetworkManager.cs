/*
 * The server role starts this manager as host in Start. After the base handling of each new
 * connection, it raises OnServerConnection or OnClientConnection with the connection id. Instance
 * prefers the NetworkManager singleton and falls back on a scene search. IsServer follows
 * NetworkServer.active, and IsClient is true once a client object exists.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CustomNetworkManager : NetworkManager {

	public static CustomNetworkManager Instance {
		get {
			var manager = singleton as CustomNetworkManager;
			return manager != null ? manager : FindObjectOfType<CustomNetworkManager>();
		}
	}

	// Tells this run's own messages apart from those of other devices.
	public readonly string currentGuid = UuidHelper.NewUuid();

	public IntEvent OnServerConnection = new IntEvent();
	public IntEvent OnClientConnection = new IntEvent();

	public bool IsServer {
		get {
			return NetworkServer.active;
		}
	}

	public bool IsClient {
		get {
			return client != null;
		}
	}

	void Start() {
		if (SingletonBehaviour<RoleManager>.Get().role == GameRole.SERVER) {
			StartHost();
		}
	}

	public override void OnServerConnect(NetworkConnection conn) {
		base.OnServerConnect(conn);
		OnServerConnection.Invoke(conn.connectionId);
	}

	public override void OnClientConnect(NetworkConnection conn) {
		base.OnClientConnect(conn);
		OnClientConnection.Invoke(conn.connectionId);
	}
}
