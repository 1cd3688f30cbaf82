/*
 * Declares scheduler operations: scheduling, picking threads per CPU, descheduling, rescheduling
 * and removing processes.
 */
using RTMultiSim.Processes;

namespace RTMultiSim.Schedulers
{
    public interface IScheduler
    {
        void Schedule();
        ThreadQueue GetThreadToExecute(int CPUID);
        void Deschedule(Process p, int CPUID);
        void ReSchedule();
        void Remove(Process p, int CPUID);
    }
}
