using System.Collections.Generic;

using RTMultiSim.Processes;
using RTMultiSim.Schedulers;
using RTMultiSim.Tasks;

namespace RTMultiSim.Strategies
{
    /// <summary>
    /// Divides a task set among scheduling groups and returns false when the division fails.
    /// </summary>
    public interface IPartitioner
    {
        bool Partition(TaskSet ts, List<SchedGroup> sg);
    }

    /// <summary>
    /// A scheduling policy that says whether it preempts and fills the per-CPU thread queues from
    /// the process queue.
    /// </summary>
    public interface IStrategy
    {
        bool IsPreemptive();
        void ScheduleProcessQueue(ProcessQueue q, int nCpus, List<ThreadQueue> queues, List<int> cpus);
    }
}
