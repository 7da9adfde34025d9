// Stand-in for Unity's UnityEngine.Networking.NetworkDiscovery: the server sends broadcastData as a UDP datagram
// every broadcastInterval ms to NetworkDiscovery.broadcastAddress:broadcastPort; listeners bind that port with
// address reuse, so several roles on one machine all hear it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkDiscovery : MonoBehaviour
    {
        // stand-in setting: where the server's datagrams go (the loopback broadcast reaches every process here)
        public static string broadcastAddress = "127.255.255.255";
        static readonly List<NetworkDiscovery> open = new List<NetworkDiscovery>();

        public int broadcastPort = 47777;
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";

        public bool isServer { get; set; }
        public bool isClient { get; set; }
        public bool running { get; set; }

        bool initialized;
        UdpClient udp;
        Timer timer;

        static NetworkDiscovery()
        {
            Host.Resetting += () => { foreach (var discovery in open.ToArray()) discovery.StopBroadcast(); };
        }

        public bool Initialize()
        {
            if (Encoding.UTF8.GetByteCount(broadcastData) >= 1024)
            {
                Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024");
                return false;
            }
            initialized = true;
            return true;
        }

        bool CanStart(string what)
        {
            if (!initialized) Debug.LogError("NetworkDiscovery " + what + ", NetworkDiscovery is not initialized");
            else if (running) Debug.LogError("NetworkDiscovery " + what + " already started");
            return initialized && !running;
        }

        public bool StartAsServer()
        {
            if (!CanStart("StartAsServer")) return false;
            var u = udp = new UdpClient { EnableBroadcast = true };
            var to = new IPEndPoint(IPAddress.Parse(broadcastAddress), broadcastPort);
            byte[] data = Encoding.UTF8.GetBytes(broadcastData);
            timer = new Timer(_ =>
            {
                try { u.Send(data, data.Length, to); }
                catch (Exception) {} // closed, or no route yet: the next tick tries again
            }, null, 0, broadcastInterval);
            isServer = running = true;
            open.Add(this);
            return true;
        }

        public bool StartAsClient()
        {
            if (!CanStart("StartAsClient")) return false;
            var u = new UdpClient();
            try
            {
                u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                u.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));
            }
            catch (SocketException e)
            {
                u.Close();
                Debug.LogError("NetworkDiscovery StartAsClient on port " + broadcastPort + " failed: " + e.Message);
                return false;
            }
            udp = u;
            new Thread(() =>
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    while (true)
                    {
                        byte[] bytes = u.Receive(ref from);
                        string fromAddress = from.Address.ToString(), data = Encoding.UTF8.GetString(bytes);
                        // This stub passes each received broadcast only to OnReceivedBroadcast.
                        // Unity's NetworkDiscovery also records it in broadcastsReceived, keyed by
                        // the sender's address.
                        NetworkConnection.Post(() => { if (udp == u) OnReceivedBroadcast(fromAddress, data); });
                    }
                }
                catch (Exception) {} // closed by StopBroadcast
            }) { IsBackground = true, Name = "UNET discovery" }.Start();
            isClient = running = true;
            open.Add(this);
            return true;
        }

        public void StopBroadcast()
        {
            if (timer != null) timer.Dispose();
            if (udp != null) udp.Close();
            timer = null;
            udp = null;
            isServer = isClient = running = false;
            open.Remove(this);
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) {}

        void OnDestroy() { StopBroadcast(); }
    }
}
