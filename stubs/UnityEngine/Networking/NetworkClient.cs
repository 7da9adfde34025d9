// Stand-in for Unity's UnityEngine.Networking.NetworkClient: a TCP link to a NetworkServer, or the host's
// in-process client (connection 0).
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        public static List<NetworkClient> allClients = new List<NetworkClient>();

        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal NetworkManager manager;
        Timer pinger;

        public NetworkConnection connection { get; private set; }
        public bool isConnected { get { return connection != null && connection.isConnected; } }

        static NetworkClient()
        {
            Host.Resetting += () => { foreach (var client in allClients.ToArray()) client.Shutdown(); };
        }

        public NetworkClient() { allClients.Add(this); }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        public void Connect(string serverIp, int serverPort)
        {
            Disconnect();
            var conn = connection = new NetworkConnection(1, serverIp);
            new Thread(() =>
            {
                var tcp = new TcpClient();
                try { tcp.Connect(serverIp, serverPort); }
                catch (Exception e)
                {
                    NetworkConnection.Post(() =>
                    {
                        if (connection == conn) Debug.LogError("NetworkClient could not connect to " + serverIp + ":" + serverPort + ": " + e.Message);
                        Closed(conn);
                    });
                    return;
                }
                conn.Attach(tcp);
                NetworkConnection.Post(() => Connected(conn));
                conn.StartReading(Dispatch, Closed);
            }) { IsBackground = true, Name = "UNET client connect" }.Start();
        }

        // the host's own client, linked in-process to the NetworkServer of this process
        internal static NetworkClient ConnectLocalServer(NetworkManager manager)
        {
            var client = new NetworkClient { manager = manager };
            var conn = client.connection = new NetworkConnection(0, "localServer") { isConnected = true, immediate = true };
            var onServer = NetworkServer.AddLocalClient(client);
            conn.local = (msgType, payload) => NetworkServer.Dispatch(onServer, msgType, payload);
            NetworkConnection.Post(() => { if (client.connection == conn) client.Connected(conn); }, true); // ahead of the server's messages to it
            return client;
        }

        void Connected(NetworkConnection conn)
        {
            if (connection != conn) { conn.Disconnect(); return; }
            if (conn.local == null) pinger = new Timer(_ => conn.Ping(), null, 0, 1000);
            NetworkMessage.Invoke(handlers, conn, MsgType.Connect, new byte[0]);
            if (manager != null) manager.OnClientConnect(conn);
        }

        void Closed(NetworkConnection conn)
        {
            if (connection != conn) return;
            conn.isConnected = false;
            NetworkMessage.Invoke(handlers, conn, MsgType.Disconnect, new byte[0]);
            if (manager != null) manager.OnClientDisconnect(conn);
        }

        internal void Dispatch(NetworkConnection conn, short msgType, byte[] payload)
        {
            if (connection == conn && conn.isConnected) NetworkMessage.Invoke(handlers, conn, msgType, payload);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (isConnected) return connection.Send(msgType, msg);
            Debug.LogError("NetworkClient Send when not connected to a server");
            return false;
        }

        // round-trip time in milliseconds
        public int GetRTT() { return connection == null ? 0 : connection.rtt; }

        public void Disconnect()
        {
            if (pinger != null) pinger.Dispose();
            pinger = null;
            if (connection != null) connection.Disconnect();
            connection = null;
        }

        public void Shutdown()
        {
            Disconnect();
            allClients.Remove(this);
        }
    }
}
