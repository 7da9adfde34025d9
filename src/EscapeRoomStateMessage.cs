/*
 * Network message carrying one escape room state, sent as its int value and cast back on receipt,
 * with its own ID for identifying broadcasts.
 */
using UnityEngine;
using UnityEngine.Networking;

public class EscapeRoomStateMessage : DortezaMessageBase {
	public const short MESSAGE_ID= CustomMsgTypes.EscapeRoomState;
	public EscapeRoomState escapeRoomState;

	public EscapeRoomStateMessage () {}

	public override short GetMessageID () {
		return MESSAGE_ID;
	}

	public override void Serialize (NetworkWriter writer) {
		writer.Write ((int) escapeRoomState);
	}

	public override void Deserialize (NetworkReader reader) {
		escapeRoomState = (EscapeRoomState) reader.ReadInt32 ();
	}
}
