/*
 * Turns a widget-status datagram into one flag per widget and passes it to the callback. Byte 0 is
 * skipped and the endpoint is ignored, so {6, 1, 0, 2} gives [true, false, true] and a one-byte
 * datagram gives an empty array.
 */
using System;
using System.Linq;
using System.Net;

namespace TalsaZo.Listener.Processors
{
    /// <summary>
    /// One byte a widget from byte 1; non-zero means the widget is shown.
    /// </summary>
    class PluginAllWidgetStatusProcessor
    {
        private PluginListenerThread.WidgetStatusReceived callback;
        private byte[] data;

        public PluginAllWidgetStatusProcessor(IPEndPoint ep, byte[] data, PluginListenerThread.WidgetStatusReceived callback)
        {
            this.data = data;
            this.callback = callback;
        }

        public void ThreadLoop(Object threadContext)
        {
            if (callback != null)
            {
                callback(this, data.Skip(1).Select(b => b != 0).ToArray());
            }
        }
    }
}
