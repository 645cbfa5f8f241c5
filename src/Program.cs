using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using TalsaZo.Entity;
using TalsaZo.Listener;

namespace TalsaZo
{
    static class Program
    {
        public static Configuration configuration;

        /// <summary>
        /// One slot a place, index place-1; a slot stays null until its driver rank arrives.
        /// </summary>
        public static List<DriverRank> DriverList = new List<DriverRank>();

        [STAThread]
        internal static void Main()
        {
            configuration = new Configuration();
            Application.EnableVisualStyles();
            Form1 form = new Form1();
            PluginListenerThread.callback = form;
            PluginListenerThread.Start();
            Application.Run(form);
            PluginListenerThread.Abort();
        }

        /// <summary>
        /// Asks the plugin to show the driver of slotId with the given camera type.
        /// </summary>
        public static void ViewDriver(int slotId, int cameraType)
        {
            byte[] data = new byte[9];
            data[0] = 1;
            BitConverter.GetBytes(slotId).CopyTo(data, 1);
            BitConverter.GetBytes(cameraType).CopyTo(data, 5);
            SendToPlugin(data);
        }

        public static void SendToPlugin(byte[] data)
        {
            using (UdpClient client = new UdpClient())
            {
                client.Send(data, data.Length, new IPEndPoint(configuration.pluginAddress, configuration.pluginPort));
            }
        }
    }
}
