/*
 * Network message naming a room video, sent as its int value, plus a play flag, read back in the
 * same order.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RoomVideoPlayMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.RoomVideoPlay;
	public RoomVideos video;
	public bool play;

	public RoomVideoPlayMessage () {}

	public override void Serialize (NetworkWriter writer) {
		writer.Write ((int) video);
		writer.Write (play);
	}

	public override void Deserialize (NetworkReader reader) {
		video = (RoomVideos) reader.ReadInt32 ();
		play = reader.ReadBoolean ();
	}
}
