using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Events;
using RTMultiSim.Utils;

namespace RTMultiSim.Tasks
{
    /// <summary>
    /// A unit of work: its execution segments, each a pair of execution time and number of
    /// parallel threads run one segment after the other, the CPUs it may run on, its deadline and
    /// the events it produces and consumes at offsets of its execution.
    /// </summary>
    public class Task
    {
        protected string _ID;
        protected List<Pair<int, int>> _execution;
        protected List<int> _CPUAffinity;
        protected int _deadline;
        protected int _period;
        protected EventList _produce;
        protected EventList _consume;

        /// <summary>
        /// An empty task, such as a CPU's context switch, with no segments of its own.
        /// </summary>
        public Task()
        {
            _ID = "";
            _execution = new List<Pair<int, int>>();
            _CPUAffinity = new List<int>();
            _produce = new EventList();
            _consume = new EventList();
        }

        /// <summary>
        /// A task of a transaction file: one sequential segment of execTime.
        /// </summary>
        public Task(string id, int execTime)
            : this()
        {
            _ID = id;
            Pair<int, int> segment = new Pair<int, int>();
            segment.First = execTime;
            segment.Second = 1;
            _execution.Add(segment);
        }

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// The time on its first CPU: the execution times of all segments added up.
        /// </summary>
        public int ExecTime
        {
            get { return _execution.Sum(x => x.First); }
        }

        public List<Pair<int, int>> Execution
        {
            get { return _execution; }
        }

        /// <summary>
        /// The CPUs the task may run on; empty means any.
        /// </summary>
        public List<int> CPUAffinity
        {
            get { return _CPUAffinity; }
            set { _CPUAffinity = value; }
        }

        public void AddCPU(int cpu)
        {
            _CPUAffinity.Add(cpu);
        }

        public int Deadline
        {
            get { return _deadline; }
            set { _deadline = value; }
        }

        /// <summary>
        /// A periodic task's period, or for a task of a transaction the transaction's period.
        /// </summary>
        public int Period
        {
            get { return _period; }
            set { _period = value; }
        }

        /// <summary>
        /// The work of all threads over the period; 0 while no period is known.
        /// </summary>
        public double Utilization
        {
            get { return _period > 0 ? _execution.Sum(x => x.First * x.Second) / (double)_period : 0; }
        }

        /// <summary>
        /// The load of the task's first CPU, which runs one thread of every segment.
        /// </summary>
        public double ComputeMinUtilization()
        {
            return ComputeParallelUtilization(1);
        }

        /// <summary>
        /// The load of the task's p-th parallel CPU: the segments with at least p threads.
        /// </summary>
        public double ComputeParallelUtilization(int p)
        {
            return _execution.Where(x => x.Second >= p).Sum(x => x.First) / (double)_period;
        }

        /// <summary>
        /// Events the task produces, each at an offset of its execution.
        /// </summary>
        public EventList Produce
        {
            get { return _produce; }
        }

        /// <summary>
        /// Events the task needs before it runs past an offset of its execution.
        /// </summary>
        public EventList Consume
        {
            get { return _consume; }
        }

        /// <summary>
        /// A deep copy of the same type: segments, affinity and event lists are new.
        /// </summary>
        public Task Copy()
        {
            Task t = (Task)MemberwiseClone();
            t._execution = _execution.Select(x => new Pair<int, int> { First = x.First, Second = x.Second }).ToList();
            t._CPUAffinity = new List<int>(_CPUAffinity);
            t._produce = new EventList();
            t._produce.Copy(_produce);
            t._consume = new EventList();
            t._consume.Copy(_consume);
            return t;
        }
    }
}
