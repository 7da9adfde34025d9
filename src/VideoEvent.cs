/*
 * Playback events in video state messages; ServerVideoPlayer acts on PLAYING, PAUSED,
 * TRIGGER_START and TRIGGER_END.
 */
using UnityEngine.Networking;

public enum VideoEvent
{
    TRUE_START, TRIGGER_START,
    TRIGGER_END, TRUE_END,
    PLAYING, PAUSED
}
