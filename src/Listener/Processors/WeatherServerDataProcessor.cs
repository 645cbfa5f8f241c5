/*
 * Handles a reply datagram about a weather plugin and updates the form from it. ThreadLoop
 * branches on the status byte at index 1. Codes 0 and 1 show a message that names the identifier
 * in the form's port text box. Code 2 stores two doubles as own latitude and longitude in the
 * shared configuration, then shows the track location. Other codes, and packets that are too
 * short, change nothing.
 */
using System;
using System.Windows.Forms;

namespace TalsaZo.Listener.Processors
{
    class WeatherServerDataProcessor
    {
        private Form1 callback;
        private byte[] data;

        public WeatherServerDataProcessor(System.Net.IPEndPoint ep, byte[] data, Form1 callback)
        {
            this.data = data;
            this.callback = callback;
        }

        public void ThreadLoop(Object threadContext)
        {
            if (callback != null && data != null && data.Length >= 2)
            {
                if (data[1] == 0x00)
                {
                    // Control.Invoke runs the label update on the thread that owns the form's
                    // controls.
                    callback.Invoke((MethodInvoker)delegate
                    {
                        callback.lblWeatherMessage.Text = "No weather plugin with identifier: " + callback.txtrF2WSPluginPort.Text;
                    });
                }
                else if (data[1] == 0x01)
                {
                    callback.Invoke((MethodInvoker)delegate
                    {
                        callback.lblWeatherMessage.Text = "Weather plugin " + callback.txtrF2WSPluginPort.Text + " is not running. Retry later.";
                    });
                }
                else if (data[1] == 0x02 && data.Length >= 2 + 2 * sizeof(double))
                {
                    Program.configuration.realtimeConfig.ownLatitude = BitConverter.ToDouble(data, 2);
                    Program.configuration.realtimeConfig.ownLongitude = BitConverter.ToDouble(data, 2 + sizeof(double));

                    callback.Invoke((MethodInvoker)delegate
                    {
                        callback.ShowTrackLocation();
                    });
                }
            }
        }
    }
}
