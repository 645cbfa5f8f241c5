using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TalsaZo.Camera;
using TalsaZo.Listener;
using TalsaZo.Stubs;
using Xunit;

namespace TalsaZo.Tests
{
    /// <summary>
    /// Starts the program as a user does, on a thread of its own, and plays its plugin on
    /// pluginPort.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        internal Form1 Form;
        internal UdpClient Plugin;

        public ProgramFixture()
        {
            // Windows Forms needs an STA thread, and running Main on its own thread keeps its
            // message loop going while the tests block.
            Thread main = new Thread(Program.Main);
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            // Invoke needs a created window handle, so nothing may touch the form before this
            // holds.
            ProgramTests.WaitFor(() => PluginListenerThread.callback != null && PluginListenerThread.callback.IsHandleCreated);
            Form = PluginListenerThread.callback;
            // Binding pluginPort lets the test take the plugin's place: whatever the program sends
            // to its plugin arrives here.
            Plugin = new UdpClient(Program.configuration.pluginPort);
            // A missing datagram makes Receive throw after five seconds instead of hanging the
            // run.
            Plugin.Client.ReceiveTimeout = 5000;
        }

        public void Dispose()
        {
            // The form is closed on its own UI thread through Invoke.
            Form.Invoke((MethodInvoker)Form.Close);
            Plugin.Close();
        }
    }

    /// <summary>
    /// All tests in this collection share one running program and, as xUnit does within a
    /// collection, run one at a time.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }

    [Collection("Program")]
    public class ProgramTests
    {
        private Form1 form;
        private UdpClient plugin;

        public ProgramTests(ProgramFixture program)
        {
            form = program.Form;
            plugin = program.Plugin;
        }

        /// <summary>
        /// Sends the datagram of each line, written as for the stand-in in stubs/.
        /// </summary>
        private void Send(params string[] lines)
        {
            foreach (string line in lines)
            {
                Send(StandIn.Datagram(line));
            }
        }

        private void Send(byte[] data)
        {
            plugin.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, Program.configuration.serverPort));
        }

        private byte[] Receive()
        {
            IPEndPoint source = null;
            return plugin.Receive(ref source);
        }

        private T Ui<T>(Func<T> function)
        {
            return (T)form.Invoke(function);
        }

        private void Ui(MethodInvoker action)
        {
            form.Invoke(action);
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 seconds. The check after the loop also counts a condition
        /// that turns true at the last moment. The caller's line goes into the failure message.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, [CallerLineNumber] int line = 0)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition(), "Waited in vain at line " + line);
        }

        /// <summary>
        /// Ana and Eve run, Ben is in the pit, Chen is out (DNF), Dora has finished; a track name
        /// of its own tells this ranking from an earlier test's.
        /// </summary>
        private void SendRanking()
        {
            // A fresh name keeps this wait from passing on an earlier test's ranking.
            string track = "Sebring " + Guid.NewGuid();
            // Ranks arrive out of place order (5, 4, 1, 2, 3), so the list must be ordered by
            // place, not by arrival.
            Send("track 5 " + track, "rank 14 5 0 0 95 Eve", "rank 13 4 0 1 90 Dora", "rank 10 1 0 0 0 Ana", "rank 11 2 1 0 12.5 Ben", "rank 12 3 0 2 83.25 Chen Wu", "ranked 2");
            WaitFor(() => Program.configuration.trackName == track && !Program.DriverList.Contains(null));
            // Drops datagrams already sent, so ViewedDriver reads only those sent after this
            // point.
            while (plugin.Available > 0)
            {
                Receive();
            }
        }

        /// <summary>
        /// A view datagram is byte 1 followed by two Int32 values: the slot id and the camera type
        /// the camera was given.
        /// </summary>
        private int[] ViewedDriver()
        {
            byte[] data = Receive();
            Assert.Equal(1, data[0]);
            return new[] { BitConverter.ToInt32(data, 1), BitConverter.ToInt32(data, 5) };
        }

        [Fact]
        public void RanksFillTheDriverListInPlaceOrder()
        {
            SendRanking();
            Assert.Equal(new[] { 10, 11, 12, 13, 14 }, Program.DriverList.Select(rank => rank.slotId));
            Assert.Equal(new[] { false, true, false, false, false }, Program.DriverList.Select(rank => rank.isInPit));
            Assert.Equal("Chen Wu", Program.DriverList[2].name);
            Assert.Equal(2, Program.DriverList[2].finishStatus);
            Assert.Equal(83.25f, Program.DriverList[2].timeBehindLeader);
        }

        [Theory]
        [InlineData("overtake 83.25 11 2 Ben Ana", "1:23.250 Ben overtakes Ana for P2")]
        [InlineData("finish 3725.5 10 1 Ana Lima", "1:02:05.500 Ana Lima finished")]
        [InlineData("offtrack 1.005 12 Chen Wu", "1.005 Chen Wu went off track")]
        [InlineData("spin 12 13 Dora Klein", "12.000 Dora Klein spun around")]
        public void DriveEventsAddTheirLine(string line, string expected)
        {
            // A short overtake packet is dropped, not thrown on.
            new Listener.Processors.PluginOvertakeProcessor(null, new byte[] { 2, 1 }, (sender, driveEvent) => { }).ThreadLoop(null);
            Send(line);
            WaitFor(() => Ui(() => form.lbEvents.Items.Contains(expected)));
        }

        [Fact]
        public void WidgetsAndUserDataFolderAreShown()
        {
            Send("widgets 1 0 1", "userdata C:\\rF2\\UserData\\player\\CustomPluginOptions.JSON");
            WaitFor(() => Ui(() => form.lblWidgets.Text) == "Widgets: 1 on, 2 off, 3 on");
            WaitFor(() => Ui(() => form.lblUserDataPath.Text) == "User data folder: C:\\rF2\\UserData\\player");
            Send("userdata CustomPluginOptions.JSON");
            WaitFor(() => Ui(() => form.lblUserDataPath.Text) == "User data folder: none in the path");
        }

        [Theory]
        [InlineData(true, new[] { 10, 14, 10 })]
        [InlineData(false, new[] { 10, 11, 14, 10 })]
        public void CameraCyclesRacingDriversAndSkipsPitWhenExcluded(bool excludePit, int[] expected)
        {
            SendRanking();
            CycleAllDriversCamera camera = new CycleAllDriversCamera(3, excludePit, 0);
            foreach (int slotId in expected)
            {
                camera.DoCheck();
                Assert.Equal(new[] { slotId, 3 }, ViewedDriver());
            }
        }

        [Fact]
        public void WindowStartsTheCameraAndASessionEventResetsIt()
        {
            SendRanking();
            // Gives the event list a line for the session event to clear.
            Send("spin 1 13 Dora");
            WaitFor(() => Ui(() => form.lbEvents.Items.Count) > 0);
            Ui(() =>
            {
                form.nudCameraType.Value = 2;
                form.cbExcludePit.Checked = true;
                // 300 seconds keeps a second switch from happening inside this test, which the
                // empty socket after 500 ms confirms.
                form.nudCameraSeconds.Value = 300;
                form.btStartCamera.PerformClick();
            });
            try
            {
                Assert.Equal(new[] { 10, 2 }, ViewedDriver());
                Thread.Sleep(500);
                Assert.Equal(0, plugin.Available);

                // A session event shows the first driver again and empties the event list.
                Send("session");
                Assert.Equal(new[] { 10, 2 }, ViewedDriver());
                WaitFor(() => Ui(() => form.lbEvents.Items.Count) == 0);
            }
            finally
            {
                // Stopped even on failure, because later tests share this program and socket.
                Ui(form.btStopCamera.PerformClick);
            }
        }

        [Fact]
        public void WeatherPluginRepliesAreShownAndTheLocationStartsTheRadar()
        {
            // The check below counts files here, so only this test's download may be present.
            if (Directory.Exists("radar"))
            {
                Directory.Delete("radar", true);
            }
            HttpListener radar = new HttpListener();
            radar.Prefixes.Add("http://127.0.0.1:6791/");
            radar.Start();
            try
            {
                Ui(() => { form.txtrF2WSPluginPort.Text = "rF2WS1"; form.btCallrF2WS.PerformClick(); });
                // The call is byte 255 followed by the identifier in ASCII.
                Assert.Equal(new byte[] { 255 }.Concat(Encoding.ASCII.GetBytes("rF2WS1")), Receive());
                Send(new byte[] { 255, 0 });
                WaitFor(() => Ui(() => form.lblWeatherMessage.Text) == "No weather plugin with identifier: rF2WS1");

                // Reply 2 carries latitude then longitude as two 8-byte doubles.
                Send(new byte[] { 255, 2 }.Concat(BitConverter.GetBytes(27.5)).Concat(BitConverter.GetBytes(-81.25)).ToArray());
                // A download of an earlier test's location may still come first.
                HttpListenerContext context;
                // Every request gets the same 3-byte body until the one for this location arrives.
                do
                {
                    IAsyncResult request = radar.BeginGetContext(null, null);
                    Assert.True(request.AsyncWaitHandle.WaitOne(10000));
                    context = radar.EndGetContext(request);
                    context.Response.OutputStream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                    context.Response.Close();
                }
                while (context.Request.Url.PathAndQuery != "/radar?lat=27.5&lon=-81.25");
                // A 3-byte file is the body served above, saved to disk.
                WaitFor(() => Directory.Exists("radar") && Directory.GetFiles("radar").Any(file => new FileInfo(file).Length == 3));
                Assert.Equal("lat= 27.5 / lon= -81.25", Ui(() => form.lblRadarCoordinate.Text));
                Assert.False(Ui(() => form.btCallrF2WS.Enabled));

                Ui(form.btStopCollectRadar.PerformClick);
                Assert.True(Ui(() => form.btCallrF2WS.Enabled && !form.btStopCollectRadar.Enabled));
            }
            finally
            {
                radar.Close();
            }
        }

        [Fact]
        public void LoadedSceneGivesTheLocationOrTheFailedStep()
        {
            string folder = Path.Combine(Path.GetTempPath(), "talsazo-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(folder, "Sebring"));
            // The scene file path goes into player.JSON with forward slashes. The trailing comment
            // in the gdb must not end up in the latitude.
            File.WriteAllText(Path.Combine(folder, "player.JSON"), "{\"DRIVER\":{},\"SCENE\":{\"Scene File\":\"" + folder + "/Sebring/Sebring.scn\"}}");
            File.WriteAllText(Path.Combine(folder, "Sebring", "Sebring.gdb"), "Sebring\n{\n  Latitude = 27.4547 // degrees\n  Longitude = -81.3483\n}\n");
            Ui(() => { form.cbTrackLocationProvider.SelectedIndex = 2; });
            try
            {
                Send("userdata " + folder + "\\CustomPluginOptions.JSON");
                WaitFor(() => Ui(() => form.lblRadarCoordinate.Text) == "lat= 27.4547 / lon= -81.3483");
                Assert.StartsWith("Track location: lat=", Ui(() => form.lblWeatherMessage.Text));

                // The Sebring folder holds no player.JSON, so the first step fails.
                Send("userdata " + folder + "/Sebring\\CustomPluginOptions.JSON");
                WaitFor(() => Ui(() => form.lblWeatherMessage.Text).StartsWith("Track location, step 1 failed: "));
            }
            finally
            {
                // Restores the provider and stops the radar for tests that run later.
                Ui(() => { form.cbTrackLocationProvider.SelectedIndex = 0; form.btStopCollectRadar.PerformClick(); });
                Directory.Delete(folder, true);
            }
        }
    }
}
