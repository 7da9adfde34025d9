/*
 * Empty network message: its type ID is the whole signal, so Serialize and Deserialize do nothing.
 */
using UnityEngine.Networking;

public class PhotoCountdownFinishedMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.PhotoCountdownFinished;

	public PhotoCountdownFinishedMessage () {}

	public override void Serialize (NetworkWriter writer) {}

	public override void Deserialize (NetworkReader reader) {}
}
