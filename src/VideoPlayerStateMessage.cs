/*
 * Network message carrying a video event, a playback time and a sender guid, written as an int, a
 * float and a string in that order.
 */
using UnityEngine.Networking;

class VideoPlayerStateMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.VideoPlayerState;
	public VideoEvent state;
	public float time;
	public string guid;

	public VideoPlayerStateMessage () {}

	public VideoPlayerStateMessage (VideoEvent state, float time, string guid) {
		this.state = state;
		this.time = time;
		this.guid = guid;
	}

	public override string ToString () {
		// Builds a log-friendly summary of the form guid says: event @ time s.
		return guid + " says: " + state + " @ " + time.toNumberString (3) + "s";
	}

	public override void Serialize (NetworkWriter writer) {
		writer.Write ((int) state);
		writer.Write (time);
		writer.Write (guid);
	}

	public override void Deserialize (NetworkReader reader) {
		state = (VideoEvent) reader.ReadInt32 ();
		time = reader.ReadSingle ();
		guid = reader.ReadString ();
	}
}
