/*
 * Cycles the camera through drivers on a background thread. AutoCameraEngine's thread calls
 * DoCheck about every 100 ms without end and discards any exception it throws.
 * CycleAllDriversCamera waits at least frequencySecond seconds between switches. It then walks the
 * shared Program.DriverList forward from the driver it last viewed, wrapping at the end, and hands
 * the next eligible slot id and its cameraType to Program.ViewDriver.
 */
using System;
using System.Threading;

namespace TalsaZo.Camera
{
    public abstract class AutoCameraEngine
    {
        private Thread myThread;
        public AutoCameraEngine()
        {
        }
        public void Start()
        {
            // Each call creates a new thread, and Abort acts only on the one stored most recently.
            myThread = new Thread(ThreadLoop);
            myThread.Start();
        }

        public void Abort()
        {
            myThread.Abort();
        }

        private void ThreadLoop()
        {
            while (true)
            {
                try
                {
                    DoCheck();
                }
                catch (Exception) { }

                Thread.Sleep(100);
            }
        }

        public abstract void DoCheck();
        public abstract void Reset();
    }

    class CycleAllDriversCamera : AutoCameraEngine
    {
        private int cameraType;
        private bool excludePit;
        private int frequencySecond;
        /// <summary>
        /// Zero lets the first check pass at once, because the current tick count is far larger
        /// than any interval.
        /// </summary>
        private long lastCameraChange = 0;
        private int viewedSlotId = -1;

        public CycleAllDriversCamera(int cameraType, bool excludePit, int frequencySecond)
        {
            this.cameraType = cameraType;
            this.excludePit = excludePit;
            this.frequencySecond = frequencySecond;
        }

        public override void DoCheck()
        {
            //switch the camera every frequencySecond seconds
            if (DateTime.Now.Ticks - lastCameraChange < frequencySecond * TimeSpan.TicksPerSecond)
                return;

            if (Program.DriverList.Count > 0)
            {
                // The timestamp is set before a candidate is found, so a pass that finds no
                // eligible driver still waits a full interval.
                lastCameraChange = DateTime.Now.Ticks;
                //find index of currently viewed driver
                int index = -1;
                // If the viewed slot is no longer in the list, index stays at -1 and the search
                // below starts from entry 0.
                for (int i = 0; i < Program.DriverList.Count; i++)
                {
                    Entity.DriverRank position = Program.DriverList[i];
                    if (position == null)
                        continue;
                    if (viewedSlotId == position.slotId)
                    {
                        index = i;
                        break;
                    }
                }

                //find next driver
                int count = Program.DriverList.Count;
                // The loop takes count steps, so it visits every entry once and the current driver
                // last. With 4 entries and index 2, the order is 3, 0, 1, 2, so a lone eligible
                // driver is chosen again.
                for (int i = 0; i < count; i++)
                {
                    index++;
                    Entity.DriverRank position = Program.DriverList[index % count];
                    if (position == null)
                        continue;
                    if (excludePit && position.isInPit)
                        continue;
                    // Values above 0 (finished, DNF, DQ) mean the driver is no longer racing.
                    if (position.finishStatus > 0)
                        continue;

                    viewedSlotId = position.slotId;

                    //change viewed driver
                    Program.ViewDriver(viewedSlotId, cameraType);

                    break;
                }
            }
            
        }

        /// <summary>
        /// After a reset, the next DoCheck switches immediately and starts from the first list
        /// entry.
        /// </summary>
        public override void Reset()
        {
            viewedSlotId = -1;
            lastCameraChange = 0;
        }
    }
}
