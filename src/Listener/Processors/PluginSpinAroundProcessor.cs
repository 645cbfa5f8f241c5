/*
 * Decodes a spin datagram into a SpinAround event for the drive-event callback. The endpoint and
 * bytes 0 and 1 are ignored, and BitConverter reads the time and slot id in the machine's byte
 * order.
 */
using System;
using System.Net;
using TalsaZo.Entity;

namespace TalsaZo.Listener.Processors
{
    /// <summary>
    /// Layout: time as a double at 2..9, slot id at 10..13, name at 14..45.
    /// </summary>
    class PluginSpinAroundProcessor
    {
        private PluginListenerThread.DriveEventReceived callback;
        private byte[] data;

        public PluginSpinAroundProcessor(IPEndPoint ep, byte[] data, PluginListenerThread.DriveEventReceived callback)
        {
            this.data = data;
            this.callback = callback;
        }

        public void ThreadLoop(Object threadContext)
        {
            // Fourteen bytes cover the time and the slot id; the name from byte 14 is left to
            // getString.
            if (callback != null && data.Length >= 14)
            {
                SpinAround sEntity = new SpinAround();
                sEntity.spinAroundET = BitConverter.ToDouble(data, 2);
                sEntity.slotId = BitConverter.ToInt32(data, 10);
                sEntity.name = PluginListenerThread.getString(data, 14, 32);
                callback(this, sEntity);
            }
        }
    }
}
