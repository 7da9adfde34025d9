/*
 * Keeps the escape room countdown as a few shared values on the TimeSyncManager clock: a start
 * time, the moment of the current pause, total paused seconds and an added modifier. Each frame,
 * Update derives elapsed time from these values and raises onTimeChange when it moves. It raises
 * onTimeOver once when the modified time left reaches zero. On the server it broadcasts the values
 * to all clients whenever any of them changed. Clients take the values from those messages, and
 * each newly connected player is sent the current values directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class TimeManager : SingletonBehaviour<TimeManager>, IEscapeRoomCore
{
    [Header("Settings")]
    public float totalEscapeTime;
    public UnityEvent onTimeChange;
    public UnityEvent onTimeOver;

    //Synced
    [Header("Dynamic")]
    [ReadOnly] public float syncedStartTime;
    /// <summary>
    /// float.MaxValue means the timer is running; any value at or below the current synced time
    /// means it has been paused since that moment.
    /// </summary>
    [ReadOnly] public float syncedPausedSince;
    [ReadOnly] public float totalPausedTime;
    /// <summary>
    /// Counts as extra elapsed time and so shortens the time left: ModifyTime(60) with 600 s total
    /// and 100 s elapsed leaves 440 s.
    /// </summary>
    public float timeModifier;

    //Calculated
    [ReadOnly] public float timeElapsed;
    [ReadOnly] public float modifiedTimeLeft;

    /// <summary>
    /// Values seen in the previous frame; Update compares against them to detect changes that must
    /// be broadcast.
    /// </summary>
    float lastSyncedStartTime;
    float lastSyncedPausedSince;
    float lastTotalPausedTime;
    float lastTimeModifier;

    /// <summary>
    /// Set when onTimeOver fires so it fires only once. It is cleared on reset, or when time left
    /// is positive again while running.
    /// </summary>
    public bool timeOverNotified;

    //Realtime time elapsed
    public float GetRealTimeElapsed()
    {
        return timeElapsed;
    }

    //Time elapsed with time modifications
    public float GetModifiedTimeElapsed()
    {
        return timeElapsed + timeModifier;
    }

    //Realtime left, never below zero
    public float GetRealTimeLeft()
    {
        return Mathf.Clamp(totalEscapeTime - GetRealTimeElapsed(), 0, float.MaxValue);
    }

    //Time left + time modifications, never below zero
    public float GetModifiedTimeLeft()
    {
        return Mathf.Clamp(totalEscapeTime - GetModifiedTimeElapsed(), 0, float.MaxValue);
    }

    //Returns whether current time is past the stream at which time pauses.
    public bool IsPaused()
    {
        // Compares against the shared clock rather than a flag, so a pause moment received from
        // the server also takes effect here.
        return syncedPausedSince <= SingletonBehaviour<TimeSyncManager>.Get().time;
    }

    //Add seconds to the synced modifier
    public void ModifyTime(float addSeconds)
    {
        timeModifier += addSeconds;
        onTimeChange.Invoke();
    }

    public void PauseTimer()
    {
        // The guard keeps the first pause moment. Overwriting it would count the time between two
        // pause calls as elapsed time.
        if (!IsPaused())
        {
            syncedPausedSince = SingletonBehaviour<TimeSyncManager>.Get().time;
        }
    }

    public void UnpauseTimer()
    {
        if (IsPaused())
        {
            float time = SingletonBehaviour<TimeSyncManager>.Get().time;
            // Adds the length of this pause: paused at 100 and resumed at 130 adds 30 s, which
            // RecalcTimeElapsed subtracts from then on.
            totalPausedTime += (time - syncedPausedSince);
            // MaxValue marks the timer as running again.
            syncedPausedSince = float.MaxValue;
        }
    }

    protected override void OnDestroying()
    {
    }

    protected override void OnEnabling()
    {
    }

    protected override void OnInitialize()
    {
        //Server/client connection
        CustomNetworkManager networkManager = CustomNetworkManager.Instance;
        // Message handlers belong to the client object, so they are registered on each client
        // connection.
        networkManager.OnClientConnection.AddListener(connectionId => RegisterNetworkMessages());
        // On each server connection event, that connection is sent the current timer values.
        networkManager.OnServerConnection.AddListener(connectionId => SendEscapeTimerUpdateMessageToPlayer(connectionId));
    }

    void RegisterNetworkMessages()
    {
        CustomNetworkManager networkManager = CustomNetworkManager.Instance;
        if (networkManager.client != null)
        {
            networkManager.client.RegisterHandler(CustomMsgTypes.EscapeTimerUpdate, OnEscapeTimerUpdateMessage);
        }
    }


    void OnEscapeTimerUpdateMessage(NetworkMessage netMsg)
    {
        EscapeTimerUpdateMessage msg = netMsg.ReadMessage<EscapeTimerUpdateMessage>();
        syncedStartTime = msg.syncedStartTime;
        syncedPausedSince = msg.syncedPausedSince;
        totalPausedTime = msg.totalPausedTime;
        timeModifier = msg.timeModifier;
        // Elapsed time is recalculated at once, so listeners of onTimeChange see the received
        // state.
        RecalcTimeElapsed();
        onTimeChange.Invoke();
    }

    EscapeTimerUpdateMessage GetEscapeTimerUpdateMessage()
    {
        EscapeTimerUpdateMessage newMsg = new EscapeTimerUpdateMessage();
        newMsg.syncedStartTime = syncedStartTime;
        newMsg.syncedPausedSince = syncedPausedSince;
        newMsg.timeModifier = timeModifier;
        newMsg.totalPausedTime = totalPausedTime;
        return newMsg;
    }

    void SendEscapeTimerUpdateMessageToPlayer(int connectionId)
    {
        NetworkServer.SendToClient(connectionId, CustomMsgTypes.EscapeTimerUpdate, GetEscapeTimerUpdateMessage());
    }

	void SendEscapeTimerUpdateMessageToAll()
	{
		NetworkServer.SendToAll(CustomMsgTypes.EscapeTimerUpdate, GetEscapeTimerUpdateMessage());
	}

	void UpdateClients()
	{
		if (CustomNetworkManager.Instance.IsServer)
		{
			SendEscapeTimerUpdateMessageToAll();
		}
	}

	#region EscapeRoomCore
	public void OnEscapeRoomReset()
    {
        // Start and pause are both set to now, with nothing paused yet, so elapsed time reads zero
        // until OnEscapeRoomStart unpauses.
        float time = SingletonBehaviour<TimeSyncManager>.Get().time;
        timeOverNotified = false;
        syncedStartTime = time;
        syncedPausedSince = time;
        timeModifier = 0;
        totalPausedTime = 0;
        UpdateClients();
        // Changes nothing here: the pause moment was just set to now, so IsPaused is already true.
        PauseTimer();
        onTimeChange.Invoke();
    }

    public void OnEscapeRoomStart()
    {
        // Folds the time spent paused since reset into totalPausedTime, so counting starts from
        // zero at this moment.
        UnpauseTimer();
    }

    public void OnEscapeRoomPause()
    {
        PauseTimer();
    }

    public void OnEscapeRoomCompleted()
    {
        PauseTimer();
    }

    public void OnEscapeRoomFailed()
    {
        PauseTimer();
    }
    #endregion

    void Update()
    {
		// onTimeChange fires only when elapsed time actually moves. While paused, that happens
		// only if the synced values change.
		float elapsed = timeElapsed;
		RecalcTimeElapsed();
		if (elapsed != timeElapsed)
		{
			onTimeChange.Invoke();
		}

		// Time over is checked only while running, so pausing at zero neither fires the event nor
		// rearms it.
		if (!IsPaused())
		{
			if (GetModifiedTimeLeft() <= 0)
			{
				if (!timeOverNotified)
				{
					timeOverNotified = true;
					onTimeOver.Invoke();
				}
			}
			else
			{
				timeOverNotified = false;
			}
		}

        // This check also runs on clients, but UpdateClients sends only on the server.
        if (lastSyncedStartTime != syncedStartTime ||
            lastSyncedPausedSince != syncedPausedSince ||
            lastTotalPausedTime != totalPausedTime ||
            lastTimeModifier != timeModifier)
        {
            UpdateClients();
        }
        lastSyncedStartTime = syncedStartTime;
        lastSyncedPausedSince = syncedPausedSince;
        lastTotalPausedTime = totalPausedTime;
        lastTimeModifier = timeModifier;

        // Copies the value into the public field once per frame.
        modifiedTimeLeft = GetModifiedTimeLeft();
    }

    //Recalculate all time values. It should be called every frame.
    void RecalcTimeElapsed()
    {
        if (IsPaused())
        {
            // Paused, elapsed time stops at the pause moment: start 10, paused at 70 with 15 s
            // paused earlier gives 45.
            timeElapsed = syncedPausedSince - syncedStartTime - totalPausedTime;
        }
        else
        {
            // Running, elapsed time is the shared clock minus the start time and all paused
            // seconds.
            timeElapsed = SingletonBehaviour<TimeSyncManager>.Get().time - syncedStartTime - totalPausedTime;
        }
    }
}
