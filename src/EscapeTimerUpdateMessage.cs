/*
 * Network message carrying four floats for the escape timer: a synced start time, the time a pause
 * began, total paused time and a time modifier.
 */
using UnityEngine.Networking;

public class EscapeTimerUpdateMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.EscapeTimerUpdate;
	public float syncedStartTime;
	public float syncedPausedSince;
	public float totalPausedTime;
	public float timeModifier;

	public EscapeTimerUpdateMessage () {}

	public override void Serialize (NetworkWriter writer) {
		writer.Write (syncedStartTime);
		writer.Write (syncedPausedSince);
		writer.Write (totalPausedTime);
		writer.Write (timeModifier);
	}

	/// <summary>
	/// Reads the floats in the order Serialize writes them.
	/// </summary>
	public override void Deserialize (NetworkReader reader) {
		syncedStartTime = reader.ReadSingle ();
		syncedPausedSince = reader.ReadSingle ();
		totalPausedTime = reader.ReadSingle ();
		timeModifier = reader.ReadSingle ();
	}
}
