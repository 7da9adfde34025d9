/*
 * Plays one video clip on a client while a camera view is shown, fading a material in and out and
 * coordinating playback with other clients over the network. Reset derives timing marks from the
 * clip length and padding settings. While the view is shown and playing, Update sends the state,
 * emits each marker event as playback passes it, updates the fade, eases the audio volume and
 * rewinds at the end. Incoming messages from other clients seek or start this player. For a short
 * window after each such message, this player sends nothing itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Networking;

public class ClientVideoPlayer : MonoBehaviour
{
    [Header("References")]
    public VideoPlayer player;
    public Material videoMaterial;
    public Text debugText;

    [Header("Audio Settings")]
    public AudioSource audioPlayer;
    public float aloneVolume;
    public float alongServerVolume;

    [Header("Network Settings")]
    public float playingElsewhereTolerance = 0.5f;
    public float videoLagTolerance = 0.1f;
    public float audioLagTolerance = 0.1f;
    public float onPauseRewind = 1.0f;

    [Header("Ending Settings")]
    public bool stopOnPause = false;

    //State
    VideoEvent state = VideoEvent.PAUSED;

    //Movie time
    bool showing = false;
    /// <summary>
    /// The position to resume from; OnPlay passes it to Reset, which seeks the player there.
    /// </summary>
    float time;

    //Alpha modifier and optimization
    int alphaModifierID;


    #region Timing Options
    [Header("Timing")]
    public double triggerStartPadding = 1.0;
    public double fadeStartPadding = 1.0;
    public double fadeEndPadding = 1.0;
    public double triggerEndPadding = 1.0;
    public double trueEndPadding = 0.25;
    #endregion

    #region timing data
    //Timing
    //true start == 0.0 (begin of movie fade-in)
    //fadeStart_Begin
    //trigger Start
    //fadeStart_End + move on! because it doesn't matter if players fumble around with keyboard, still time enough to fade into movie
    //fade end
    //trigger end
    //fadeEnd + Start fading from movie to real world
    //true end
    bool sent_trueStart = false;
    bool sent_triggerStart = false;
    bool sent_triggerEnd = false;
    bool sent_trueEnd = false;
    /// <summary>
    /// Marks derived in Reset, in seconds of clip time. A 20 s clip with the default paddings gives
    /// trueEnd 19.75, triggerEnd 18.75, fadeEnd 18.75 and triggerStart 1.
    /// </summary>
    double trueEnd;
    double triggerStart;
    double triggerEnd;
    /// <summary>
    /// Follows the resume position passed to Reset, so every resume fades in again over
    /// fadeStartPadding seconds.
    /// </summary>
    double fadeStartBegin;
    double fadeStartEnd;
    double fadeEnd;
    #endregion

    public VideoEvent getState()
    {
        return state;
    }

    //If received is newer then current: force sync.
    float playingElsewhereTime;
    /// <summary>
    /// True for playingElsewhereTolerance seconds, 0.5 by default, after the last message from
    /// another client.
    /// </summary>
    bool IsPlayingElsewhere()
    {
        return (playingElsewhereTime + playingElsewhereTolerance) > Time.time;
    }

    void Awake()
    {
        //Cache as int ID
        alphaModifierID = Shader.PropertyToID("_Modifier");

        //Prepare the player in advance
        player.Prepare();
        // Reset reads player.clip.length, so a clip must already be assigned.
        Reset();

        // Registers now if already connected, and again on every later client connection.
        CustomNetworkManager.Instance.OnClientConnection.AddListener(connectionId => RegisterClientMessages());
        if (CustomNetworkManager.Instance.IsClient && CustomNetworkManager.Instance.IsClientConnected()) 
        { 
            RegisterClientMessages();
        }
	}

    void RegisterClientMessages()
    {
        Debug.Log("RegisterHandler ClientVideoPlayer network messages");
        CustomNetworkManager.Instance.client.RegisterHandler(CustomMsgTypes.VideoPlayerState, HandleVideoPlayerStateMessage);
    }

    void HandleVideoPlayerStateMessage(NetworkMessage msg)
    {
        VideoPlayerStateMessage state = msg.ReadMessage<VideoPlayerStateMessage>();   
        //If our own sent message, ignore.
        if(!state.guid.Equals(CustomNetworkManager.Instance.currentGuid))
        {
            // Recorded before the showing check, so this player stops sending for a while even if
            // it is hidden.
            playingElsewhereTime = Time.time;
            // Adds half the round trip, converted from milliseconds, as the one-way delay: a
            // remote 5.0 s with 80 ms RTT gives 5.04 s.
            float adjustedTime = state.time + CustomNetworkManager.Instance.client.GetRTT() * 0.001f * 0.5f;
            if (debugText != null)
            {
                debugText.text = "Received from other client: " + state.ToString();
            }

            // only of the camera is active or elsewhere or not the case.
            if (showing)
            {
                switch (state.state)
                {
                    case VideoEvent.PLAYING:
                        //Start remote player
                        if (this.state != VideoEvent.PLAYING && adjustedTime < triggerEnd)
                        {
                            // Sets the field as well as the player, because OnPlay calls
                            // Reset(time), which seeks back to this field.
                            time = adjustedTime;
                            player.time = adjustedTime;
                            OnPlay();
                        }
                        else  if ((player.time - adjustedTime).abs() > videoLagTolerance)
                        {
                            //Sync like hell 
                            time = adjustedTime;
                            // Seeks only when drift exceeds videoLagTolerance, 0.1 s by default,
                            // instead of on every message.
                            player.time = adjustedTime;
                            //OnPlay -> reset screws things up
                        }
                        break;
                    case VideoEvent.PAUSED:
                        // A remote pause stops this player only once its own playback is past
                        // triggerEnd; earlier remote pauses are ignored.
                        if (player.time > triggerEnd)
                        {
                            //Too far / trigger already happened
                            OnPause();
                        }
                        break;
                }
            }
        }
    }

    //Resets all variables
    private void Reset(float time = 0)
    {
        state = VideoEvent.PAUSED;
        // SetTime runs before the marks below are recomputed, so it compares against the marks
        // from the previous Reset. Those marks depend only on the clip length and paddings.
        SetTime(time);

        trueEnd = player.clip.length - trueEndPadding;
        triggerStart = triggerStartPadding; //Start: 0.0
        triggerEnd = trueEnd - triggerEndPadding;
        fadeStartBegin = time; //Start: 0.0
        fadeStartEnd = fadeStartBegin + fadeStartPadding;
        fadeEnd = trueEnd - fadeEndPadding;

        // Applies the fade for the new position at once; it does nothing unless the player is
        // already playing.
        UpdateFading();
    }

    //Reset and display all triggers after
    public void SetTime(float time)
    {
        // Negative positions clamp to 0: rewinding 1 s from 0.4 s resumes at 0.
        time = Mathf.Max(0, time);
        this.time = time;
        player.time = time;

        // Clears the flag of every mark at or after the new position, so that mark fires again
        // when playback passes it. Flags of earlier marks keep their value.
        if (time <= 0) { sent_trueStart = false; }
        if (time <= triggerStart){ sent_triggerStart = false; }
        if (time <= triggerEnd){ sent_triggerEnd = false; }
        if (time <= trueEnd){ sent_trueEnd = false; }
    }

    private void UpdateTriggers()
    {
        // Marks are emitted only while the player is actually playing, and the flags allow each
        // one once per pass.
        if (player.isPlaying)
        {
            if (!sent_trueStart)
            {
                SendState (VideoEvent.TRUE_START);
                sent_trueStart = true;
            }
            if (player.time > triggerStart && !sent_triggerStart)
            {
                SendState (VideoEvent.TRIGGER_START);
                sent_triggerStart = true;
            }
            if (player.time > triggerEnd && !sent_triggerEnd)
            {
                SendState (VideoEvent.TRIGGER_END);
                sent_triggerEnd = true;
            }
            if (player.time > trueEnd && !sent_trueEnd)
            {
                SendState(VideoEvent.TRUE_END);
                sent_trueEnd = true;
            }
        }
    }

    private void HandleInvisible()
    {
        // Hidden or paused, the alpha is forced to 0 every frame.
        videoMaterial.SetFloat(alphaModifierID, 0);

        //Stop running
        if (state == VideoEvent.PLAYING) OnPause();
    }

    private void UpdateFading()
    {
        if (player.isPlaying)
        {
            if (state == VideoEvent.PAUSED) videoMaterial.SetFloat(alphaModifierID, 0);

            if (player.time < fadeStartEnd)
            {
                // Fade-in rises from 0 at fadeStartBegin to 1 after fadeStartPadding seconds:
                // resuming at 5 s gives 0.5 at 5.5 s. The 1e-6 avoids dividing by zero when the
                // padding is 0.
                float diff = (float)((player.time - fadeStartBegin) / (fadeStartPadding + 1e-6));
                videoMaterial.SetFloat(alphaModifierID, diff.clamp(0, 1));
            }
            else if (player.time > fadeEnd) //Fading away
            {
                // Fade-out mirrors it: with fadeEnd 18.75 and padding 1, alpha is 0.5 at 19.25 s
                // and 0 at 19.75 s.
                float diff = (float)((player.time - fadeEnd) / (fadeEndPadding + 1e-6));
                videoMaterial.SetFloat(alphaModifierID, 1 - diff.clamp(0, 1));
            }
            else
            {
                videoMaterial.SetFloat(alphaModifierID, 1);
            }
        }
    }

    /// <summary>
    /// Sends the state every frame while shown and playing, so remote players keep correcting
    /// toward this player's time.
    /// </summary>
    private void HandleState()
    {
        //Notify other clients about state (only if empty player)
        SendState(state);
    }

    private void HandleEnding()
    {
        // Past trueEnd, OnEnd rewinds to zero and pauses.
        if (player.time > trueEnd)
        {
            OnEnd();
        }
    }

    private void HandleAudio()
    {
        float audioVolume = aloneVolume;
        if (CustomNetworkManager.Instance.IsClientConnected())
        {
            audioVolume = alongServerVolume;
        }

        // Moves the volume a fraction of the remaining gap each frame, the fraction coming from
        // Timeg.safeDelta(2.0f). The target depends on whether the client is connected.
        audioPlayer.volume += (audioVolume - audioPlayer.volume) * Timeg.safeDelta(2.0f);
    }



    void Update()
    {
        //Not prepared
        if (player == null || player.clip == null)
        {
            // Without a clip nothing runs, not even the invisible handling.
            return;
        }
        else if (!showing || state == VideoEvent.PAUSED)
        {
            HandleInvisible();
        }
        else
        {
            HandleState();
            UpdateTriggers();
            UpdateFading();
            HandleAudio();
            HandleEnding();
        }
    }

    //When the camera is activated
    public void OnShow()
    {
        // Set before OnPlay, so the next Update takes the playing branch.
        showing = true;
        OnPlay();
    }

    //When the camera is deactivated
    public void OnHide()
    {
        // Cleared before OnPause, so Update keeps the material hidden from then on.
        showing = false;
        OnPause();
    }

    //Playback started
    public void OnPlay()
    {
        // Ignored when already playing, so repeated OnShow calls or remote PLAYING messages don't
        // restart playback.
        if (state == VideoEvent.PLAYING) return;

        // Recomputes the marks and the fade start from the resume position before Play.
        Reset(time);
        player.Play();
        UpdateTriggers();

        SetState(VideoEvent.PLAYING);
    }

    //Playback needs to be paused
    public void OnPause()
    {
        if (state == VideoEvent.PAUSED) return;

        // Rewinds onPauseRewind seconds, so pausing at 10.3 s resumes at 9.3 s; with stopOnPause
        // it restarts at 0.
        Reset(stopOnPause ? 0 : ((float)player.time - onPauseRewind));
        player.Pause();

        //Make sure to send a notice
        SetState(VideoEvent.PAUSED);
    }

    //End was reached
    private void OnEnd()
    {
        // Back to the start, so the next OnPlay begins the clip at 0 with all marks cleared.
        Reset(0);
        player.Pause();

        //Send a notice
        SetState(VideoEvent.PAUSED);
    }

    private void SetState(VideoEvent state)
    {
        // The state is stored locally even when SendState sends nothing.
        this.state = state;
        SendState(state);
    }

    private void SendState(VideoEvent state)
    {
        // While another client has sent state recently, this one stays silent, so only the remote
        // player's state circulates.
        if (IsPlayingElsewhere()) return;

        NetworkClient client = CustomNetworkManager.Instance.client;
        if (client != null)
        {
            // Carries this client's guid, so receivers can tell whose message it is and the sender
            // can skip its own.
            VideoPlayerStateMessage msg = new VideoPlayerStateMessage(state, (float)player.time, CustomNetworkManager.Instance.currentGuid);
            if (debugText != null)
            {
                debugText.text = "Notified server of: " + msg.ToString();
            }
            client.Send(CustomMsgTypes.VideoPlayerState, msg);
        }
    }
}
