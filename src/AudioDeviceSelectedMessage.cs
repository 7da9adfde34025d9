/*
 * Network message carrying an audio device name and a device identifier, with its own message ID
 * so receivers of broadcasts can tell its type.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AudioDeviceSelectedMessage : DortezaMessageBase {
	public const short MESSAGE_ID = CustomMsgTypes.AudioDeviceSelected;
	public string audioDeviceName;
	public string deviceUniqueIdentifier;

	public AudioDeviceSelectedMessage () {}

	public AudioDeviceSelectedMessage (string audioDeviceName, string deviceUniqueIdentifier)
	{
		this.audioDeviceName = audioDeviceName;
		this.deviceUniqueIdentifier = deviceUniqueIdentifier;
	}

	public override short GetMessageID () {
		return MESSAGE_ID;
	}

	public override void Serialize (NetworkWriter writer) {
		writer.Write (audioDeviceName);
		writer.Write (deviceUniqueIdentifier);
	}

	/// <summary>
	/// Strings are read in the order Serialize writes them; changing one order without the other
	/// swaps the two values.
	/// </summary>
	public override void Deserialize (NetworkReader reader) {
		audioDeviceName = reader.ReadString ();
		deviceUniqueIdentifier = reader.ReadString ();
	}
}
