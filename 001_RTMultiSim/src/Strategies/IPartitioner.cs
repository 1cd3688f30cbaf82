/*
 * Declares splitting a task set across scheduling groups, returning whether it succeeded.
 */
using System.Collections.Generic;

using RTMultiSim.Processes;
using RTMultiSim.Schedulers;
using RTMultiSim.Tasks;

namespace RTMultiSim.Strategies
{
    public interface IPartitioner
    {
        bool Partition(TaskSet ts, List<SchedGroup> sg);
    }
}
