/*
 * Empty network message: its type ID is the whole signal, so nothing is serialized.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RoomVideoStoppedMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.RoomVideoStopped;

	public RoomVideoStoppedMessage () {}

	public override void Serialize (NetworkWriter writer) {}

	public override void Deserialize (NetworkReader reader) {}
}
