/*
 * Receives UDP datagrams on the configured server port on a thread of its own and routes each one
 * by its first byte, the message type. Most types are wrapped in a processor object, together with
 * the matching static event, and queued on the thread pool. The driver count, rank completed and
 * session types raise their event directly on the listener thread, with a null sender. Every
 * non-empty datagram also stores its sender's address in the configuration. Start must run before
 * Abort, which uses both the thread made by Start and the client that the loop creates.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using TalsaZo.Entity;
using TalsaZo.Listener.Processors;

namespace TalsaZo.Listener
{
    /// <summary>
    /// Events and fields are static, so the listener is shared by the whole program and subscribers
    /// attach to the class, not to an instance.
    /// </summary>
    class PluginListenerThread
    {
        public delegate void UserDataPathReceived(object sender, string userDataPath);
        public delegate void WeatherDataReceived(object sender, int step, string errorMessage);
        public delegate void WidgetStatusReceived(object sender, bool[] allStatus);

        public delegate void DriverRankReceived(object sender, DriverRank driverRank);
        public delegate void NumberOfDriverReceived(object sender, int numberOfDrivers);
        public delegate void RankCompletedReceived(object sender, int session);

        public delegate void DriveEventReceived(object sender, Event driveEvent);
        public delegate void SessionEventReceived(object sender);

        public static event DriverRankReceived DriverRankEvent;
        public static event NumberOfDriverReceived NumberOfDriverEvent;
        public static event RankCompletedReceived RankCompletedEvent;

        public static event DriveEventReceived DriveEvent;
        public static event SessionEventReceived SessionEvent;

        public static event WeatherDataReceived WeatherDataEvent;
        public static event WidgetStatusReceived WidgetStatusEvent;
        public static event UserDataPathReceived UserDataPathEvent;

        private static Thread myThread;
        private static UdpClient client;

        /// <summary>
        /// Only type 255 uses this form; it goes to the weather server processor instead of an
        /// event.
        /// </summary>
        public static Form1 callback;

        public static void Start()
        {
            myThread = new Thread(new ThreadStart(ThreadLoop));
            myThread.Start();
        }

        public static void Abort()
        {
            // The thread is aborted before the client is closed; the client exists only once the
            // loop has started running.
            myThread.Abort();
            client.Close();
        }

        private static void ThreadLoop()
        {
            // The port is read once, when the loop starts, so later configuration changes do not
            // rebind the socket.
            int port = Program.configuration.serverPort;
            client = new UdpClient(port);
            // The current thread is always alive while it runs this check, so the loop ends only
            // through an abort or an exception.
            while (Thread.CurrentThread.IsAlive)
            {
                // Receive overwrites this placeholder endpoint with the actual sender's address
                // and port.
                IPEndPoint source = new IPEndPoint(IPAddress.Any, 0);
                byte[] recvData = client.Receive(ref source);
                // Zero-length datagrams are skipped because byte 0 is needed to choose the
                // handler.
                if (recvData.Length < 1)
                {
                    continue;
                }
                // The stored address is overwritten by every sender, including senders of unknown
                // types, so it always holds the latest one.
                Program.configuration.pluginAddress = source.Address;

                // userDataPath
                if (recvData[0] == 1)
                {
                    var processor = new PluginUserDataPathProcessor(source, recvData, UserDataPathEvent);
                    ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                    // If the packet is longer than one byte and the provider index is 2, the same
                    // datagram is also queued to the environment processor, so two processors read
                    // one buffer.
                    if (recvData.Length == 1 || Program.configuration.cbTrackLocationProviderIndex != 2)
                    {
                        continue;
                    }
                    var processor2 = new PluginEnvironmentMessageProcessor(source, recvData, WeatherDataEvent);
                    ThreadPool.QueueUserWorkItem(processor2.ThreadLoop);
                    continue;
                }

                // event
                if (recvData[0] == 2)
                {
                   // Byte 1 holds the event subtype. Subtypes other than 1 to 4 match no later
                   // type check, so the packet is ignored.
                   if (recvData.Length < 2)
                    {
                        continue;
                    }
                   if (recvData[1] == 1)
                    {
                        // Overtook
                        var processor = new PluginOvertakeProcessor(source, recvData, DriveEvent);
                        ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                        continue;
                    }
                   if (recvData[1] == 2)
                    {
                        // StatusFinished
                        var processor = new PluginFinishStatusProcessor(source, recvData, DriveEvent);
                        ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                        continue;
                    }
                   if (recvData[1] == 3)
                    {
                        // OffTrack
                        var processor = new PluginOffTrackProcessor(source, recvData, DriveEvent);
                        ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                        continue;
                    }
                   if (recvData[1] == 4)
                    {
                        // SpinAround
                        var processor = new PluginSpinAroundProcessor(source, recvData, DriveEvent);
                        ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                        continue;
                    }
                }

                // driver rank
                if (recvData[0] == 3)
                {
                    var processor = new PluginDriverRankingProcessor(source, recvData, DriverRankEvent);
                    ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                    continue;
                }

                // static data of track
                if (recvData[0] == 4)
                {
                    // Five bytes are needed: the type byte plus a four-byte integer at offsets 1
                    // to 4.
                    if (recvData.Length < 5)
                    {
                        continue;
                    }
                    if (NumberOfDriverEvent != null)
                    {
                        // BitConverter reads with the machine's byte order. The track name, up to
                        // 64 bytes from offset 5, is stored only when a subscriber exists.
                        NumberOfDriverEvent(null, BitConverter.ToInt32(recvData, 1));
                        Program.configuration.trackName = getString(recvData, 5, 64);
                    }
                    continue; 
                }

                // rank completed
                if (recvData[0] == 5)
                {
                    if (recvData.Length < 5)
                    {
                        continue;
                    }
                    if (RankCompletedEvent != null)
                    {
                        // Bytes 1 to 4 hold the session number passed to subscribers.
                        RankCompletedEvent(null, BitConverter.ToInt32(recvData, 1));
                    }
                    continue;
                }

                // widget status
                if (recvData[0] == 6)
                {
                    var processor = new PluginAllWidgetStatusProcessor(source, recvData, WidgetStatusEvent);
                    ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                    continue;
                }

                // session event
                if (recvData[0] == 7)
                {
                    if (SessionEvent != null)
                    {
                        // This message carries no payload; only its type byte is used.
                        SessionEvent(null);
                    }
                    continue;
                }

                // weather server data
                if (recvData[0] == 255)
                {
                    var processor = new WeatherServerDataProcessor(source, recvData, callback);
                    ThreadPool.QueueUserWorkItem(processor.ThreadLoop);
                    continue;
                }
            }
        }

        /// <summary>
        /// Decodes ASCII from offset, stopping at the first zero byte or after length bytes,
        /// whichever comes first. An offset outside the array gives an empty string.
        /// </summary>
        internal static String getString(byte[] data, int offset, int length)
        {
            if (offset < 0 || offset >= data.Length)
            {
                return String.Empty;
            }
            // Clamps the length to the bytes available. Example: 10 bytes, offset 5, length 64
            // gives 5; if byte 7 is zero, the loop returns 2 characters.
            length = Math.Max(0, Math.Min(length, data.Length - offset));
            for (int i = 0; i < length; i++)
            {
                if (data[offset + i] == 0)
                {
                    return Encoding.ASCII.GetString(data, offset, i);
                }
            }
            return Encoding.ASCII.GetString(data, offset, length);
        }
    }
}
