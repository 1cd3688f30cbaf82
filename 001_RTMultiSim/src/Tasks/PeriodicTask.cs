using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Utils;

namespace RTMultiSim.Tasks
{
    /// <summary>
    /// A task released every period from its phase on. Every caller passes 0 for x, which is not
    /// used.
    /// </summary>
    public class PeriodicTask : Task
    {
        protected int _phase;
        protected int _endToEndDeadline;

        /// <summary>
        /// The deadline equals the period.
        /// </summary>
        public PeriodicTask(int phase, List<Pair<int, int>> exec, int period)
            : this("", 0, exec, period, period, phase)
        {
        }

        public PeriodicTask(int x, List<Pair<int, int>> exec, int deadline, int period, int phase)
            : this("", x, exec, deadline, period, phase)
        {
        }

        /// <summary>
        /// A task of its own: its end-to-end deadline is its deadline.
        /// </summary>
        public PeriodicTask(string id, int x, List<Pair<int, int>> exec, int deadline, int period, int phase)
            : this(id, x, exec, deadline, deadline, period, phase)
        {
        }

        /// <summary>
        /// A task of a transaction: its own deadline, and the transaction's deadline from the
        /// transaction's release.
        /// </summary>
        public PeriodicTask(string id, int x, List<Pair<int, int>> exec, int deadline, int endToEndDeadline, int period, int phase)
        {
            _ID = id;
            _execution = exec;
            _deadline = deadline;
            _endToEndDeadline = endToEndDeadline;
            _period = period;
            _phase = phase;
        }

        public int Phase
        {
            get { return _phase; }
        }

        public int EndToEndDeadline
        {
            get { return _endToEndDeadline; }
        }

        /// <summary>
        /// The execution of all threads one after another.
        /// </summary>
        public int MaximumExecutionTime()
        {
            return _execution.Sum(x => x.First * x.Second);
        }
    }
}
