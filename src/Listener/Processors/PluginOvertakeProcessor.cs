using System;
using System.Text;
using System.Net;
using TalsaZo.Entity;

namespace TalsaZo.Listener.Processors
{
    /// <summary>
    /// Decodes one overtake packet into an Overtake entity and hands it to the listener callback.
    /// </summary>
    class PluginOvertakeProcessor
    {
        private PluginListenerThread.DriveEventReceived callback;
        private byte[] data;

        public PluginOvertakeProcessor(IPEndPoint ep, byte[] data, PluginListenerThread.DriveEventReceived callback)
        {
            this.data = data;
            this.callback = callback;
        }

        /// <summary>
        /// Layout: time as a double at 2..9, slot id at 10..13, new place at 14, winner name at
        /// 15..46, loser name at 47..78. A packet of fewer than 79 bytes is dropped.
        /// </summary>
        public void ThreadLoop(Object threadContext)
        {
            // Without a callback, or when it is too short, the packet is not parsed at all.
            if (callback != null && data.Length >= 79)
            {
                Overtake oEntity = new Overtake();
                
                oEntity.overtakeET = BitConverter.ToDouble(data, 2);
                oEntity.slotId = BitConverter.ToInt32(data, 10);
                oEntity.newPlace = data[14];
                oEntity.nameWinner = getString(data, 15, 32);
                oEntity.nameLooser = getString(data, 47, 32);

                callback(this, oEntity);

            }
        }

        /// <summary>
        /// Reads a fixed-width ASCII field that ends at the first zero byte, or at full length when
        /// no zero byte is present.
        /// </summary>
        private string getString(byte[] data, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (data[offset + i] == 0)
                {
                    return Encoding.ASCII.GetString(data, offset, i);
                }
            }

            return Encoding.ASCII.GetString(data, offset, length);
        }
    }
}
