/*
 * Empty network message: its type ID is the whole signal, so nothing is written or read.
 */
using UnityEngine.Networking;

class CompleteEscapeRoomMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.EndEscapeRoom;

	public CompleteEscapeRoomMessage () {}

	public override void Serialize (NetworkWriter writer) {}

	public override void Deserialize (NetworkReader reader) {}
}
