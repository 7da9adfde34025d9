/*
 * Relays video playback state from clients to all clients on the server and mirrors that state on
 * a local AudioSource. Awake registers the message handler. Each message is accepted only when
 * clientTolerance seconds have passed since the last accepted one or when it comes from the same
 * guid. An accepted message has half the round trip time added to its timestamp, is broadcast, and
 * then drives the audio: PLAYING keeps it running in sync, and other states seek and fire events.
 * OnEscapeRoomReset clears endedOnce so the first-end event can fire again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ServerVideoPlayer
    : SingletonBehaviour<ServerVideoPlayer>
    , IEscapeRoomCore
{
    [Header("Settings")]
    public AudioSource audioPlayer;
    public UnityEvent onStart;
    public UnityEvent onEnd;
    public UnityEvent onFirstTimeEnd;
    public Text debugText;

    [Header("Dynamic")]
    public bool endedOnce;

    /// <summary>
    /// Guid of the sender that currently controls playback; other senders are ignored until
    /// clientTolerance has elapsed.
    /// </summary>
    public string latestGuid;
    /// <summary>
    /// Drift in seconds that is allowed during PLAYING before the audio is seeked to the sender's
    /// time.
    /// </summary>
    public float lagTolerance = 0.1f;
    public float clientTolerance = 0.5f;
    /// <summary>
    /// Starting at -1 makes the first message pass the time check: -1 + 0.5 = -0.5, which is at or
    /// below any Time.time.
    /// </summary>
    public float latestUpdateTime = -1;

    public void OnEscapeRoomStart()
    {
    }

    public void OnEscapeRoomReset()
    {
        endedOnce = false;
    }

    public void OnEscapeRoomPause()
    {
    }

    public void OnEscapeRoomCompleted()
    {
    }

    public void OnEscapeRoomFailed()
    {
    }

    protected override void OnInitialize()
    {
    }

    protected override void OnEnabling()
    {
    }

    protected override void OnDestroying()
    {
    }

    public bool IsPlaying()
    {
        return audioPlayer.isPlaying;
    }

    private void Awake()
    {
        Debug.Log("RegisterHandler ControllerVideoPlayer network messages");
        NetworkServer.RegisterHandler(
            CustomMsgTypes.VideoPlayerState,
            HandleVideoPlayerStateMessage
        );
    }

    private void HandleVideoPlayerStateMessage(NetworkMessage msg)
    {
        var data = msg.ReadMessage<VideoPlayerStateMessage>();

        // Example: with the last accept at 10.0 and clientTolerance at 0.5, a different guid is
        // dropped at 10.3 and accepted at 10.5.
        if (latestUpdateTime + clientTolerance <= Time.time
            || latestGuid.Equals(data.guid))
        {
            latestGuid = data.guid;
            latestUpdateTime = Time.time;

            // The RTT is scaled as milliseconds to seconds and halved as a one-way estimate, so an
            // RTT of 80 adds 0.04 s.
            data.time += CustomNetworkManager.Instance.client.GetRTT()
                * 0.001f * 0.5f;

            // Clients receive the time with the delay already added, and the same time is used
            // locally below.
            NetworkServer.SendToAll(
                CustomMsgTypes.VideoPlayerState,
                data
            );
            if (debugText != null)
            {
                debugText.text = "Sent to all clients: " + data;
            }

            if (data.state == VideoEvent.PLAYING)
            {
                // Cancels any pending delayedPause so that a PLAYING message arriving within the
                // delay keeps the audio running.
                StopAllCoroutines();
                if (!audioPlayer.isPlaying)
                {
                    audioPlayer.Play();
                }
                // Seeks only when drift exceeds lagTolerance, so small differences don't cause
                // audible jumps.
                if ((audioPlayer.time - data.time).abs() > lagTolerance)
                {
                    audioPlayer.time = data.time;
                }
            }
            else
            {
                // Every non-PLAYING state seeks first, including TRUE_START and TRUE_END, which
                // fire no event here.
                audioPlayer.time = data.time;
                switch (data.state)
                {
                    case VideoEvent.TRIGGER_START:
                        onStart.Invoke();
                        break;
                    case VideoEvent.PAUSED:
                        // The pause waits 0.6 s with the default settings, which leaves time for a
                        // following PLAYING message to cancel it.
                        StartCoroutine(
                            delayedPause(clientTolerance + 0.1f)
                        );
                        break;
                    case VideoEvent.TRIGGER_END:
                        if (!endedOnce)
                        {
                            endedOnce = true;
                            onFirstTimeEnd.Invoke();
                        }
                        onEnd.Invoke();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Waits the given delay before pausing; StopAllCoroutines in the PLAYING branch can stop it
    /// first.
    /// </summary>
    private IEnumerator delayedPause(float delay)
    {
        yield return new WaitForSeconds(delay);
        audioPlayer.Pause();
    }
}
