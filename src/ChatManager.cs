/*
 * Holds the chat history and carries chat messages between server and clients. A client's message
 * goes to the server handler, which appends it and broadcasts it to all. Each client handler
 * appends what it lacks and raises OnChatMessage; the server side itself raises no event. A whole
 * history goes to each client on connecting, and to all when ChatHistory is set on a server,
 * replacing the receiver's list and raising OnUpdatedChatHistory. Client handlers are registered
 * only when the client connection opens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class ChatManager : SingletonBehaviour<ChatManager> {

	[Serializable]
	public class ChatMessageEvent : UnityEvent<ChatMessage> {}

	public ChatMessageEvent OnChatMessage = new ChatMessageEvent();
	public UnityEvent OnUpdatedChatHistory = new UnityEvent();

	List<ChatMessage> chatHistory = new List<ChatMessage>();

	public IEnumerable<ChatMessage> ChatHistory {
		get {
			return chatHistory;
		}
		set {
			// Copies the given sequence, so later changes to the caller's collection never reach
			// the history; a server then pushes the whole list to every client.
			ReplaceChatHistory(new List<ChatMessage>(value));
			if (CustomNetworkManager.Instance.IsServer) {
				NetworkServer.SendToAll(ChatHistoryMessage.MESSAGE_ID, new ChatHistoryMessage(chatHistory));
			}
		}
	}

	public void SendChatMessage(string text, ChatMessage.SenderType sender, bool showOnScreen) {
		ChatMessage chatMessage = new ChatMessage(sender, text, showOnScreen);
		// A server stores and relays at once; a client only sends, and gets its own message back
		// when the server broadcasts it.
		if (CustomNetworkManager.Instance.IsServer) {
			AddAndSendToAll(chatMessage);
		} else if (CustomNetworkManager.Instance.client != null) {
			CustomNetworkManager.Instance.client.Send(ChatMessageNetworkMessage.MESSAGE_ID, new ChatMessageNetworkMessage(chatMessage));
		} else {
			Debug.LogError("Can't send chat message; no connection");
		}
	}

	void AddAndSendToAll(ChatMessage chatMessage) {
		chatHistory.Add(chatMessage);
		NetworkServer.SendToAll(ChatMessageNetworkMessage.MESSAGE_ID, new ChatMessageNetworkMessage(chatMessage));
	}

	void ReplaceChatHistory(List<ChatMessage> history) {
		chatHistory = history;
		OnUpdatedChatHistory.Invoke();
	}

	protected override void OnInitialize() {
		NetworkServer.RegisterHandler(ChatMessageNetworkMessage.MESSAGE_ID, netMsg => AddAndSendToAll(netMsg.ReadMessage<ChatMessageNetworkMessage>().chatMessage));

		CustomNetworkManager networkManager = CustomNetworkManager.Instance;
		networkManager.OnServerConnection.AddListener(connectionId => {
			// Each new connection receives the complete history.
			NetworkServer.SendToClient(connectionId, ChatHistoryMessage.MESSAGE_ID, new ChatHistoryMessage(chatHistory));
		});
		networkManager.OnClientConnection.AddListener(connectionId => {
			networkManager.client.RegisterHandler(ChatMessageNetworkMessage.MESSAGE_ID, OnChatMessageNetworkMessage);
			networkManager.client.RegisterHandler(ChatHistoryMessage.MESSAGE_ID, netMsg => ReplaceChatHistory(netMsg.ReadMessage<ChatHistoryMessage>().chatHistory));
		});
	}

	void OnChatMessageNetworkMessage(NetworkMessage netMsg) {
		ChatMessage chatMessage = netMsg.ReadMessage<ChatMessageNetworkMessage>().chatMessage;
		// On the host the server part has already stored it.
		if (!chatHistory.Contains(chatMessage)) {
			chatHistory.Add(chatMessage);
		}
		// Raised for every received message, including one the history already held.
		OnChatMessage.Invoke(chatMessage);
	}

	protected override void OnEnabling() {}
	protected override void OnDestroying() {}
}
