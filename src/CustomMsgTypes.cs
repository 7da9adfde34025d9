/*
 * Gives each custom network message type a distinct ID above the highest built-in Unity networking
 * type, so none collides with the library's own.
 */
using UnityEngine.Networking;

public class CustomMsgTypes {
	/// <summary>
	/// IDs are consecutive offsets from MsgType.Highest; a new type should take the next unused
	/// offset, since a reused one would send two message kinds to the same handler.
	/// </summary>
	public const short Time = MsgType.Highest + 1;
	public const short ChatMessage = MsgType.Highest + 2;
	public const short ChatHistory = MsgType.Highest + 3;
	public const short EscapeTimerUpdate = MsgType.Highest + 4;
	public const short PhotoDataMessage = MsgType.Highest + 5;
	public const short PhotoDockStatusChanged = MsgType.Highest + 6;
	public const short TakePhotoMessage = MsgType.Highest + 7;
	public const short VideoPlayerState = MsgType.Highest + 8;
	public const short PhotoCountdownFinished = MsgType.Highest + 9;
	public const short RoomVideoPlay = MsgType.Highest + 10;
	public const short OutroChestStatusChanged = MsgType.Highest + 11;
	public const short EndEscapeRoom = MsgType.Highest + 12;
	public const short AudioDeviceSelected = MsgType.Highest + 13;
	public const short EscapeRoomState = MsgType.Highest + 14;
	public const short RoomVideoStopped = MsgType.Highest + 15;
}
