/*
 * Lets the server start the intro or outro video, or stop playback, on all clients through the
 * RoomVideoPlay message. It tracks locally whether a video is playing, so onVideoStart and onVideoEnd
 * fire only on a change. A RoomVideoStopped message from any client ends playback the same way as a
 * local stop.
 */
using UnityEngine.Events;
using UnityEngine.Networking;


public class ControlScreenManager : SingletonBehaviour<ControlScreenManager>
{
    public UnityEvent onVideoStart;
    public UnityEvent onVideoEnd;

    private bool playing = false;

    protected override void OnDestroying() { }
    protected override void OnEnabling() { }

    protected override void OnInitialize()
    {
        NetworkServer.RegisterHandler(CustomMsgTypes.RoomVideoStopped, OnRoomVideoStoppedMessage);
    }

    /// <summary>
    /// Guarded by playing, so starting the outro while the intro plays raises no second
    /// onVideoStart.
    /// </summary>
    private void play()
    {
        if (!playing)
        {
            onVideoStart.Invoke();
            playing = true;
        }
    }

    private void stop()
    {
        if(playing)
        {
            playing = false;
            onVideoEnd.Invoke();
        }
    }

    private void OnRoomVideoStoppedMessage(NetworkMessage message)
    {
        stop();
    }

    public void SendStopVideoMessage()
    {
        stop();

        // A stop is sent as video NONE with play false.
        RoomVideoPlayMessage videoPlayMessage = new RoomVideoPlayMessage();
        videoPlayMessage.video = RoomVideos.NONE;
        videoPlayMessage.play = false;
        NetworkServer.SendToAll(CustomMsgTypes.RoomVideoPlay, videoPlayMessage);
    }

    public void SendStartIntroVideoMessage()
    {
        play();

        RoomVideoPlayMessage videoPlayMessage = new RoomVideoPlayMessage();
        videoPlayMessage.video = RoomVideos.INTRO;
        videoPlayMessage.play = true;
        NetworkServer.SendToAll(CustomMsgTypes.RoomVideoPlay, videoPlayMessage);
    }

    public void SendStartOutroVideoMessage()
    {
        play();

        RoomVideoPlayMessage videoPlayMessage = new RoomVideoPlayMessage();
        videoPlayMessage.video = RoomVideos.OUTRO;
        videoPlayMessage.play = true;
        NetworkServer.SendToAll(CustomMsgTypes.RoomVideoPlay, videoPlayMessage);
    }
}
