using System.Collections.Generic;
using RTMultiSim.Tasks;

namespace RTMultiSim.SOset
{
    /// <summary>
    /// The schedule of one processor: its period and the tasks pinned to it.
    /// </summary>
    public class Schedule
    {
        protected int _period;
        protected List<Task> _tasks;

        public Schedule(int period)
        {
            _period = period;
            _tasks = new List<Task>();
        }

        public int period
        {
            get { return _period; }
        }

        public void AddTask(Task t)
        {
            _tasks.Add(t);
        }
    }
}
