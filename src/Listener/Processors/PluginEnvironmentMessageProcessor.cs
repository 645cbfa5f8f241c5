/*
 * Reads the track's coordinates from files found through a user-data path that the plugin sends,
 * then reports through the weather-data callback. ThreadLoop works in four stages and advances
 * step before each one, so any exception reports the stage where it failed. The coordinates are
 * written to the shared realtimeConfig only when all four stages pass, and step 4 is then reported
 * with a null message, which Form1 takes as success.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using TalsaZo.JSON.playerFile;

namespace TalsaZo.Listener.Processors
{
    /// <summary>
    /// Finds the track's location from the scene that rF2 loaded: player.JSON in the user data
    /// folder names the scene file, and the track's .gdb file beside it holds the coordinates.
    /// </summary>
    class PluginEnvironmentMessageProcessor
    {
        private PluginListenerThread.WeatherDataReceived callback;
        private byte[] data;

        public PluginEnvironmentMessageProcessor(IPEndPoint ep, byte[] data, PluginListenerThread.WeatherDataReceived callback)
        {
            this.data = data;
            this.callback = callback;
        }

        /// <summary>
        /// Stores the coordinates and reports step 4 without a message, or reports the step that
        /// failed with its message and stores nothing.
        /// </summary>
        public void ThreadLoop(Object threadContext)
        {
            if (callback != null)
            {
                int step = 1;
                // NaN marks a coordinate not yet found, since 0 is a valid latitude or longitude.
                double latitude = Double.NaN;
                double longitude = Double.NaN;
                try
                {
                    string path = PluginListenerThread.getString(data, 1, 800);
                    // The last path segment is dropped: for A\B\C the folder searched for
                    // player.JSON is A\B, and a path that ends in a backslash keeps every folder.
                    int pos = path.LastIndexOf("\\");
                    if (pos < 0)
                    {
                        throw new FileNotFoundException("No folder in the user data path " + path);
                    }
                    PlayerFile player;
                    // A missing player.JSON, or one that does not deserialize, fails at step 1.
                    using (FileStream stream = File.OpenRead(Path.Combine(path.Substring(0, pos), "player.JSON")))
                    {
                        player = (PlayerFile)new DataContractJsonSerializer(typeof(PlayerFile)).ReadObject(stream);
                    }

                    step = 2;
                    if (player.sceneSection == null || String.IsNullOrEmpty(player.sceneSection.filepath))
                    {
                        throw new InvalidDataException("player.JSON names no SCENE / Scene File");
                    }

                    step = 3;
                    // Only the scene file's own folder is searched, and only the first .gdb file
                    // returned is read.
                    string[] gdbFiles = Directory.GetFiles(Path.GetDirectoryName(player.sceneSection.filepath), "*.gdb");
                    if (gdbFiles.Length == 0)
                    {
                        throw new FileNotFoundException("No .gdb file beside " + player.sceneSection.filepath);
                    }

                    // A // comment may follow the number.
                    step = 4;
                    foreach (string line in File.ReadAllLines(gdbFiles[0]))
                    {
                        // E.g. 'Latitude = 45.5 // north' splits into the key 'Latitude ' and the
                        // value ' 45.5 ', whose spaces Double.Parse accepts; keys must match
                        // exactly after trimming, and a later line overrides an earlier one.
                        string[] keyValue = line.Split('=');
                        string value = keyValue[keyValue.Length - 1].Split(new string[] { "//" }, StringSplitOptions.None)[0];
                        if (keyValue[0].Trim() == "Latitude")
                        {
                            // A value that is not a number throws, which reports step 4.
                            latitude = Double.Parse(value, CultureInfo.InvariantCulture);
                        }
                        else if (keyValue[0].Trim() == "Longitude")
                        {
                            longitude = Double.Parse(value, CultureInfo.InvariantCulture);
                        }
                    }
                    if (Double.IsNaN(latitude) || Double.IsNaN(longitude))
                    {
                        throw new InvalidDataException("No Latitude and Longitude in " + gdbFiles[0]);
                    }
                }
                catch (Exception e)
                {
                    // Returning here leaves the previous coordinates in realtimeConfig untouched.
                    callback(this, step, e.Message);
                    return;
                }
                Program.configuration.realtimeConfig.ownLatitude = latitude;
                Program.configuration.realtimeConfig.ownLongitude = longitude;
                callback(this, 4, null);
            }
        }
    }
}
