using System;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;

namespace RTMultiSim.Sim
{
    /// <summary>
    /// Will generate loads based on tasks in a tasks structure.
    /// In our case Task list/
    /// </summary>
    public class LoadGenerator
    {
        public LoadGenerator(ProcessQueue q, TaskSet t)
        {
            _queue = q;
            _tasks = t;
            _processID = 0;
        }

        protected ProcessQueue _queue;

        protected TaskSet _tasks;

        protected int _processID;

        /// <summary>
        /// Gerenerates processes, based on task queue, and at what time it has to be inserted into the process queue.
        /// </summary>
        /// <param name="time"></param>
        public void Generate(int time)
        {
            for (int i = 0; i < _tasks.Size(); i++)
            {
                Task t = _tasks.Get(i);
                // Compares the exact runtime type name, so subclasses of PeriodicTask never
                // release here.
                if (t.GetType().ToString().Equals("RTMultiSim.Tasks.PeriodicTask"))
                {
                    // A release happens from Phase on when time - Phase is a multiple of Period.
                    // Example: Phase 5, Period 20 releases at 5, 25, 45. Generate must run for every
                    // time unit, or releases at skipped times are lost. A Period of 0 throws.
                    int k = (time - ((PeriodicTask)t).Phase) % ((PeriodicTask)t).Period;
                    if (k == 0 && time >= ((PeriodicTask)t).Phase)
                    {
                        //task is to be instantiated at this moment.
                        Process p = new Process(_processID, (PeriodicTask)t, time);
                        _queue.Add(p);
                        // IDs grow by one per release and are unique within this generator.
                        _processID++;
                    }//if
                }//if
            }//for
        }//Generate
    }//LoadGenerator
}
