/*
 * A driver's finish or retirement event, listed as its time and name, then 'finished' for status 1
 * and 'is out' otherwise.
 */
using TalsaZo.Utils;

namespace TalsaZo.Entity
{
    class FinishStatus : Event
    {
        public double finishStatusET;
        public int finishStatus;
        public string name;

        public override string ToString()
        {
            return TimingUtil.timingToString((float)finishStatusET, false) + " " + name + (finishStatus == 1 ? " finished" : " is out");
        }
    }
}
