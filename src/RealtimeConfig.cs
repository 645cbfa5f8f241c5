using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;

namespace TalsaZo
{
    /// <summary>
    /// The track's location and the timer that collects weather radar for it.
    /// </summary>
    class RealtimeConfig
    {
        public double ownLatitude;
        public double ownLongitude;

        private string radarUrl = ConfigurationManager.AppSettings["radarUrl"];
        private int radarIntervalSeconds = int.Parse(ConfigurationManager.AppSettings["radarIntervalSeconds"]);
        private Timer timer;

        /// <summary>
        /// Downloads the radar at once and then every radarIntervalSeconds.
        /// </summary>
        public void StartOrRestartTimer()
        {
            StopTimer();
            timer = new Timer(DownloadRadar, null, 0, radarIntervalSeconds * 1000);
        }

        public void StopTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void DownloadRadar(Object state)
        {
            string url = String.Format(CultureInfo.InvariantCulture, radarUrl, ownLatitude, ownLongitude);
            string file = Path.Combine("radar", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".png");
            try
            {
                Directory.CreateDirectory("radar");
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, file);
                }
            }
            catch (Exception e)
            {
                // A failed download must not end the program; the next tick tries again.
                Console.WriteLine("Radar download from " + url + " failed: " + e.Message);
            }
        }
    }
}
