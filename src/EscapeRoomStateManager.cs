/*
 * Persists the game so a restarted server resumes where it stopped. Every stateStoreTimeout
 * seconds the server writes the timer, chat history, room state and audio device index to
 * PlayerPrefs, and on initialization it reads them back. Restore first sends a reset, then shifts
 * the timer onto the current synced clock, reloads chat and replays the saved room state as the
 * matching Send message. The main screen restores the audio setting too, but only the server saves
 * here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;
using UnityEngine.Networking;

public class EscapeRoomStateManager : SingletonBehaviour<EscapeRoomStateManager> {
    /// <summary>
    /// Round-trip format, so the saved local time parses back exactly with ParseExact under the
    /// invariant culture.
    /// </summary>
    private const string DATE_TIME_FORMAT = "O";
    private const string ESCAPE_TIMER_REAL_STORE_DATE_TIME = "EscapeTimerRealStoreTime";
    private const string ESCAPE_TIMER_SYNCED_TIME = "EscapeTimerSyncedTime";
    private const string ESCAPE_TIMER_SYNCED_START_TIME = "EscapeTimerSyncedStartTime";
    private const string ESCAPE_TIMER_TOTAL_PAUSED = "EscapeTimerTotalPaused";
    private const string ESCAPE_TIMER_SYNCED_PAUSED_SINCE = "EscapeTimerSyncedPausedSince";
    private const string ESCAPE_TIMER_MODIFIER = "EscapeTimerModifier";
    private const string ESCAPE_ROOM_STATE = "EscapeRoomState";
    private const string CHAT_HISTORY = "ChatHistory";
    private const string SELECTED_AUDIO_DEVICE = "SelectedAudioDevice";

    private float lastStorageMoment;
    public float stateStoreTimeout = 1;

    protected override void OnDestroying() {}

    void Update() {
        // Saves at most once per stateStoreTimeout seconds of game time, so about once a second
        // with the default of 1. lastStorageMoment starts at zero, so the first save comes once
        // Time.time passes the timeout.
        if(Time.time > lastStorageMoment + stateStoreTimeout) {
            this.SaveState();
            lastStorageMoment = Time.time;
        }
    }

    protected override void OnInitialize() {
        this.RestoreState();
    }
    protected override void OnEnabling() {}

    public void SaveState() {
        if(SingletonBehaviour<RoleManager>.Get().role == GameRole.SERVER) {
            this.SaveEscapeRoomTimerState();
            this.SaveChatHistory();
            this.SaveEscapeRoomState();
            this.SaveSettings();

            // Writes PlayerPrefs to disk at each interval rather than only at a normal quit.
            PlayerPrefs.Save();
        }
    }

    public void RestoreState() {
        if(SingletonBehaviour<RoleManager>.Get().role == GameRole.SERVER) {
            // The reset goes out before any saved state is applied, so the replayed messages act
            // on a fresh room.
            SingletonBehaviour<EscapeRoomManager>.Get().SendResetEscapeRoomMessage();
            this.RestoreEscapeRoomTimerState();
            this.RestoreChatHistory();
            this.RestoreEscapeRoomState();
        }

        if(SingletonBehaviour<RoleManager>.Get().role == GameRole.MAIN_SCREEN || SingletonBehaviour<RoleManager>.Get().role == GameRole.SERVER) {
            this.RestoreSettings();
        }
    }

    public void SaveEscapeRoomTimerState() {
        TimeManager tm = SingletonBehaviour<TimeManager>.Get();
        TimeSyncManager tsm = SingletonBehaviour<TimeSyncManager>.Get();

        // Local wall-clock time of the save, used on restore to measure how long the program was
        // down.
        PlayerPrefs.SetString(ESCAPE_TIMER_REAL_STORE_DATE_TIME, System.DateTime.Now.ToString(DATE_TIME_FORMAT, CultureInfo.InvariantCulture));
        PlayerPrefs.SetFloat(ESCAPE_TIMER_SYNCED_TIME, tsm.time);
        PlayerPrefs.SetFloat(ESCAPE_TIMER_SYNCED_START_TIME, tm.syncedStartTime);
        PlayerPrefs.SetFloat(ESCAPE_TIMER_TOTAL_PAUSED, tm.totalPausedTime);
        PlayerPrefs.SetFloat(ESCAPE_TIMER_SYNCED_PAUSED_SINCE, tm.syncedPausedSince);
        PlayerPrefs.SetFloat(ESCAPE_TIMER_MODIFIER, tm.timeModifier);
    }

    /// <summary>
    /// Shifts the saved synced times onto the current synced clock. Example: saved synced time 500
    /// with start 100, and the server restarts 60 real seconds later with tsm.time at 20. The
    /// expected synced time is 560, so syncDifference is 20 − 560 = −540 and the start becomes
    /// −440. Now minus start is then 460, which is the 400 at save plus 60 seconds of downtime.
    /// </summary>
    public void RestoreEscapeRoomTimerState() {
        TimeManager tm = SingletonBehaviour<TimeManager>.Get();
        TimeSyncManager tsm = SingletonBehaviour<TimeSyncManager>.Get();

        // Restores only when all six keys exist; with a partial set TimeManager is left untouched.
        if(PlayerPrefs.HasKey(ESCAPE_TIMER_REAL_STORE_DATE_TIME) &&
                PlayerPrefs.HasKey(ESCAPE_TIMER_SYNCED_TIME) &&
                PlayerPrefs.HasKey(ESCAPE_TIMER_SYNCED_START_TIME) &&
                PlayerPrefs.HasKey(ESCAPE_TIMER_TOTAL_PAUSED) &&
                PlayerPrefs.HasKey(ESCAPE_TIMER_SYNCED_PAUSED_SINCE) &&
                PlayerPrefs.HasKey(ESCAPE_TIMER_MODIFIER)) {
            System.DateTime realStoreDateTime = System.DateTime.ParseExact(PlayerPrefs.GetString(ESCAPE_TIMER_REAL_STORE_DATE_TIME), DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            double realTimeDiff = (System.DateTime.Now - realStoreDateTime).TotalSeconds;

            float restoreSyncedTime = PlayerPrefs.GetFloat(ESCAPE_TIMER_SYNCED_TIME);
            double realExpectedSyncedTime = restoreSyncedTime + realTimeDiff;
            double syncDifference = tsm.time - realExpectedSyncedTime;

            double restoreSyncedStartTime = PlayerPrefs.GetFloat(ESCAPE_TIMER_SYNCED_START_TIME) + syncDifference;
            // Paused total and modifier are not moments on the synced clock, so they are restored
            // unshifted.
            float restoreTotalPausedTime = PlayerPrefs.GetFloat(ESCAPE_TIMER_TOTAL_PAUSED);
            double restoreSyncedPausedSince = PlayerPrefs.GetFloat(ESCAPE_TIMER_SYNCED_PAUSED_SINCE) + syncDifference;
            float restoreTimeModifier = PlayerPrefs.GetFloat(ESCAPE_TIMER_MODIFIER);

            // The arithmetic is done in double and cast back to float for TimeManager.
            tm.syncedStartTime = (float) restoreSyncedStartTime;
            tm.totalPausedTime = restoreTotalPausedTime;
            tm.syncedPausedSince = (float) restoreSyncedPausedSince;
            tm.timeModifier = restoreTimeModifier;
        }
    }

    private void SaveChatHistory() {
        IEnumerable<ChatMessage> chatHistory = SingletonBehaviour<ChatManager>.Get().ChatHistory;

        // JsonUtility needs a serializable object with fields, so the sequence is copied into the
        // wrapper's List first.
        string json = JsonUtility.ToJson(new ChatHistoryJsonWrapper(chatHistory));
        PlayerPrefs.SetString(CHAT_HISTORY, json);
    }

    private void RestoreChatHistory() {
        if(PlayerPrefs.HasKey(CHAT_HISTORY)) {
            string json = PlayerPrefs.GetString(CHAT_HISTORY);

            ChatHistoryJsonWrapper chatHistoryJsonWrapper = JsonUtility.FromJson<ChatHistoryJsonWrapper>(json);
            // The assigned sequence is a lazy Select over the wrapper's list, so each enumeration
            // of it creates new ChatMessage objects.
            SingletonBehaviour<ChatManager>.Get().ChatHistory = chatHistoryJsonWrapper.ChatHistory;
        }
    }

    /// <summary>
    /// Serializable mirror of the chat history. The sender enum is stored by name and read back
    /// with Enum.Parse, so a renamed SenderType member makes older saves throw on load.
    /// </summary>
    [Serializable]
    private class ChatHistoryJsonWrapper {
        [Serializable]
        public class ChatMessageJsonWrapper {
            public string sender;
            public string message;
            public string uuid;
            public bool mainScreenMessage;
        }

        public List<ChatMessageJsonWrapper> history;

        public ChatHistoryJsonWrapper() {
            this.history = new List<ChatMessageJsonWrapper>();
        }

        public ChatHistoryJsonWrapper(IEnumerable<ChatMessage> chatHistory) {
            // Count() walks the source once for the capacity, and Select walks it again to fill
            // the list.
            this.history = new List<ChatMessageJsonWrapper>(chatHistory.Count());
            this.history.AddRange(chatHistory.Select(m => new ChatMessageJsonWrapper() {
                sender = m.Sender.ToString(),
                message = m.Message,
                uuid = m.Uuid,
                mainScreenMessage = m.MainScreenMessage
            }));
        }

        public IEnumerable<ChatMessage> ChatHistory {
            get {
                return this.history.Select(m => new ChatMessage((ChatMessage.SenderType) Enum.Parse(typeof (ChatMessage.SenderType), m.sender), m.message, m.uuid, m.mainScreenMessage));
            }
        }
    }

    private void SaveEscapeRoomState() {
        EscapeRoomState state = SingletonBehaviour<EscapeRoomManager>.Get().state;

        PlayerPrefs.SetString(ESCAPE_ROOM_STATE, state.ToString());
    }

    /// <summary>
    /// Moves to the saved state by calling the matching EscapeRoomManager Send method, but assigns
    /// CLEARED directly. Nothing happens when the current state already matches, and any other
    /// saved value is ignored.
    /// </summary>
    private void RestoreEscapeRoomState() {
        if(PlayerPrefs.HasKey(ESCAPE_ROOM_STATE)) {
            EscapeRoomState state = (EscapeRoomState) Enum.Parse(typeof(EscapeRoomState), PlayerPrefs.GetString(ESCAPE_ROOM_STATE));
            EscapeRoomManager erm = SingletonBehaviour<EscapeRoomManager>.Get();

            if(erm.state != state) {
                switch(state) {
                    case EscapeRoomState.PAUSED:
                        erm.SendStopEscapeRoomMessage();
                        break;
                    case EscapeRoomState.PLAYING:
                        erm.SendStartEscapeRoomMessage();
                        break;
                    case EscapeRoomState.COMPLETED:
                        erm.SendCompleteEscapeRoomMessage();
                        break;
                    case EscapeRoomState.FAILED:
                        erm.SendFailedEscapeRoomMessage();
                        break;
                    case EscapeRoomState.CLEARED:
                        erm.state = state;
                        break;
                }
            }
        }
    }


    private void SaveSettings() {
        AudioDeviceManager adm = SingletonBehaviour<AudioDeviceManager>.Get();

        if(adm != null) {
            PlayerPrefs.SetInt(SELECTED_AUDIO_DEVICE, adm.selectedOutputDeviceIdx);
        }
    }

    private void RestoreSettings() {
        if(PlayerPrefs.HasKey(SELECTED_AUDIO_DEVICE)) {
            AudioDeviceManager adm = SingletonBehaviour<AudioDeviceManager>.Get();

            if(adm != null) {
                // The saved index is passed on unchecked.
                adm.SetAudioDevice(PlayerPrefs.GetInt(SELECTED_AUDIO_DEVICE));
            }
        }
    }


}
