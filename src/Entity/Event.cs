namespace TalsaZo.Entity
{
    /// <summary>
    /// A race event of one driver; ToString gives its line in the events list.
    /// </summary>
    abstract class Event
    {
        public int slotId;
    }
}
