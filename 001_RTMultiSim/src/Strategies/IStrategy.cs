using System.Collections.Generic;
using RTMultiSim.Processes;

namespace RTMultiSim.Strategies
{
    /// <summary>
    /// This class holds abstract methods for all the strategies
    /// used in the simulation process.
    /// With these methods shared we can choose strategies at any time.
    /// </summary>
    public interface IStrategy
    {
        /// <summary>
        /// Returns if the strategy used is preemptive
        /// </summary>
        /// <returns></returns>
        bool IsPreemptive();

        /// <summary>
        /// Sets the sched group queues.
        /// Runs the algorithm that I am implementing.
        /// </summary>
        void ScheduleProcessQueue(ProcessQueue q, int nCpus, List<ThreadQueue> threadsQueue, List<int> cpus);
    }
}
