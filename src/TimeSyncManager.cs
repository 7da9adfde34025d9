/*
 * Keeps a clock shared with the server: the server sends its Time.time to each new client and then
 * to all of them every syncTimeout seconds, and each client keeps the last value together with the
 * local moment it arrived.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class TimeSyncManager : SingletonBehaviour<TimeSyncManager> {
	float syncedTime;
	float lastSyncTimeLocal;
	public float syncTimeout = 2f;
	/// <summary>
	/// Extrapolates from the last sync and ignores transit delay: a server value of 50 received at
	/// local time 20 reads 53 at local time 23.
	/// </summary>
	public float time { get { return syncedTime + (Time.time-lastSyncTimeLocal); } }

	public TimeMessage GetCurrentTimeMessage () {
		return new TimeMessage { time = Time.time };
	}

	public void SendTimeToAll () {
		NetworkServer.SendToAll (CustomMsgTypes.Time, GetCurrentTimeMessage ());
	}

	public void SendTimeToPlayer (int connectionId) {
		NetworkServer.SendToClient (connectionId, CustomMsgTypes.Time, GetCurrentTimeMessage ());
	}

	protected override void OnInitialize () {
		var networkManager = CustomNetworkManager.Instance;

		networkManager.OnClientConnection.AddListener (connectionId => {
			Init ();
		});
		networkManager.OnServerConnection.AddListener (connectionId => {
			SendTimeToPlayer (connectionId);
		});

		// Covers a client that was already connected before the listener was added.
		if (networkManager.IsClientConnected ()) {
			Init ();
		}
	}

	protected override void OnDestroying () {
		
	}

	protected override void OnEnabling () {
		
	}

	public void Init () {
		Debug.Log ("Registering Time Manager");
		CustomNetworkManager.Instance.client.RegisterHandler (CustomMsgTypes.Time, OnTimeMsg);
	}

	public void OnTimeMsg (NetworkMessage msg) {
		TimeMessage message = msg.ReadMessage<TimeMessage> ();

		Debug.Log ("Received server time: " + message.time);
		syncedTime = message.time;
		lastSyncTimeLocal = Time.time;
	}

	void Update () {
		if (Time.time > lastSyncTimeLocal + syncTimeout && CustomNetworkManager.Instance.IsServer) {
			SendTimeToAll ();
			// On the server, time thus equals Time.time, and the next send waits another
			// syncTimeout.
			syncedTime = lastSyncTimeLocal = Time.time;
		}
	}
}
