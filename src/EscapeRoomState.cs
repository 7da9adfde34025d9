/// <summary>
/// States of an escape room session, from playing through paused to completed, failed or cleared.
/// </summary>
public enum EscapeRoomState
{
    PLAYING,
    PAUSED,
    COMPLETED,
    FAILED,
    CLEARED
}
