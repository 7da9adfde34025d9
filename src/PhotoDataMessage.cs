/*
 * Network message carrying one block of photo bytes, tagged with a uuid, a block id and a total
 * byte count.
 */
using UnityEngine.Networking;

public class PhotoDataMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.PhotoDataMessage;
	/// <summary>
	/// DATA_SIZE is not checked against data anywhere here.
	/// </summary>
	public const short DATA_SIZE = 1024;

	public string uuid;
	public int dataId;
	public int totalBytes;
	public byte[] data;

	public PhotoDataMessage () {}

	public override void Serialize (NetworkWriter writer) {
		writer.Write (uuid);
		writer.Write (dataId);
		writer.Write (totalBytes);
		// WriteBytesFull writes a length prefix before the bytes, which ReadBytesAndSize reads
		// back.
		writer.WriteBytesFull (data);
	}

	public override void Deserialize (NetworkReader reader) {
		uuid = reader.ReadString ();
		dataId = reader.ReadInt32 ();
		totalBytes = reader.ReadInt32 ();
		data = reader.ReadBytesAndSize ();
	}
}
