/*
 * Network message pairing an in-photo-dock flag with a guid string.
 */
using UnityEngine.Networking;

public class PhotoDockStatusChangedMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.PhotoDockStatusChanged;
	public bool inPhotoDock;
	public string guid;

	public PhotoDockStatusChangedMessage () {}

	public override void Serialize (NetworkWriter writer) {
		writer.Write (inPhotoDock);
		writer.Write (guid);
	}

	/// <summary>
	/// The bool must be read before the string, mirroring Serialize.
	/// </summary>
	public override void Deserialize (NetworkReader reader) {
		inPhotoDock = reader.ReadBoolean ();
		guid = reader.ReadString ();
	}
}
