using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;

namespace RTMultiSim.Strategies
{
    /// <summary>
    /// Global Rate Monotonic (Preemptive) Scheduling Strategy
    /// </summary>
    class RMmp : IStrategy
    {
        public bool IsPreemptive()
        {
            return true;
        }
        /// <summary>
        /// Create queues for multiple CPUs. Each queue equals # CPU. Schedule process task.
        /// </summary> 
        public void ScheduleProcessQueue(ProcessQueue q, int nCpus, List<ThreadQueue> queues, List<int> cpus)
        {
            ThreadQueue ready = new ThreadQueue();
            int i = 0;
            //create queues for cpu's
            if (queues == null)
            {
                // A list built here is local only; the caller's reference is not replaced.
                queues = new List<ThreadQueue>();
                while (i < nCpus)
                {
                    queues.Add(new ThreadQueue());
                    i++;
                }
            }

            Process p = null;
            Thread t = null;
            //if no process return
            if (q.Count == 0)
            {
                return;
            }
            // assign priorities based on periods
            AssignPriorities(q);
            //for each queue get threads ready/running, find the next thread to run based on shortest period duration
            i = 0;
            while (i < nCpus)
            {
                if (q.Count > 0)
                {
                    try
                    {
                        // Only the lowest Priority value among processes with a ready or running
                        // thread is picked; First throws when none qualify, and the empty catch
                        // then leaves p as it was. No process is removed, so every pass of this
                        // loop picks the same process.
                        p = q .Where(x => x.ThreadsReadyorRunning()).OrderBy(x => x.Priority).First();
                    }
                    catch (System.Exception)
                    {
                    }

                    if (p != null)
                    {
                        //is it already running?
                        t = p.CurrentThreads.FirstOrDefault(x => x.State.IsRunning());
                        //if not, take a ready thread
                        if (t == null)
                        {
                            // A running thread is preferred so it keeps its place; a ready thread
                            // is taken only when none runs.
                            t = p.CurrentThreads.FirstOrDefault(x => x.State.IsReady());
                        }
                    }
                    // t is not reset between passes, so a thread found earlier can be added to the
                    // work queue again.
                    if (t != null)
                    {
                        ready.Add(t);
                        t.State.SetScheduled();
                    }
                    i++;
                }
                else
                    break;
            }

            //for each CPU and queue, look at currently running thread. 
            i = 0;
            // Every CPU queue is checked, even once the work queue is empty, so no head that was
            // not chosen keeps its CPU.
            while (i < nCpus)
            {
                if (queues[i].Count > 0)
                {
                    t = queues[i][0];
                    // The head of a CPU queue stays only if it was chosen again this round;
                    // otherwise it is dropped, which is the preemption.
                    if (!ready.Contains(t))
                    {
                        //running thread no longer in queue, remove it
                        queues[i].RemoveAt(0);
                    }
                    else
                    {
                        //leave it in the cpu queue, remove it from the work queue
                        ready.Remove(t);
                    }
                }
                i++;
            }

            //for all queues without threads, take the first thread from the work queue
            i = 0;
            while (i < nCpus)
            {
                if (queues[i].Count == 0)
                {
                    if (ready.Count == 0)
                        return;
                    //take the first thread from work queue, add it to cpu[i] and remove it from work queue
                    t = ready.First();
                    queues[i].Add(t);
                    ready.Remove(t);
                }
                i++;
            }
        }
        
        private void AssignPriorities(ProcessQueue q)
        {
            Process p = null;
            PeriodicTask t;

            for (int i = 0; i < q.Count; i++)
            {
                p = q[i];
                t = (PeriodicTask)p.task;
                // Priority is set to the period, so a shorter period gives a smaller value and
                // sorts first. Every task must be a PeriodicTask or the cast throws.
                p.Priority = t.Period;
            }
        }
        
    }
}
