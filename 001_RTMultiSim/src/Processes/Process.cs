using System.Linq;
using RTMultiSim.Tasks;

namespace RTMultiSim.Processes
{
    /// <summary>
    /// One job of a task: released at a time, it runs the task's segments one after the other,
    /// each as a set of parallel threads.
    /// </summary>
    public class Process
    {
        protected int _ID;
        protected Task _task;
        protected ProcessState _state;
        protected ThreadQueue _currentThreads;
        protected ThreadQueue _executedThreads;
        protected int _segment;
        protected int _releaseTime;
        protected int _absoluteDeadline;
        protected int _completedTime;

        public Process(int id, Task task, int releaseTime)
        {
            _ID = id;
            _task = task;
            _state = new ProcessState();
            _currentThreads = new ThreadQueue();
            _executedThreads = new ThreadQueue();
            _releaseTime = releaseTime;
            PeriodicTask pt = task as PeriodicTask;
            _absoluteDeadline = releaseTime + (pt != null ? pt.EndToEndDeadline : task.Deadline);
            _segment = -1;
            StartNextSegment(releaseTime);
        }

        public int ID
        {
            get { return _ID; }
        }

        /// <summary>
        /// The task object of the task set, not a copy.
        /// </summary>
        public Task task
        {
            get { return _task; }
        }

        public ProcessState State
        {
            get { return _state; }
        }

        /// <summary>
        /// The threads of the segment being run.
        /// </summary>
        public ThreadQueue CurrentThreads
        {
            get { return _currentThreads; }
        }

        public ThreadQueue ExecutedThreads
        {
            get { return _executedThreads; }
        }

        /// <summary>
        /// A job that waits for events counts as released when it wakes.
        /// </summary>
        public int ReleaseTime
        {
            get { return _releaseTime; }
            set { _releaseTime = value; }
        }

        public int Deadline
        {
            get { return _task.Deadline; }
        }

        /// <summary>
        /// The first release plus the end-to-end deadline.
        /// </summary>
        public int AbsoluteDeadline
        {
            get { return _absoluteDeadline; }
        }

        public int CompletedTime
        {
            get { return _completedTime; }
        }

        public int ResponseTime
        {
            get { return _completedTime - _releaseTime; }
        }

        /// <summary>
        /// The ticks run by all its threads.
        /// </summary>
        public int Executed
        {
            get { return _executedThreads.Sum(x => x.Executed) + _currentThreads.Sum(x => x.Executed); }
        }

        public int Priority { get; set; }

        public bool ThreadsReady()
        {
            return _currentThreads.Any(x => x.State.IsReady());
        }

        public bool ThreadsReadyorRunning()
        {
            return _currentThreads.Any(x => x.State.IsReady() || x.State.IsRunning());
        }

        /// <summary>
        /// Called by a thread that completed at clock: once all threads of the segment are done,
        /// the next segment starts, or the process completes after its last.
        /// </summary>
        public void ThreadCompleted(int clock)
        {
            if (_currentThreads.All(x => x.State.IsCompleted()))
            {
                _executedThreads.AddRange(_currentThreads);
                _currentThreads.Clear();
                StartNextSegment(clock);
            }
        }

        protected void StartNextSegment(int clock)
        {
            _segment++;
            if (_segment < _task.Execution.Count)
            {
                for (int i = 0; i < _task.Execution[_segment].Second; i++)
                {
                    _currentThreads.Add(new Thread(i, _task.Execution[_segment].First, clock, this));
                }
            }
            else if (_segment > 0)
            {
                _completedTime = clock;
                _state.SetCompleted();
            }
        }
    }
}
