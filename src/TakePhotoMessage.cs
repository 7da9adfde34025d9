/*
 * Empty network message: its type ID is the whole signal, so nothing is serialized.
 */
using UnityEngine.Networking;

public class TakePhotoMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.TakePhotoMessage;

	public TakePhotoMessage () {}

	public override void Serialize (NetworkWriter writer) {}

	public override void Deserialize (NetworkReader reader) {}
}
