namespace TalsaZo.Entity
{
    /// <summary>
    /// One driver's place in the ranking; finishStatus is 0 running, 1 finished, 2 DNF, 3 DQ.
    /// </summary>
    class DriverRank
    {
        public int slotId;
        public int place;
        public bool isInPit;
        public int finishStatus;
        public float timeBehindLeader;
        public string name;
    }
}
