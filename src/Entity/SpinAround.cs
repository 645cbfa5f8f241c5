/*
 * A driver's spin, listed as its time, then the name and 'spun around'.
 */
using TalsaZo.Utils;

namespace TalsaZo.Entity
{
    class SpinAround : Event
    {
        public double spinAroundET;
        public string name;

        public override string ToString()
        {
            return TimingUtil.timingToString((float)spinAroundET, false) + " " + name + " spun around";
        }
    }
}
