/*
 * Drives the main window from plugin data: the constructor subscribes handlers to
 * PluginListenerThread's static events, and each handler either updates shared state or queues
 * work with BeginInvoke, since controls may only be touched on the window's thread. A driver count
 * resets Program.DriverList, ranks fill it by place, and a completed ranking repaints the panel
 * from it. Drive events append lines to the events list, and a session event clears the list and
 * resets any running camera. Closing the window stops both the camera and the radar timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalsaZo.Camera;
using TalsaZo.Entity;
using TalsaZo.Listener;
using TalsaZo.Utils;

namespace TalsaZo
{
    /// <summary>
    /// The main window: live data of the plugin, the auto camera, the track location and radar.
    /// </summary>
    partial class Form1 : Form
    {
        /// <summary>
        /// Null while no camera runs; the start button sets it and the stop button clears it, so
        /// other handlers check it first.
        /// </summary>
        private AutoCameraEngine camera;
        /// <summary>
        /// Session number from the last completed ranking, drawn in the panel heading.
        /// </summary>
        private int session;

        public Form1()
        {
            InitializeComponent();
            cbTrackLocationProvider.SelectedIndex = Program.configuration.cbTrackLocationProviderIndex;
            PluginListenerThread.NumberOfDriverEvent += OnNumberOfDrivers;
            PluginListenerThread.DriverRankEvent += OnDriverRank;
            PluginListenerThread.RankCompletedEvent += OnRankCompleted;
            PluginListenerThread.DriveEvent += OnDriveEvent;
            PluginListenerThread.SessionEvent += OnSessionEvent;
            PluginListenerThread.WidgetStatusEvent += OnWidgetStatus;
            PluginListenerThread.UserDataPathEvent += OnUserDataPath;
            PluginListenerThread.WeatherDataEvent += OnWeatherData;
        }

        private void OnNumberOfDrivers(object sender, int numberOfDrivers)
        {
            // Replaces the list with numberOfDrivers null slots and drops every earlier rank; 20
            // drivers give indexes 0..19, each null until its rank arrives.
            Program.DriverList = new List<DriverRank>(new DriverRank[numberOfDrivers]);
        }

        private void OnDriverRank(object sender, DriverRank driverRank)
        {
            List<DriverRank> driverList = Program.DriverList;
            // Places outside 1..Count are dropped, so ranks that arrive before the driver count,
            // while the list is empty, are lost; place 3 fills index 2.
            if (driverRank.place >= 1 && driverRank.place <= driverList.Count)
            {
                driverList[driverRank.place - 1] = driverRank;
            }
        }

        private void OnRankCompleted(object sender, int session)
        {
            this.session = session;
            // Only the repaint is marshalled; the panel then reads Program.DriverList as it
            // stands.
            BeginInvoke((MethodInvoker)delegate { pnlRanking.Invalidate(); });
        }

        private void pnlRanking_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawString(Program.configuration.trackName + ", session " + session, Font, Brushes.Black, 4, 4);
            List<DriverRank> driverList = Program.DriverList;
            for (int i = 0; i < driverList.Count; i++)
            {
                DriverRank rank = driverList[i];
                if (rank != null)
                {
                    // The pit flag wins over finish status; status 1 reads finished, 2 and 3 read
                    // out, and 0 leaves the column blank.
                    string state = rank.isInPit ? "PIT" : rank.finishStatus == 1 ? "finished" : rank.finishStatus > 1 ? "out" : "";
                    // Rows are 18 pixels apart under the heading: place 1 at y 24, place 2 at 42;
                    // a null slot leaves its row empty.
                    e.Graphics.DrawString((i + 1) + ". " + rank.name, Font, Brushes.Black, 4, 24 + i * 18);
                    e.Graphics.DrawString(TimingUtil.timingToString(rank.timeBehindLeader, true) + " " + state, Font, Brushes.Black, 220, 24 + i * 18);
                }
            }
        }

        private void OnDriveEvent(object sender, Event driveEvent)
        {
            BeginInvoke((MethodInvoker)delegate { lbEvents.Items.Add(driveEvent.ToString()); });
        }

        private void OnSessionEvent(object sender)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                lbEvents.Items.Clear();
                if (camera != null)
                {
                    camera.Reset();
                }
            });
        }

        private void OnWidgetStatus(object sender, bool[] allStatus)
        {
            // The text is built before marshalling; e.g. {true, false} gives 'Widgets: 1 on, 2
            // off'.
            string text = "Widgets: " + String.Join(", ", allStatus.Select((shown, i) => (i + 1) + (shown ? " on" : " off")));
            BeginInvoke((MethodInvoker)delegate { lblWidgets.Text = text; });
        }

        private void OnUserDataPath(object sender, string userDataPath)
        {
            BeginInvoke((MethodInvoker)delegate { lblUserDataPath.Text = "User data folder: " + (userDataPath ?? "none in the path"); });
        }

        private void OnWeatherData(object sender, int step, string errorMessage)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                // A null message means the coordinates were stored in realtimeConfig; otherwise
                // the step tells which stage failed, and nothing was stored.
                if (errorMessage == null)
                {
                    ShowTrackLocation();
                }
                else
                {
                    lblWeatherMessage.Text = "Track location, step " + step + " failed: " + errorMessage;
                }
            });
        }

        /// <summary>
        /// Shows the location stored in realtimeConfig and starts collecting its radar; runs on the
        /// window's thread.
        /// </summary>
        internal void ShowTrackLocation()
        {
            RealtimeConfig realtimeConfig = Program.configuration.realtimeConfig;
            lblWeatherMessage.Text = "Track location: lat=" + realtimeConfig.ownLatitude + " / lon=" + realtimeConfig.ownLongitude;
            // Restarting stops any earlier timer first, so a second location replaces the radar
            // timer rather than adding one.
            realtimeConfig.StartOrRestartTimer();

            btCallrF2WS.Enabled = false;
            btStopCollectRadar.Enabled = true;
            lblRadarCoordinate.Text = "lat= " + realtimeConfig.ownLatitude.ToString(CultureInfo.InvariantCulture) + " / lon= " + realtimeConfig.ownLongitude.ToString(CultureInfo.InvariantCulture);
        }

        private void btStartCamera_Click(object sender, EventArgs e)
        {
            // The camera settings are read once here; later changes to the controls take effect
            // only on the next start.
            camera = new CycleAllDriversCamera((int)nudCameraType.Value, cbExcludePit.Checked, (int)nudCameraSeconds.Value);
            camera.Start();
            btStartCamera.Enabled = false;
            btStopCamera.Enabled = true;
        }

        private void btStopCamera_Click(object sender, EventArgs e)
        {
            camera.Abort();
            camera = null;
            btStartCamera.Enabled = true;
            btStopCamera.Enabled = false;
        }

        private void cbTrackLocationProvider_SelectedIndexChanged(object sender, EventArgs e)
        {
            Program.configuration.cbTrackLocationProviderIndex = cbTrackLocationProvider.SelectedIndex;
        }

        private void btCallrF2WS_Click(object sender, EventArgs e)
        {
            // The datagram is byte 255 followed by the ASCII text of the port box, e.g. '6000'
            // gives the five bytes 255, 54, 48, 48, 48.
            Program.SendToPlugin(new byte[] { 255 }.Concat(Encoding.ASCII.GetBytes(txtrF2WSPluginPort.Text)).ToArray());
        }

        private void btStopCollectRadar_Click(object sender, EventArgs e)
        {
            // Disposing the timer keeps the stored coordinates; the weather button is enabled
            // again so that a new location can restart collection.
            Program.configuration.realtimeConfig.StopTimer();
            btCallrF2WS.Enabled = true;
            btStopCollectRadar.Enabled = false;
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (camera != null)
            {
                camera.Abort();
            }
            // No new radar download is scheduled once the window has closed.
            Program.configuration.realtimeConfig.StopTimer();
        }
    }
}
