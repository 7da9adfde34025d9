// Stand-in for Unity's UnityEngine.Networking.NetworkManager and NetworkBehaviour (the engine is not available here).
namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public NetworkClient client;
        public bool isNetworkActive;

        static NetworkManager() { Host.Resetting += () => singleton = null; }

        void Awake() { singleton = this; }

        public bool StartServer()
        {
            singleton = this;
            if (!NetworkServer.Listen(networkPort))
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }
            NetworkServer.manager = this;
            isNetworkActive = true;
            return true;
        }

        public virtual NetworkClient StartHost()
        {
            if (!StartServer()) return null;
            client = NetworkClient.ConnectLocalServer(this);
            return client;
        }

        public NetworkClient StartClient()
        {
            singleton = this;
            if (client != null) client.Shutdown();
            client = new NetworkClient { manager = this };
            client.Connect(networkAddress, networkPort);
            isNetworkActive = true;
            return client;
        }

        public void StopClient()
        {
            if (client != null) client.Shutdown();
            client = null;
            isNetworkActive = NetworkServer.active;
        }

        public bool IsClientConnected() { return client != null && client.isConnected; }

        public virtual void OnServerConnect(NetworkConnection conn) {}
        public virtual void OnServerDisconnect(NetworkConnection conn) {}
        public virtual void OnClientConnect(NetworkConnection conn) {}
        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Here isServer is true for every behaviour whenever the server is listening, but in Unity
        /// it is true only for an object spawned on the server, so an unspawned object reports
        /// false there.
        /// </summary>
        public bool isServer { get { return NetworkServer.active; } }
    }
}
