using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class NetworkMessageManager : SingletonBehaviour<NetworkMessageManager> {

	[Serializable]
	public class AudioDeviceSelectedMessageEvent : UnityEvent<AudioDeviceSelectedMessage, int> {}

	[Serializable]
	public class EscapeRoomStateMessageEvent : UnityEvent<EscapeRoomStateMessage, int> {}

	// Raised with the message and the id of the connection it came on, on the server and on the client.
	public AudioDeviceSelectedMessageEvent OnClientAudioDeviceSelectedMessage = new AudioDeviceSelectedMessageEvent();
	public EscapeRoomStateMessageEvent OnClientEscapeRoomStateMessage = new EscapeRoomStateMessageEvent();

	public void SendToAll(DortezaMessageBase msg) {
		NetworkServer.SendToAll(msg.GetMessageID(), msg);
	}

	/// <summary>
	/// connectionId is the id raised with OnServerConnection or carried by the events above.
	/// </summary>
	public void SendTo(DortezaMessageBase msg, int connectionId) {
		NetworkServer.SendToClient(connectionId, msg.GetMessageID(), msg);
	}

	public void SendToServer(DortezaMessageBase msg) {
		// Needs a started client: CustomNetworkManager.client stays null until then.
		CustomNetworkManager.Instance.client.Send(msg.GetMessageID(), msg);
	}

	protected override void OnInitialize() {
		NetworkServer.RegisterHandler(AudioDeviceSelectedMessage.MESSAGE_ID, OnAudioDeviceSelectedMessage);
		NetworkServer.RegisterHandler(EscapeRoomStateMessage.MESSAGE_ID, OnEscapeRoomStateMessage);
		CustomNetworkManager.Instance.OnClientConnection.AddListener(connectionId => {
			NetworkClient client = CustomNetworkManager.Instance.client;
			// The host's own client gets the server's own broadcasts back: those were handled already.
			NetworkMessageDelegate handled = netMsg => {};
			// NetworkServer.active is read once, at connection time: true means this client
			// belongs to a host.
			client.RegisterHandler(AudioDeviceSelectedMessage.MESSAGE_ID, NetworkServer.active ? handled : OnAudioDeviceSelectedMessage);
			client.RegisterHandler(EscapeRoomStateMessage.MESSAGE_ID, NetworkServer.active ? handled : OnEscapeRoomStateMessage);
		});
	}

	void OnAudioDeviceSelectedMessage(NetworkMessage netMsg) {
		// On a client the id is that of its connection to the server, not of the original sender.
		OnClientAudioDeviceSelectedMessage.Invoke(netMsg.ReadMessage<AudioDeviceSelectedMessage>(), netMsg.conn.connectionId);
	}

	void OnEscapeRoomStateMessage(NetworkMessage netMsg) {
		OnClientEscapeRoomStateMessage.Invoke(netMsg.ReadMessage<EscapeRoomStateMessage>(), netMsg.conn.connectionId);
	}

	protected override void OnEnabling() {}
	protected override void OnDestroying() {}
}
