namespace RTMultiSim.Events
{
    /// <summary>
    /// Class that represents an event.
    /// </summary>
    public class Event
    {
        protected int _ID;
        protected string _Data;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Data"></param>
        public Event(int ID, string Data)
        {
            _ID = ID;
            _Data = Data;
        }

        /// <summary>
        /// Gets or sets the Event ID
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Gets or sets the event data
        /// </summary>
        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Checks if two event instances are the same event.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>True if the events are the same.</returns>
        public bool TheSame(Event e)
        {
            bool r = false;
            if (this.ID == e.ID)
                r = true;

            return r;
        }
    }
}
