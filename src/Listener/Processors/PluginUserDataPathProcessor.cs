/*
 * Turns a received datagram into a directory path and passes it to a callback. ThreadLoop reads an
 * ASCII string from byte 1 up to the first zero byte or 800 bytes. It keeps only the part before
 * the last backslash. If there is no backslash, LastIndexOf gives -1 and Substring throws, so the
 * callback gets null instead.
 */
using System;
using System.Text;

namespace TalsaZo.Listener.Processors
{
    class PluginUserDataPathProcessor
    {
        private PluginListenerThread.UserDataPathReceived callback;
        private byte[] data;

        public PluginUserDataPathProcessor(System.Net.IPEndPoint ep, byte[] data, PluginListenerThread.UserDataPathReceived callback)
        {
            this.data = data;
            this.callback = callback;
        }

        public void ThreadLoop(Object threadContext)
        {
            if (callback != null)
            {
                string dir = getString(data, 1, 800);

                try
                {
                    int pos = dir.LastIndexOf("\\");
                    dir = dir.Substring(0, pos);
                    callback(this, dir);
                }
                catch (Exception)
                {
                    callback(this, null);
                }
            }
        }

        private string getString(byte[] data, int offset, int length)
        {
            if (data == null || offset >= data.Length)
            {
                return string.Empty;
            }

            // Clamps the length to the bytes that remain, for example at most 9 for a 10-byte
            // buffer read from offset 1.
            length = Math.Min(length, data.Length - offset);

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
