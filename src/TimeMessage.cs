/*
 * Network message carrying one float time value; TimeSyncManager uses it to share the server
 * clock.
 */
using UnityEngine.Networking;

public class TimeMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.Time;
	public float time;

	public TimeMessage () {}

	public override void Serialize (NetworkWriter writer) {
		writer.Write (time);
	}

	public override void Deserialize (NetworkReader reader) {
		time = reader.ReadSingle ();
	}
}
