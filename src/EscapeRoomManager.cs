/*
 * Holds the escape room state and spreads every change two ways: as a local message broadcast
 * through each root object of the active scene, and as a state message over the network. Incoming
 * state messages go through SetState, which only acts on a real change, so a peer's echo of a
 * state doesn't loop. The server pushes the current state to each new connection and turns a
 * client's completion message into CompleteEscapeRoom.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class EscapeRoomManager : SingletonBehaviour<EscapeRoomManager> {

	const short EndEscapeRoomMsgType = CustomMsgTypes.EndEscapeRoom;
	
	[Buttons(
		"Start", "SendStartEscapeRoomMessage",
		"Stop", "SendStopEscapeRoomMessage",
		"Reset", "SendResetEscapeRoomMessage")]
	public Nothing debug;

	[Header("Server event")]
	public UnityEvent onEscapeRoomCompleted;

	public EscapeRoomState state = EscapeRoomState.PAUSED;

	protected override void OnDestroying() {}
	protected override void OnEnabling() {}
	/// <summary>
	/// Registers the completion handler and state listener at startup; the connection listener
	/// sends a newcomer the state as it is at the moment of connecting.
	/// </summary>
	protected override void OnInitialize() {
		RegisterServerMessages();
		NetworkMessageManager.Get().OnClientEscapeRoomStateMessage.AddListener(OnEscapeRoomStateMessage);

		CustomNetworkManager.Instance.OnServerConnection.AddListener((int connectionId) => {
			NetworkMessageManager.Get().SendTo(GetCurrentStateMessage(), connectionId);
		});
	}

	public void OnEscapeRoomStateMessage(EscapeRoomStateMessage msg, int connectionId) {
		SetState(msg.escapeRoomState);
	}

	public void SendStartEscapeRoomMessage() {
		this.state = EscapeRoomState.PLAYING;
		foreach (GameObject sceneObject in SceneManager.GetActiveScene().GetRootGameObjects()) {
			sceneObject.BroadcastMessage("OnEscapeRoomStart", SendMessageOptions.DontRequireReceiver);
		}
		SendEscapeRoomState();
	}

	public void SendResetEscapeRoomMessage() {
		this.state = EscapeRoomState.CLEARED;
		foreach (GameObject sceneObject in SceneManager.GetActiveScene().GetRootGameObjects()) {
			sceneObject.BroadcastMessage("OnEscapeRoomReset", SendMessageOptions.DontRequireReceiver);
		}
		SendEscapeRoomState();
	}

	/// <summary>
	/// Stop and Pause do the same thing: both set PAUSED and broadcast OnEscapeRoomPause.
	/// </summary>
	public void SendStopEscapeRoomMessage() {
		this.state = EscapeRoomState.PAUSED;
		foreach (GameObject sceneObject in SceneManager.GetActiveScene().GetRootGameObjects()) {
			sceneObject.BroadcastMessage("OnEscapeRoomPause", SendMessageOptions.DontRequireReceiver);
		}
		SendEscapeRoomState();
	}

	public void SendPauseEscapeRoomMessage() {
		this.state = EscapeRoomState.PAUSED;
		foreach (GameObject sceneObject in SceneManager.GetActiveScene().GetRootGameObjects()) {
			sceneObject.BroadcastMessage("OnEscapeRoomPause", SendMessageOptions.DontRequireReceiver);
		}
		SendEscapeRoomState();
	}

	public void SendCompleteEscapeRoomMessage() {
		this.state = EscapeRoomState.COMPLETED;
		foreach (GameObject sceneObject in SceneManager.GetActiveScene().GetRootGameObjects()) {
			sceneObject.BroadcastMessage("OnEscapeRoomCompleted", SendMessageOptions.DontRequireReceiver);
		}
		SendEscapeRoomState();
	}

	public void SendFailedEscapeRoomMessage() {
		this.state = EscapeRoomState.FAILED;
		foreach (GameObject sceneObject in SceneManager.GetActiveScene().GetRootGameObjects()) {
			sceneObject.BroadcastMessage("OnEscapeRoomFailed", SendMessageOptions.DontRequireReceiver);
		}
		SendEscapeRoomState();
	}


	/// <summary>
	/// The equality check ends the echo: each Send method sends the new state back out, and a peer
	/// already in that state ignores it.
	/// </summary>
	public void SetState(EscapeRoomState state) {
		if (state != this.state) {
			switch (state) {
				case EscapeRoomState.CLEARED: SendResetEscapeRoomMessage(); break;
				case EscapeRoomState.COMPLETED: SendCompleteEscapeRoomMessage(); break;
				case EscapeRoomState.FAILED: SendFailedEscapeRoomMessage(); break;
				case EscapeRoomState.PAUSED: SendPauseEscapeRoomMessage(); break;
				case EscapeRoomState.PLAYING: SendStartEscapeRoomMessage(); break;
			}
		}
	}

	/// <summary>
	/// Only this path invokes onEscapeRoomCompleted; reaching COMPLETED through SetState runs the
	/// broadcast but not the event.
	/// </summary>
	public void CompleteEscapeRoom() {
		SendCompleteEscapeRoomMessage();
		onEscapeRoomCompleted.Invoke();
	}

	EscapeRoomStateMessage GetCurrentStateMessage() {
		return new EscapeRoomStateMessage() {
			escapeRoomState = this.state
		};
	}

	/// <summary>
	/// A host that is both server and client sends both messages.
	/// </summary>
	public void SendEscapeRoomState() {
		if (CustomNetworkManager.Instance.IsServer) {
			NetworkMessageManager.Get().SendToAll(GetCurrentStateMessage());
		}
		if (CustomNetworkManager.Instance.client != null) {
			NetworkMessageManager.Get().SendToServer(GetCurrentStateMessage());
		}
	}

	/// <summary>
	/// Sent from a client and handled on the server by OnCompleteEscapeRoomMessage; without a
	/// client it logs an error and sends nothing.
	/// </summary>
	public void SendCompleteEscapeRoom() {
		NetworkClient client = CustomNetworkManager.Instance.client;
		if (client == null) {
			Debug.LogError("Can't send end escape room message; no connection");
			return;
		}
		client.Send(EndEscapeRoomMsgType, new CompleteEscapeRoomMessage());
	}

	void RegisterServerMessages() {
		NetworkServer.RegisterHandler(EndEscapeRoomMsgType, OnCompleteEscapeRoomMessage);
	}

	void OnCompleteEscapeRoomMessage(NetworkMessage netMsg) {
		this.CompleteEscapeRoom();
	}

	/// <summary>
	/// Restarting keeps two scripted sequences from interleaving; StopAllCoroutines stops every
	/// coroutine on this manager.
	/// </summary>
	public void DebugChat() {
		StopAllCoroutines();
		StartCoroutine(DebugchatSequence());
	}

	/// <summary>
	/// Feeds five scripted messages from the father, player and notification senders into
	/// ChatScreen, 0.25 seconds and then 3 seconds apart.
	/// </summary>
	IEnumerator DebugchatSequence() {
		yield return new WaitForSeconds(0.25f);
		ChatScreen.Get().OnChatMessageReceived(new ChatMessage(ChatMessage.SenderType.FATHER, "Hallo Cornelis. Dit is je vader. Je kan mij hier om advies vragen als je er niet uit komt. Let op: het kost je wel 1 minuut van je tijd.", false));
		yield return new WaitForSeconds(3);
		ChatScreen.Get().OnChatMessageReceived(new ChatMessage(ChatMessage.SenderType.PLAYER, "Hoe komen we door de 3e deur, vader?", false));
		yield return new WaitForSeconds(3);
		ChatScreen.Get().OnChatMessageReceived(new ChatMessage(ChatMessage.SenderType.NOTIFICATION, "5 miljoen seconden aftrekken", false));
		yield return new WaitForSeconds(3);
		ChatScreen.Get().OnChatMessageReceived(new ChatMessage(ChatMessage.SenderType.FATHER, "Vind de 3e sleutel door het 5e wiel op het oosten te draaien.", false));
		yield return new WaitForSeconds(3);
		ChatScreen.Get().OnChatMessageReceived(new ChatMessage(ChatMessage.SenderType.PLAYER, "We begrijpen de 4e kamer niet. Wat doet de pop met het cijferslot?", false));
	}

	/// <summary>
	/// In debug builds only, replays the chat sequence when InputUtils.IsFunctionKey holds and D is
	/// released.
	/// </summary>
	void Update() {
		if (Debug.isDebugBuild && InputUtils.IsFunctionKey() && Input.GetKeyUp(KeyCode.D)) {
			DebugChat();
		}
	}
}
