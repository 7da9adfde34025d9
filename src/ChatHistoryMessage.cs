/*
 * Network message sending a whole chat list as a packed count, then each message's sender, text,
 * uuid and main-screen flag.
 */
using System.Collections.Generic;
using UnityEngine.Networking;

public class ChatHistoryMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.ChatHistory;
	public List<ChatMessage> chatHistory;

	public ChatHistoryMessage (List<ChatMessage> chatHistory) {
		this.chatHistory = chatHistory;
	}

	public ChatHistoryMessage () {}

	public override void Serialize (NetworkWriter writer) {
		// Serialize throws if chatHistory is null, as it is after the parameterless constructor
		// until a list is assigned.
		writer.WritePackedUInt32 ((uint) chatHistory.Count);
		chatHistory.ForEach (chatMessage => {
			writer.Write ((int) chatMessage.Sender);
			writer.Write (chatMessage.Message);
			writer.Write (chatMessage.Uuid);
			writer.Write (chatMessage.MainScreenMessage);
		});
	}

	public override void Deserialize (NetworkReader reader) {
		int chatHistoryLength = (int) reader.ReadPackedUInt32 ();
		// Capacity comes from the received count; each field must be read in the same order
		// Serialize writes it.
		chatHistory = new List<ChatMessage> (chatHistoryLength);
		for (var i = 0; i < chatHistoryLength; ++i) {
			ChatMessage.SenderType senderType = (ChatMessage.SenderType) reader.ReadInt32 ();
			string message = reader.ReadString ();
			string uuid = reader.ReadString ();
			bool mainScreenMessage = reader.ReadBoolean ();
			// The four-argument constructor keeps the sender's uuid instead of generating a new
			// one.
			chatHistory.Add (new ChatMessage (senderType, message, uuid, mainScreenMessage));
		}
	}
}
