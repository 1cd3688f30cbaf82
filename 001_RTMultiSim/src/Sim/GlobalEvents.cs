using System.Linq;

using RTMultiSim.Events;

namespace RTMultiSim.Sim
{
    /// <summary>
    /// A single shared list of events such as releases and deadlines, read and written through
    /// getInstance.
    /// </summary>
    public class GlobalEvents
    {
        protected static GlobalEvents instance;
        protected EventList _events;

        protected GlobalEvents()
        {
            _events = new EventList();
        }

        /// <summary>
        /// Creates the instance lazily on first use; the check is not locked, so two threads
        /// calling it at once can each create one.
        /// </summary>
        public static GlobalEvents getInstance()
        {
            if (instance == null)
            {
                instance = new GlobalEvents();

            }
            return instance;
        }

        /// <summary>
        /// Clears the shared list between runs by replacing it with a new list, and creates the
        /// instance if none exists yet.
        /// </summary>
        public static void Reset()
        {
            if (instance == null)
            {
                instance = new GlobalEvents();
            }
            else
            {
                // An already empty list is kept as it is instead of being replaced.
                if (instance._events.Size() != 0)
                {
                    instance._events = new EventList();
                }
            }
        }

        /// <summary>
        /// Add an event to the global event list - the list that has all the important events like release events and deadlines.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="time"></param>
        public void AddEvent( Event e, int time)
        {
            _events.AddEvent(e, time);
        }

        /// <summary>
        /// Attempts to remove the event at or before a specific time from the event list. If such an event exists it is removed.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="time"></param>
        /// <returns>1 if it can delete and 0 if it cant</returns>
        public int RemoveEvent(Event e, int time)
        {
            return _events.RemoveEvent(e, time);
        }

        /// <summary>
        /// Attempts to remove an event from the event list regardless of the time. If the event occurs multiple times in the list only the first match is removed.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>1 if it can delete and 0 if it cant</returns>
        public int RemoveEvent(Event e)
        {
            return _events.RemoveEvent(e);
        }

        /// <summary>
        /// Counts the number of matching events that exist in the event list.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>The number of matching events</returns>
        public int Probe(EventList e)
        {
            return _events.Probe(e);
        }
    }
}
