/*
 * Network message pairing an in-outro-chest flag with a guid string.
 */
using UnityEngine.Networking;

public class OutroChestStatusChangedMessage : MessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.OutroChestStatusChanged;
	public bool inOutroChest;
	public string guid;

	public OutroChestStatusChangedMessage () {}

	public override void Serialize (NetworkWriter writer) {
		writer.Write (inOutroChest);
		writer.Write (guid);
	}

	/// <summary>
	/// The bool must be read before the string, mirroring Serialize.
	/// </summary>
	public override void Deserialize (NetworkReader reader) {
		inOutroChest = reader.ReadBoolean ();
		guid = reader.ReadString ();
	}
}
