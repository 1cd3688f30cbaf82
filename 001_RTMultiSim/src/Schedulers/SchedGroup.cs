using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Processes;
using RTMultiSim.Strategies;
using RTMultiSim.Tasks;

namespace RTMultiSim.Schedulers
{
    /// <summary>
    /// A group of CPUs scheduled together by one strategy: the tasks the partitioner gave it, the
    /// jobs of those tasks, and one thread queue per CPU whose head runs next on that CPU. Linked
    /// to a partner group, its idle CPUs also run threads left waiting in the partner.
    /// </summary>
    public class SchedGroup
    {
        protected List<int> _cpus;
        protected IStrategy _strategy;
        protected ProcessQueue _queue;
        protected List<ThreadQueue> _threadQueues;
        protected SchedGroup _alternative;

        public SchedGroup(List<int> cpus, IStrategy strategy)
        {
            _cpus = cpus;
            _strategy = strategy;
            _queue = new ProcessQueue();
            _threadQueues = new List<ThreadQueue>();
            foreach (int cpu in cpus)
            {
                _threadQueues.Add(new ThreadQueue());
            }
            Tasks = new List<Task>();
        }

        /// <summary>
        /// The tasks whose jobs this group runs; null after a partitioner refused them.
        /// </summary>
        public List<Task> Tasks { get; set; }

        public bool Contains(int cpu)
        {
            return _cpus.Contains(cpu);
        }

        /// <summary>
        /// The number of CPUs in the group.
        /// </summary>
        public int Cpus()
        {
            return _cpus.Count;
        }

        /// <summary>
        /// The load per CPU of the group's tasks.
        /// </summary>
        public double GetUtilization()
        {
            if (Tasks == null)
            {
                return 0;
            }
            return Tasks.Sum(x => x.Utilization) / _cpus.Count;
        }

        public void AddToQueue(Process p)
        {
            _queue.Add(p);
        }

        /// <summary>
        /// Lets the strategy fill the CPU queues from the group's jobs. Threads borrowed from the
        /// partner for the last tick go back to it first. The only caller passes false.
        /// </summary>
        public void Schedule(bool reschedule)
        {
            foreach (ThreadQueue tq in _threadQueues)
            {
                tq.RemoveAll(x => !_queue.Contains(x.Process));
            }
            _strategy.ScheduleProcessQueue(_queue, _cpus.Count, _threadQueues, _cpus);
        }

        /// <summary>
        /// The thread at the head of the CPU's queue, if it can run: a thread that blocked or
        /// was left there by the strategy while not chosen does not.
        /// </summary>
        public ThreadQueue GetThreadToExecute(int cpu)
        {
            ThreadQueue r = new ThreadQueue();
            ThreadQueue tq = _threadQueues[_cpus.IndexOf(cpu)];
            if (tq.Count > 0 && (tq[0].State.IsScheduled() || tq[0].State.IsRunning()))
            {
                r.Add(tq[0]);
            }
            return r;
        }

        /// <summary>
        /// The finished threads of p leave the CPU's queue.
        /// </summary>
        public void Deschedule(Process p, int cpu)
        {
            _threadQueues[_cpus.IndexOf(cpu)].RemoveAll(x => x.Process == p && x.State.IsCompleted());
        }

        /// <summary>
        /// A finished process leaves the group, or the partner it was borrowed from.
        /// </summary>
        public void Remove(Process p, int cpu)
        {
            Drop(p);
            if (_alternative != null)
            {
                _alternative.Drop(p);
            }
        }

        protected void Drop(Process p)
        {
            _queue.Remove(p);
            foreach (ThreadQueue tq in _threadQueues)
            {
                tq.RemoveAll(x => x.Process == p);
            }
        }

        /// <summary>
        /// The number of jobs the group still holds.
        /// </summary>
        public int ScheduledProcesses()
        {
            return _queue.Count;
        }

        public SchedGroup GetScheduler()
        {
            return this;
        }

        public void SetAlternativeScheduler(SchedGroup alternative)
        {
            _alternative = alternative;
        }

        /// <summary>
        /// Each idle CPU takes the partner's most urgent thread that waits on no CPU.
        /// </summary>
        public void ReSchedule()
        {
            if (_alternative == null)
            {
                return;
            }
            foreach (ThreadQueue tq in _threadQueues)
            {
                if (tq.Count > 0)
                {
                    continue;
                }
                Thread t = _alternative.WaitingThreads().OrderBy(x => x.Priority).FirstOrDefault();
                if (t == null)
                {
                    return;
                }
                t.State.SetScheduled();
                tq.Add(t);
            }
        }

        /// <summary>
        /// Threads of the group's jobs that could run but are on no CPU's queue.
        /// </summary>
        protected IEnumerable<Thread> WaitingThreads()
        {
            return _queue.SelectMany(x => x.CurrentThreads)
                .Where(x => (x.State.IsReady() || x.State.IsRunning()) && !_threadQueues.Any(q => q.Contains(x)));
        }
    }
}
