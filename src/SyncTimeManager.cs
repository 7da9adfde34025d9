/*
 * Keeps a client-side clock aligned with the server. The server sends its own Time.time, and each
 * client stores the last value it received along with the local time it arrived, then extrapolates
 * between messages. Start hooks this into the network manager's connection events: each newly
 * connected player gets a timestamp, and the client registers its message handler.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SyncTimeManager : MonoBehaviour
{
    private const short SyncMsgType = CustomMsgTypes.Time;
    private float syncedTime;
    private float lastSyncTimeLocal;
    public static SyncTimeManager Instance { get; private set; } 
    
    public float time
    {
        get
        {
            // Example: server time 100 received at local time 5 and read at local time 7.5 gives
            // 102.5. Before any message both fields are 0, so this returns Time.time.
            return syncedTime + (Time.time - lastSyncTimeLocal);
        }
    }

    public TimeMessage GetCurrentTimeMessage()
    {
        return new TimeMessage() { time = Time.time };
    }

    public void SendTimeToAll()
    {
        NetworkServer.SendToAll(SyncMsgType, GetCurrentTimeMessage());
    }

    public void SendTimeToPlayer(int connectionId)
    {
        NetworkServer.SendToClient(connectionId, SyncMsgType, GetCurrentTimeMessage());
    }

    public void Awake()
    {
        Instance = this;
    }
    public void Start()
    {
        var mgr = CustomNetworkManager.Instance;
        mgr.OnClientConnection.AddListener((int connectionId) =>
        {
            Init();
        });
        mgr.OnServerConnection.AddListener((int connectionId) =>
        {
            //Send timestamp to player on connect
            SendTimeToPlayer(connectionId);
        });
        if(mgr.client != null && mgr.client.isConnected)
        {
            //we missed connection event from network manager
            Init();
        }
    }

    /// <summary>
    /// The handler has to be registered before the first time message arrives, or that message has
    /// nothing to receive it.
    /// </summary>
    public void Init()
    {
        Debug.Log("Registering Time Manager");
        CustomNetworkManager.Instance.client.RegisterHandler(
            SyncMsgType, OnTimeMsg
        );
    }

    public void OnTimeMsg(NetworkMessage msg)
    {
        var serverTimestampMsg = msg.ReadMessage<TimeMessage>();
        Debug.Log("Received server time: " + serverTimestampMsg.time);
        syncedTime = (serverTimestampMsg.time);
        lastSyncTimeLocal = Time.time;
    }
}
