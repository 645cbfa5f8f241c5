/*
 * Decodes a finish-status datagram into a FinishStatus event for the drive-event callback. Bytes 0
 * and 1 and the endpoint are not read, and BitConverter reads the numbers in the machine's byte
 * order.
 */
using System;
using System.Net;
using TalsaZo.Entity;

namespace TalsaZo.Listener.Processors
{
    /// <summary>
    /// Layout: time as a double at 2..9, slot id at 10..13, finish status at 14, name at 15..46.
    /// </summary>
    class PluginFinishStatusProcessor
    {
        private PluginListenerThread.DriveEventReceived callback;
        private byte[] data;

        public PluginFinishStatusProcessor(IPEndPoint ep, byte[] data, PluginListenerThread.DriveEventReceived callback)
        {
            this.data = data;
            this.callback = callback;
        }

        public void ThreadLoop(Object threadContext)
        {
            // The length check covers the bytes up to the status at 14; reading the name from byte
            // 15 is left to getString.
            if (callback != null && data.Length >= 15)
            {
                FinishStatus fEntity = new FinishStatus();
                fEntity.finishStatusET = BitConverter.ToDouble(data, 2);
                fEntity.slotId = BitConverter.ToInt32(data, 10);
                fEntity.finishStatus = data[14];
                fEntity.name = PluginListenerThread.getString(data, 15, 32);
                callback(this, fEntity);
            }
        }
    }
}
