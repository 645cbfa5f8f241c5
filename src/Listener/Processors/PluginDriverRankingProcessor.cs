using System;
using System.Net;
using TalsaZo.Entity;

namespace TalsaZo.Listener.Processors
{
    /// <summary>
    /// Layout: slot id at 1..4, place at 5 (1 = leader), in pit at 6, finish status at 7, time
    /// behind the leader as a float at 8..11, name at 12..43.
    /// </summary>
    class PluginDriverRankingProcessor
    {
        private PluginListenerThread.DriverRankReceived callback;
        private byte[] data;

        public PluginDriverRankingProcessor(IPEndPoint ep, byte[] data, PluginListenerThread.DriverRankReceived callback)
        {
            this.data = data;
            this.callback = callback;
        }

        public void ThreadLoop(Object threadContext)
        {
            if (callback != null && data.Length >= 12)
            {
                DriverRank rank = new DriverRank();
                rank.slotId = BitConverter.ToInt32(data, 1);
                rank.place = data[5];
                rank.isInPit = data[6] != 0;
                rank.finishStatus = data[7];
                rank.timeBehindLeader = BitConverter.ToSingle(data, 8);
                rank.name = PluginListenerThread.getString(data, 12, 32);
                callback(this, rank);
            }
        }
    }
}
