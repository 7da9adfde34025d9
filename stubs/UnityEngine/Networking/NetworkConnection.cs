// Stand-in for Unity's UnityEngine.Networking.NetworkConnection: one TCP link, or the host's in-process link
// to its own client. Frames: payload length (int32), msgType (int16), payload. Received messages are handed
// to the main thread with Host.Post.
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        internal const short PingType = -1, PongType = -2; // transport-only frames, for GetRTT
        static int epoch; // bumped on Host.Resetting: work posted before it is dropped

        public int connectionId;
        public string address;
        public bool isConnected;

        TcpClient tcp;
        NetworkStream stream;
        internal Action<short, byte[]> local; // in-process delivery to the other side
        internal bool immediate; // the host's client to its server: handled at once, as UNET's local connection does
        internal volatile int rtt;

        static NetworkConnection() { Host.Resetting += () => epoch++; }

        internal NetworkConnection(int connectionId, string address)
        {
            this.connectionId = connectionId;
            this.address = address;
        }

        internal static void Post(Action work, bool late = false)
        {
            int posted = epoch;
            Action current = () => { if (posted == epoch) work(); };
            if (late) Host.PostLate(current); else Host.Post(current);
        }

        internal void Attach(TcpClient client)
        {
            tcp = client;
            tcp.NoDelay = true;
            stream = client.GetStream();
            isConnected = true;
        }

        public virtual bool Send(short msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            return SendBytes(msgType, writer.ToArray());
        }

        internal bool SendBytes(short msgType, byte[] payload)
        {
            if (local != null)
            {
                if (!isConnected) return false;
                if (immediate) local(msgType, payload);
                else Post(() => local(msgType, payload), true); // the server to the host's own client: later in this frame
                return true;
            }
            var s = stream;
            if (s == null) return false;
            var frame = new byte[6 + payload.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length);
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(4), msgType);
            payload.CopyTo(frame, 6);
            try { lock (s) s.Write(frame, 0, frame.Length); return true; }
            catch (Exception) { return false; }
        }

        // Reads frames on a background thread until the link closes; then posts onClosed.
        internal void StartReading(Action<NetworkConnection, short, byte[]> onMessage, Action<NetworkConnection> onClosed)
        {
            var reader = new BinaryReader(stream);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        int length = reader.ReadInt32();
                        short msgType = reader.ReadInt16();
                        byte[] payload = reader.ReadBytes(length);
                        if (payload.Length < length) break;
                        if (msgType == PingType) SendBytes(PongType, payload);
                        else if (msgType == PongType)
                            rtt = (int) ((Stopwatch.GetTimestamp() - BitConverter.ToInt64(payload, 0)) * 1000 / Stopwatch.Frequency);
                        else Post(() => onMessage(this, msgType, payload));
                    }
                }
                catch (Exception) {}
                Post(() => onClosed(this));
            }) { IsBackground = true, Name = "UNET connection " + connectionId }.Start();
        }

        internal void Ping()
        {
            SendBytes(PingType, BitConverter.GetBytes(Stopwatch.GetTimestamp()));
        }

        public void Disconnect()
        {
            isConnected = false;
            stream = null;
            if (tcp != null) tcp.Close();
        }
    }
}
