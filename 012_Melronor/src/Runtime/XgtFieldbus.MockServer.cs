using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Melronor.Runtime
{
    public static partial class XgtFieldbus
    {
        public partial class MockXgtPlcServer
        {
            /// <summary>The device areas the mock keeps apart; any other area reads and writes "M".</summary>
            internal static readonly string[] mockAreaNames = { "I", "Q", "M", "P", "K", "L", "F", "T", "C", "D", "N", "R", "U" };

            /// <summary>
            /// Starts the mock PLC on the loopback address: an XGT dedicated-protocol TCP listener
            /// and UDP socket on the given port (0 lets the system pick; TcpPort/UdpPort tell
            /// which), each served by a background thread until the server is disposed. Every
            /// area starts zeroed.
            /// </summary>
            public MockXgtPlcServer(int port)
            {
                memLock = new object();
                areas = new Dictionary<string, byte[]>(StringComparer.Ordinal);
                foreach (string name in mockAreaNames) areas[name] = new byte[65536];
                contendedQBits = new HashSet<int>();
                cts = new CancellationTokenSource();
                tcpListener = new TcpListener(IPAddress.Loopback, port);
                tcpListener.Start();
                udpSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                udpSock.Bind(new IPEndPoint(IPAddress.Loopback, port));
                var tcpThread = new Thread(new ThreadStart(new TcpAcceptLoop { @this = this }.Invoke)) { IsBackground = true };
                tcpThread.Start();
                var udpThread = new Thread(new ThreadStart(new UdpReceiveLoop { @this = this }.Invoke)) { IsBackground = true };
                udpThread.Start();
            }
        }
    }
}
