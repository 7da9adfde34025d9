/// <summary>
/// Callbacks for escape room start, reset, pause, completion and failure.
/// </summary>
public interface IEscapeRoomCore
{
    void OnEscapeRoomStart();
    void OnEscapeRoomReset();
    void OnEscapeRoomPause();
    void OnEscapeRoomCompleted();
    void OnEscapeRoomFailed();
}
