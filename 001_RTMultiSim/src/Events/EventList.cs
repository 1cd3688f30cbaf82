using System.Collections.Generic;
using System.Linq;

namespace RTMultiSim.Events
{
    /// <summary>
    /// A list of events, each with its time.
    /// </summary>
    public class EventList
    {
        /// <summary>
        /// Each pair holds the event time in First and the event in Second; the list keeps
        /// insertion order, not time order.
        /// </summary>
        protected List<Utils.Pair<int, Event>> _events;

        /// <summary>
        /// Constructor
        /// </summary>
        public EventList()
        {
            _events = new List<Utils.Pair<int, Event>>();
        }

        /// <summary>
        /// Uses the given list directly as its store instead of copying it.
        /// </summary>
        public EventList(List<Utils.Pair<int, Event>> el)
        {
            this._events = el;
        }
        /// <summary>
        /// Adds an event with its time to the end of the list
        /// </summary>
        /// <param name="e"></param>
        /// <param name="time"></param>
        public void AddEvent(Event e, int time)
        {
            Utils.Pair<int, Event> p = new Utils.Pair<int, Event>();
            p.First = time;
            p.Second = e;
            _events.Add(p);
        }

        /// <summary>
        /// Attempts to remove the event at or before a specific time from the event list. If such an event exists it is removed.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="time"></param>
        /// <returns>1 if it can delete and 0 if it cant</returns>
        public int RemoveEvent(Event e, int time)
        {
            Utils.Pair<int, Event> p = new Utils.Pair<int, Event>();
            p.First = time; p.Second = e;
            // Returns 0 early when the list is empty, before the query runs.
            if (_events.Count == 0) return 0;
            try
            {
                // First() throws when nothing matches; the catch turns that into a return of 0.
                p = _events.Where(x => x.First <= time && p.Second.TheSame(x.Second)).First();
                if (p != null)
                {
                    // List.Remove deletes this same pair by reference, which is the first pair
                    // that matched.
                    _events.Remove(p);
                    return 1;
                }
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Attempts to remove an event from the event list regardless of the time. If the event occurs multiple times in the list only the first match is removed.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>1 if it can delete and 0 if it cant</returns>
        public int RemoveEvent(Event e)
        {
            Utils.Pair<int, Event> p = new Utils.Pair<int, Event>();
            p.Second = e;
            if (_events.Count == 0) return 0;
            try
            {
                // Matches on event ID alone and ignores time, so the earliest added match is
                // removed.
                p = _events.Where(x => p.Second.TheSame(x.Second)).First();
                if (p != null)
                {
                    _events.Remove(p);
                    return 1;
                }
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Counts the number of matching events that exist in the event list.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>The number of matching events</returns>
        public int Probe(EventList e)
        {
            int i = 0; int r = 0;
            Utils.Pair<int, Event> p = new Utils.Pair<int, Event>();
            try
            {
                while (i < e.Size())
                {
                     p = e.Get(i);i++;
                    // An empty list stops at once with 0 matches.
                    if (_events.Count == 0) return 0;
                    // An event with no match gives null and is not counted; later events in e
                    // still are.
                    p = _events.Where(x => p.Second.TheSame(x.Second)).FirstOrDefault();
                    if (p != null)
                    {
                        r++;
                    }
                    
                }
                return r;
            }
            catch
            {
                return r;
            }
        }

        /// <summary>
        /// Returns the size of the event list
        /// </summary>
        /// <returns></returns>
        public int Size()
        {
            return this._events.Count;
        }

        /// <summary>
        /// Return a list of the events at or before this moment in time
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public EventList GetEventsForNow(int time)
        {
            return new EventList(this._events.Where(x => x.First <= time).ToList());
        }

        /// <summary>
        /// Gets the event at a defined position in the list.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Utils.Pair<int, Event> Get(int index)
        {
            return this._events[index];
        }

        /// <summary>
        /// Copies the event list into this event list
        /// </summary>
        /// <param name="el"></param>
        public void Copy(EventList el)
        { 
            int i = 0;
            while (i < el.Size()){
                AddEvent(el.Get(i).Second, el.Get(i).First);
                i++;
            }
        }
    }
}
