using System.Configuration;
using System.Net;

namespace TalsaZo
{
    /// <summary>
    /// Settings read from App.config, and what the program learns while it runs.
    /// </summary>
    class Configuration
    {
        public int serverPort = int.Parse(ConfigurationManager.AppSettings["serverPort"]);
        public int pluginPort = int.Parse(ConfigurationManager.AppSettings["pluginPort"]);

        /// <summary>
        /// Loopback until the first datagram from the plugin sets it.
        /// </summary>
        public IPAddress pluginAddress = IPAddress.Loopback;
        public int cbTrackLocationProviderIndex = 0;
        public string trackName = "";
        public RealtimeConfig realtimeConfig = new RealtimeConfig();
    }
}
