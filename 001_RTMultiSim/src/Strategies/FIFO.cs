/*
 * Non-preemptive first-in-first-out placement: each empty CPU queue receives the first ready
 * thread of the earliest-released process that has ready threads, while occupied queues keep their
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Processes;

namespace RTMultiSim.Strategies
{
    public class FIFO : IStrategy
    {
        public bool IsPreemptive() { return false; }

        #region IStrategy Members

        public void ScheduleProcessQueue(RTMultiSim.Processes.ProcessQueue q, int nCpus, List<ThreadQueue> queues, List<int> cpus)
        {
                int i = 0;
                if (queues == null)
                {
                    queues = new List<ThreadQueue>();

                    while (i < nCpus)
                    {
                        queues.Add(new ThreadQueue());
                        i++;
                    }


                }



                Process p = null;
                i = 0;
                // Queues are filled in index order and each placed thread is marked scheduled; an
                // empty process queue ends the call at once.
                while (i < nCpus)
                {
                    if (q.Count == 0)
                    {
                        return;
                    }
                    if (queues[i].Count == 0)
                    {

                        try
                        {
                             // Ordering by ReleaseTime puts the oldest released process first;
                             // First throws when no process has a ready thread, and the empty
                             // catch leaves p as it was.
                             p = (from x in q where x.ThreadsReady() orderby x.ReleaseTime select x).First<Process>();
                        }catch(Exception)
                        {

                        }
                    
                        Thread t = null;
                        if (p != null)
                        {
                            t = p.CurrentThreads.FirstOrDefault(x => x.State.IsReady());
                        }
                        if (t != null)
                        {
                            queues[i].Add(t);
                            t.State.SetScheduled();
                        }
                    }
                    i++;
                }

            
        }

        #endregion
    }
}
