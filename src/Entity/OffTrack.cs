/*
 * A driver's off-track event, listed as its time, the name and 'went off track'.
 */
using TalsaZo.Utils;

namespace TalsaZo.Entity
{
    class OffTrack : Event
    {
        public double offTrackET;
        public string name;

        public override string ToString()
        {
            return TimingUtil.timingToString((float)offTrackET, false) + " " + name + " went off track";
        }
    }
}
