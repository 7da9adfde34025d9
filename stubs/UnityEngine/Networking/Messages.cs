// Stand-in for Unity's UNET message types (UnityEngine.Networking: MessageBase, NetworkWriter, NetworkReader,
// MsgType, NetworkMessage); the engine is not available here. Own binary format: little-endian values,
// strings and byte arrays prefixed by a 7-bit packed length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) {}
        public virtual void Serialize(NetworkWriter writer) {}
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream, new UTF8Encoding(false)); }

        public void Write(int value) { writer.Write(value); }
        public void Write(float value) { writer.Write(value); }
        public void Write(bool value) { writer.Write(value); }
        public void Write(string value) { writer.Write(value ?? ""); }
        public void WritePackedUInt32(uint value) { writer.Write7BitEncodedInt((int) value); }

        // a length, then the bytes
        public void WriteBytesFull(byte[] buffer)
        {
            WritePackedUInt32(buffer == null ? 0u : (uint) buffer.Length);
            if (buffer != null) writer.Write(buffer);
        }

        public byte[] ToArray() { return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer), new UTF8Encoding(false)); }

        public int ReadInt32() { return reader.ReadInt32(); }
        public float ReadSingle() { return reader.ReadSingle(); }
        public bool ReadBoolean() { return reader.ReadBoolean(); }
        public string ReadString() { return reader.ReadString(); }
        public uint ReadPackedUInt32() { return (uint) reader.Read7BitEncodedInt(); }

        public byte[] ReadBytesAndSize()
        {
            int count = (int) ReadPackedUInt32();
            byte[] bytes = reader.ReadBytes(count);
            if (bytes.Length < count) throw new EndOfStreamException();
            return bytes;
        }
    }

    // UNET's own message ids; games number theirs above Highest
    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Highest = 47;
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }

        // runs the handler registered for the type, on the main thread
        internal static void Invoke(Dictionary<short, NetworkMessageDelegate> handlers, NetworkConnection conn, short msgType, byte[] payload)
        {
            NetworkMessageDelegate handler;
            if (!handlers.TryGetValue(msgType, out handler))
            {
                if (msgType != MsgType.Connect && msgType != MsgType.Disconnect)
                    Debug.LogWarning("Unknown message ID " + msgType + " connId:" + conn.connectionId);
                return;
            }
            try { handler(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(payload) }); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.Networking.Match
{
    // Stand-in for UNET's matchmaker types: src/ only imports the namespace.
    public class MatchInfo {}
}
