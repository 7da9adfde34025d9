/*
 * Network message carrying one chat message, written as sender (as an int), text, uuid and
 * main-screen flag.
 */
using UnityEngine.Networking;

public class ChatMessageNetworkMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.ChatMessage;
	public ChatMessage chatMessage;

	public ChatMessageNetworkMessage () {}

	public ChatMessageNetworkMessage (ChatMessage chatMessage) {
		this.chatMessage = chatMessage;
	}

	public override void Serialize (NetworkWriter writer) {
		writer.Write ((int) chatMessage.Sender);
		writer.Write (chatMessage.Message);
		writer.Write (chatMessage.Uuid);
		writer.Write (chatMessage.MainScreenMessage);
	}

	/// <summary>
	/// Reads in the same order as Serialize and rebuilds the struct with the received uuid, so it
	/// equals the sender's copy.
	/// </summary>
	public override void Deserialize (NetworkReader reader) {
		ChatMessage.SenderType senderType = (ChatMessage.SenderType) reader.ReadInt32 ();
		string message = reader.ReadString ();
		string uuid = reader.ReadString ();
		bool mainScreenMessage = reader.ReadBoolean ();
		chatMessage = new ChatMessage (senderType, message, uuid, mainScreenMessage);
	}
}
