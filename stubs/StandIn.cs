// Stand-in for rFactor 2 with the program's plugin, the weather plugins it relays to, and a
// weather radar service, none of which can be had here; README.md tells what it does.
// Arguments: [serverPort] [pluginPort] [radarPort], by default 6789 6790 6791.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TalsaZo.Stubs
{
    public class StandIn
    {
        private static ConcurrentDictionary<string, double[]> weatherPlugins = new ConcurrentDictionary<string, double[]>();

        static void Main(string[] args)
        {
            int[] ports = { 6789, 6790, 6791 };
            for (int i = 0; i < args.Length; i++)
            {
                ports[i] = int.Parse(args[i]);
            }
            UdpClient plugin = new UdpClient(ports[1]);
            IPEndPoint program = new IPEndPoint(IPAddress.Loopback, ports[0]);
            new Thread(() => AnswerPlugin(plugin, program)) { IsBackground = true }.Start();
            HttpListener radar = new HttpListener();
            radar.Prefixes.Add("http://127.0.0.1:" + ports[2] + "/");
            radar.Start();
            new Thread(() => AnswerRadar(radar)) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                try
                {
                    if (words[0] == "wait")
                    {
                        Thread.Sleep(int.Parse(words[1]));
                    }
                    else if (words[0] == "weatherplugin")
                    {
                        weatherPlugins[words[1]] = new double[] { Number(words[2]), Number(words[3]), Number(words[4]) };
                    }
                    else if (line.Length > 0)
                    {
                        byte[] data = Datagram(line);
                        plugin.Send(data, data.Length, program);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Cannot do '" + line + "': " + e.Message);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// The fields of each line after its command: a number is a byte as it stands, b a byte,
        /// i an int32, f a float32, d a double, n a name of 32 bytes, t a track name of 64 bytes,
        /// p a path and w bytes to the end. The last name or path of a line may hold spaces.
        /// </summary>
        private static Dictionary<string, string> layouts = new Dictionary<string, string>
        {
            { "userdata", "1 p" }, { "track", "4 i t" }, { "rank", "3 i b b b f n" }, { "ranked", "5 i" },
            { "overtake", "2 1 d i b n n" }, { "finish", "2 2 d i b n" }, { "offtrack", "2 3 d i n" },
            { "spin", "2 4 d i n" }, { "widgets", "6 w" }, { "session", "7" },
        };

        public static byte[] Datagram(string line)
        {
            string[] words = line.Split(' ');
            string[] fields = layouts[words[0]].Split(' ');
            MemoryStream stream = new MemoryStream();
            BinaryWriter o = new BinaryWriter(stream);
            int next = 1;
            for (int i = 0; i < fields.Length; i++)
            {
                string word = i == fields.Length - 1 ? String.Join(" ", words.Skip(next)) : words[next];
                switch (fields[i])
                {
                    case "b": o.Write(byte.Parse(word)); break;
                    case "i": o.Write(int.Parse(word)); break;
                    case "f": o.Write((float)Number(word)); break;
                    case "d": o.Write(Number(word)); break;
                    case "n": o.Write(Name(word, 32)); break;
                    case "t": o.Write(Name(word, 64)); break;
                    case "p": o.Write(Encoding.ASCII.GetBytes(word)); break;
                    case "w": o.Write(words.Skip(next).Select(byte.Parse).ToArray()); break;
                    default: o.Write(byte.Parse(fields[i])); next--; break;
                }
                next++;
            }
            return stream.ToArray();
        }

        private static byte[] Name(string name, int length)
        {
            byte[] field = new byte[length];
            Encoding.ASCII.GetBytes(name, 0, Math.Min(name.Length, length), field, 0);
            return field;
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Weather replies: status 0 for an unknown identifier, 1 for a stopped weather plugin, 2
        /// with its latitude and longitude.
        /// </summary>
        private static void AnswerPlugin(UdpClient plugin, IPEndPoint program)
        {
            while (true)
            {
                IPEndPoint source = new IPEndPoint(IPAddress.Any, 0);
                byte[] data = plugin.Receive(ref source);
                if (data.Length >= 9 && data[0] == 1)
                {
                    Console.WriteLine("view driver: slotId " + BitConverter.ToInt32(data, 1) + ", camera type " + BitConverter.ToInt32(data, 5));
                }
                else if (data.Length >= 1 && data[0] == 255)
                {
                    string id = Encoding.ASCII.GetString(data, 1, data.Length - 1);
                    double[] weatherPlugin;
                    weatherPlugins.TryGetValue(id, out weatherPlugin);
                    byte[] reply = new byte[18];
                    reply[0] = 255;
                    if (weatherPlugin != null)
                    {
                        reply[1] = (byte)(weatherPlugin[0] != 0 ? 2 : 1);
                        BitConverter.GetBytes(weatherPlugin[1]).CopyTo(reply, 2);
                        BitConverter.GetBytes(weatherPlugin[2]).CopyTo(reply, 10);
                    }
                    Console.WriteLine("weather request for '" + id + "': status " + reply[1]);
                    plugin.Send(reply, reply.Length, program);
                }
            }
        }

        /// <summary>
        /// Answers GET /radar?lat=…&amp;lon=… with a small PNG whose colour follows the coordinates.
        /// </summary>
        private static void AnswerRadar(HttpListener radar)
        {
            while (true)
            {
                HttpListenerContext context = radar.GetContext();
                Console.WriteLine("radar request: " + context.Request.Url);
                try
                {
                    double lat = Number(context.Request.QueryString["lat"]);
                    double lon = Number(context.Request.QueryString["lon"]);
                    using (Bitmap image = new Bitmap(32, 32))
                    using (MemoryStream png = new MemoryStream())
                    {
                        Graphics.FromImage(image).Clear(Color.FromArgb((int)Math.Abs(lat) % 256, (int)Math.Abs(lon) % 256, 255));
                        image.Save(png, ImageFormat.Png);
                        png.WriteTo(context.Response.OutputStream);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("bad radar request: " + e.Message);
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }
    }
}
