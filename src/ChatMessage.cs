/*
 * Immutable chat entry holding a sender kind, text, a uuid and a flag for showing on the main
 * screen.
 */
using System;

[Serializable]
public struct ChatMessage {
	public enum SenderType
	{
		FATHER,
		PLAYER,
		NOTIFICATION
	}

	SenderType sender;
	string message;
	string uuid;
	bool mainScreenMessage;
	

	/// <summary>
	/// Generates a fresh uuid, so two messages with the same text and sender still differ.
	/// </summary>
	public ChatMessage(SenderType sender, string message, bool mainScreenMessage=false)
	{
		this.sender = sender;
		this.message = message;
		this.uuid = UuidHelper.NewUuid ();
		this.mainScreenMessage = mainScreenMessage;
	}

	/// <summary>
	/// Used when rebuilding a received message, so its original uuid is kept.
	/// </summary>
	public ChatMessage(SenderType sender, string message, string uuid, bool mainScreenMessage)
	{
		this.sender = sender;
		this.message = message;
		this.uuid = uuid;
		this.mainScreenMessage = mainScreenMessage;
	}

	public SenderType Sender {
		get {
			return sender;
		}
	}

	public string Message {
		get {
			return message;
		}
	}

	public string Uuid {
		get {
			return uuid;
		}
	}

	public bool MainScreenMessage {
		get {
			return mainScreenMessage;
		}
	}

	/// <summary>
	/// Equality compares all four fields; hashing by uuid alone agrees with it, because equal
	/// messages share a uuid.
	/// </summary>
	public override bool Equals (object obj) {
		if (obj == null || !(obj is ChatMessage)) {
			return false;
		}

		ChatMessage m = (ChatMessage) obj;
		return Uuid == m.Uuid
			&& Sender == m.Sender
			&& Message == m.Message
			&& MainScreenMessage == m.MainScreenMessage;
	}

	public override int GetHashCode () {
		// A default-constructed struct has a null uuid, so hashing one throws.
		return Uuid.GetHashCode ();
	}
}
