/*
 * Shows each chat message as a new balloon under content, with a prefab chosen by sender: father,
 * player, or the notification balloon for any other sender type.
 */
using UnityEngine;

public class ChatScreen : SingletonBehaviour<ChatScreen> {

	[Header("References")]
	public Transform content;
	public ChatMessageBalloon fatherBalloonPrefab;
	public ChatMessageBalloon playerBalloonPrefab;
	public ChatMessageBalloon notificationBalloonPrefab;

	public void OnChatMessageReceived(ChatMessage message) {
		Instantiate(GetBalloonPrefab(message.Sender), content).Setup(message.Message);
	}

	ChatMessageBalloon GetBalloonPrefab(ChatMessage.SenderType sender) {
		switch (sender) {
			case ChatMessage.SenderType.FATHER: return fatherBalloonPrefab;
			case ChatMessage.SenderType.PLAYER: return playerBalloonPrefab;
			default: return notificationBalloonPrefab;
		}
	}

	protected override void OnDestroying() {}
	protected override void OnEnabling() {}
	protected override void OnInitialize() {}
}
