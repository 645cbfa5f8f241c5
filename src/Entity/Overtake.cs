/*
 * An overtake, listed as its time, then winner, loser and new place, e.g. 'A overtakes B for P3'.
 */
using TalsaZo.Utils;

namespace TalsaZo.Entity
{
    class Overtake : Event
    {
        public double overtakeET;
        public int newPlace;
        public string nameWinner;
        public string nameLooser;

        public override string ToString()
        {
            return TimingUtil.timingToString((float)overtakeET, false) + " " + nameWinner + " overtakes " + nameLooser + " for P" + newPlace;
        }
    }
}
