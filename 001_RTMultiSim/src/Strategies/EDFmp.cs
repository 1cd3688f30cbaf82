/*
 * Preemptive earliest-deadline placement across per-CPU thread queues. Priorities are set to
 * absolute deadlines, and up to nCpus threads are picked in deadline order. Queue heads that are
 * not among the picks are dropped. Picks go back to the CPU they last ran on when its queue is
 * empty, and the rest fill the first empty queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Processes;

namespace RTMultiSim.Strategies
{
    class EDFmp : IStrategy
    {
        public bool IsPreemptive() { return true; }


        public void ScheduleProcessQueue(ProcessQueue q, int nCpus, List<ThreadQueue> queues, List<int> cpus)
        {
            ThreadQueue rt = new ThreadQueue(); int i = 0;
            if (queues == null)
            {
                queues = new List<ThreadQueue>();

                while (i < nCpus)
                {
                    queues.Add(new ThreadQueue());
                    i++;
                }


            }
            Process p=null;
            Thread t = null;
            if (q.Count == 0) { return; }
            AssignPriorities(q);

            
            i = 0;
            // Each pass takes the process with the smallest priority among those with a ready or
            // running thread, prefers its running thread over a ready one, and marks the chosen
            // thread scheduled.
            while (i < nCpus)
            {
                if (q.Count > 0)
                {

                    try
                    {
                        p = (from x in q.Where(x => x.ThreadsReadyorRunning()) orderby x.Priority select x).First<Process>();
                    } catch (Exception) { }
                    if (p != null)
                    {
                        t = p.CurrentThreads.FirstOrDefault(x => (x.State.IsRunning())) ;
                        if (t == null)
                        {
                            t = p.CurrentThreads.FirstOrDefault(x => (x.State.IsReady()));
                         }
                    }
                    
                    if (t != null) { rt.Add(t); t.State.SetScheduled(); }
                    i++;
                }
                else
                {
                    break;
                }
            }

            i = 0;
            // A queue head that was not picked is removed, which is the preemption; a head that
            // was picked stays and is taken out of rt so it is not placed twice.
            while (i < nCpus)
            {
                if (queues[i].Count > 0)
                {
                    t = queues[i][0];
                    if (rt.Contains(t) == false)
                    {
                        queues[i].RemoveAt(0);
                    }
                    else rt.Remove(t);
                }
                i++;
            }
            i = 0;

            int tempSize = rt.Count;
            // The snapshot is iterated because rt shrinks inside the loop; cpus maps queue
            // positions to CPU ids, so a thread returns to its previous CPU's queue only if that
            // queue is empty.
            List<Thread> pending = rt.ToList();
            for (int k = 0; k < tempSize; k++)
            {

                if (rt.Count == 0) { return; }
                t = pending[k];
                if (cpus.Contains(t.PrevCPU))
                {
                    if (queues[cpus.IndexOf(t.PrevCPU)].Count == 0)
                    {
                        queues[cpus.IndexOf(t.PrevCPU)].Add(t);
                        rt.Remove(t);
                    }
                }
            }

            // Remaining picks go, one at a time, into the lowest-index empty queue.
            while (true)
            {
                if (rt.Count == 0) { return; }
                t = rt.First<Thread>();
                i = 0;
                while (i < nCpus)
                {   
                    if (queues[i].Count == 0)
                    {
                        queues[i].Add(t);
                        rt.Remove(t);
                        break;
                    }
                    i++;
                }

            }
           
        }

        private void AssignPriorities(ProcessQueue q) 
        {
            Process p = null;
            for (int i = 0; i < q.Count; i++)
            {
                p = q[i];
                // Priority is the absolute deadline and the smaller value runs first, e.g. release
                // 10 with deadline 5 gives 15 and beats release 4 with deadline 20, which gives
                // 24.
                p.Priority = p.ReleaseTime + p.Deadline;
            }
        }

    }
}
