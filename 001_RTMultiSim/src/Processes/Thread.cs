using RTMultiSim.Events;
using RTMultiSim.Sim;
using RTMultiSim.Utils;

namespace RTMultiSim.Processes
{
    /// <summary>
    /// One thread of a process's segment, run one tick at a time on a CPU. The process's first
    /// thread carries the task's events: it produces and consumes them at offsets of its own
    /// execution.
    /// </summary>
    public class Thread
    {
        protected int _ID;
        protected int _length;
        protected int _releaseTime;
        protected int _executed;
        protected Process _process;
        protected ThreadState _state;
        protected EventList _consume;
        protected EventList _produce;
        protected ExecutionStats _stats;

        public Thread(int id, int length, int releaseTime, Process process)
        {
            _ID = id;
            _length = length;
            _releaseTime = releaseTime;
            _process = process;
            _state = new ThreadState();
            _stats = new ExecutionStats();
            PrevCPU = -1;
            _consume = new EventList();
            _produce = new EventList();
            if (id == 0 && process.ExecutedThreads.Count == 0)
            {
                _consume.Copy(process.task.Consume);
                _produce.Copy(process.task.Produce);
            }
        }

        public int ID
        {
            get { return _ID; }
        }

        public Process Process
        {
            get { return _process; }
        }

        public ThreadState State
        {
            get { return _state; }
        }

        public int Priority
        {
            get { return _process.Priority; }
        }

        /// <summary>
        /// The CPU of its last tick, -1 before it first runs.
        /// </summary>
        public int PrevCPU { get; set; }

        public System.Collections.Generic.List<int> CPUAffinity
        {
            get { return _process.task.CPUAffinity; }
        }

        /// <summary>
        /// The events it still has to consume, each at an offset of its execution.
        /// </summary>
        public EventList Consume
        {
            get { return _consume; }
        }

        public int Executed
        {
            get { return _executed; }
        }

        public int ReleaseTime
        {
            get { return _releaseTime; }
        }

        public ExecutionStats Stats
        {
            get { return _stats; }
        }

        /// <summary>
        /// Runs one tick on cpuId at clock. A thread whose due events are not all produced yet
        /// blocks instead; the events it consumes leave the global list.
        /// </summary>
        public void Execute(int cpuId, int clock)
        {
            if (_state.IsScheduled())
            {
                _state.SetRunning();
            }

            GlobalEvents events = GlobalEvents.getInstance();
            EventList due = _consume.GetEventsForNow(_executed);
            if (due.Size() > 0)
            {
                if (events.Probe(due) < due.Size())
                {
                    _state.SetBlocked();
                    return;
                }
                for (int i = 0; i < due.Size(); i++)
                {
                    events.RemoveEvent(due.Get(i).Second);
                    _consume.RemoveEvent(due.Get(i).Second);
                }
            }

            if (_executed == 0)
            {
                _stats.StartTime = clock - 1;
            }
            _executed++;
            _stats.CPUTime = _executed;
            _stats.AddUse(cpuId, clock);
            if (PrevCPU != -1 && PrevCPU != cpuId)
            {
                _stats.Migrations++;
            }
            PrevCPU = cpuId;

            for (int i = 0; i < _produce.Size(); i++)
            {
                if (_produce.Get(i).First == _executed)
                {
                    events.AddEvent(_produce.Get(i).Second, clock);
                }
            }

            if (_executed == _length)
            {
                _state.SetCompleted();
                _stats.CompletedTime = clock;
                _process.ThreadCompleted(clock);
            }
        }

        /// <summary>
        /// A running thread that loses its CPU is ready again.
        /// </summary>
        public void Preempted()
        {
            if (_state.IsRunning())
            {
                _state.SetReady();
            }
        }
    }
}
