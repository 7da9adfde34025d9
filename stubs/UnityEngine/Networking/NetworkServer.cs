// Stand-in for Unity's UnityEngine.Networking.NetworkServer: a TCP listener; connection 0 is the host's own client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public sealed class NetworkServer
    {
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();
        static TcpListener listener;
        static int lastConnectionId;
        internal static NetworkManager manager;

        public static bool active { get; private set; }

        static NetworkServer() { Host.Resetting += Reset; }

        /// <summary>
        /// Listen opens a plain TCP listener on every address, with a background thread that
        /// accepts connections, while Unity's NetworkServer.Listen goes through its UDP-based
        /// NetworkTransport.
        /// </summary>
        public static bool Listen(int serverPort)
        {
            var l = new TcpListener(IPAddress.Any, serverPort);
            try { l.Start(); }
            catch (SocketException e)
            {
                Debug.LogError("NetworkServer Listen on port " + serverPort + " failed: " + e.Message);
                return false;
            }
            listener = l;
            active = true;
            new Thread(() => Accept(l)) { IsBackground = true, Name = "UNET listener" }.Start();
            return true;
        }

        static void Accept(TcpListener l)
        {
            try
            {
                while (true)
                {
                    var tcp = l.AcceptTcpClient();
                    var conn = new NetworkConnection(Interlocked.Increment(ref lastConnectionId), ((IPEndPoint) tcp.Client.RemoteEndPoint).Address.ToString());
                    conn.Attach(tcp);
                    NetworkConnection.Post(() => { if (listener == l) Connected(conn); else conn.Disconnect(); });
                    conn.StartReading(Dispatch, Closed);
                }
            }
            catch (Exception) {} // the listener was stopped
        }

        // the host's own client: connection 0, in-process
        internal static NetworkConnection AddLocalClient(NetworkClient client)
        {
            var conn = new NetworkConnection(0, "localClient") { isConnected = true };
            conn.local = (msgType, payload) => client.Dispatch(client.connection, msgType, payload);
            connections[0] = conn;
            NetworkConnection.Post(() => { if (connections.ContainsKey(0)) Connected(conn); });
            return conn;
        }

        static void Connected(NetworkConnection conn)
        {
            connections[conn.connectionId] = conn;
            NetworkMessage.Invoke(handlers, conn, MsgType.Connect, new byte[0]);
            if (manager != null) manager.OnServerConnect(conn);
        }

        static void Closed(NetworkConnection conn)
        {
            NetworkConnection known;
            if (!connections.TryGetValue(conn.connectionId, out known) || known != conn) return;
            connections.Remove(conn.connectionId);
            conn.isConnected = false;
            NetworkMessage.Invoke(handlers, conn, MsgType.Disconnect, new byte[0]);
            if (manager != null) manager.OnServerDisconnect(conn);
        }

        internal static void Dispatch(NetworkConnection conn, short msgType, byte[] payload)
        {
            NetworkConnection known;
            if (connections.TryGetValue(conn.connectionId, out known) && known == conn)
                NetworkMessage.Invoke(handlers, conn, msgType, payload);
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        static byte[] Serialize(MessageBase msg)
        {
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            return writer.ToArray();
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            byte[] payload = Serialize(msg);
            bool sent = true;
            foreach (var conn in connections.Values.ToList()) sent &= conn.SendBytes(msgType, payload);
            return sent;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn;
            if (connections.TryGetValue(connectionId, out conn)) conn.SendBytes(msgType, Serialize(msg));
            else Debug.LogError("Failed to send message to connection ID '" + connectionId + "', not found in connection list");
        }

        public static void Shutdown()
        {
            if (listener != null) listener.Stop();
            listener = null;
            foreach (var conn in connections.Values.ToList()) conn.Disconnect();
            connections.Clear();
            active = false;
            manager = null;
        }

        public static void Reset()
        {
            Shutdown();
            handlers.Clear();
        }
    }
}
