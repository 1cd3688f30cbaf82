using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Processes;
using RTMultiSim.Sim;
using RTMultiSim.Tasks;
using Thread = RTMultiSim.Processes.Thread;

namespace RTMultiSim.Strategies
{
    /// <summary>
    /// Least-slack-first: each process's priority is its remaining slack, and the smallest value is
    /// picked first.
    /// </summary>
    class LSFmp : IStrategy
    {
        /// <summary>
        /// Returns if the LSFmp scheduling algorithms is preemptive or not.
        /// </summary>
        public bool IsPreemptive()
        {
            return true;
        }

        /// <summary>
        /// Scheduler the process queue.
        /// </summary>
        /// <param name="q">Process queue</param>
        /// <param name="nCpus">Number of cpus.</param>
        /// <param name="queues"></param>
        /// <param name="cpus"></param>
        public void ScheduleProcessQueue(ProcessQueue q, int nCpus, List<ThreadQueue> queues, List<int> cpus)
        {
            // 1. Calcul prioritati.

            ThreadQueue selectedThreads = new ThreadQueue();
            /*Alloc queue for each cpu*/
            int cpu = 0;

            if (queues == null){

                queues = new List<ThreadQueue>();
                while (cpu < nCpus){
                    queues.Add(new ThreadQueue());
                    cpu++;
                }
            }
            /************************** LSF-mp 1 Prioritati *********************/

            Process p = null;
            Thread t = null;

            // With no processes, existing CPU queues are left as they are.
            if (q.Count == 0)
                return;

            AssignPriorities(q);

            /************************** LSF-mp 1 End************************/

            /*Microschedule*/
            //Only for the needed number of CPUs select the following
            //For all the CPUs;
            cpu = 0;
            // One pick per CPU, as long as processes exist. A thread already running is preferred
            // over a ready one of the same process, and a picked thread is marked scheduled.
            while (cpu < nCpus)
            {
                if (q.Count > 0)
                {
                    try
                    {
                        p = q.Where(x => x.ThreadsReadyorRunning())
                                                    .OrderBy(x => x.Priority)
                                                    .First();
                    }
                    catch (System.Exception)
                    {
                        // No process has a ready or running thread left to pick.
                        break;
                    }
                    t = p.CurrentThreads.FirstOrDefault(x => x.State.IsRunning());
                    if (t == null)
                    {
                        t = p.CurrentThreads.FirstOrDefault(x => x.State.IsReady());
                    }

                    if(t != null){
                        selectedThreads.Add(t);
                        t.State.SetScheduled();
                    }
                     
                cpu++;
                }else{
                    break;
                }
            }//while(cpu)

            cpu = 0;
            /*Eliminate already positioned threads*/
            while(cpu < nCpus){
                // A CPU whose head thread was picked again keeps it, and that thread leaves the
                // pending set. Any other head is removed, which frees the CPU for the next pass.
                if(queues[cpu].Count > 0){
                    t = queues[cpu][0];
                    if(selectedThreads.Contains(t)){
                        selectedThreads.Remove(t);
                    }
                    else{
                        queues[cpu].RemoveAt(0);
                    }
                }
                cpu++;
            }
            
            /*Assign threads at each CPU queue*/
            cpu = 0;
            // Each empty CPU queue gets a pending thread whose affinity contains that CPU, or the
            // first pending one when none does. cpu here is the position 0..nCpus-1, and cpus
            // maps it to the CPU ID that the affinity entries hold.
            while(cpu < nCpus){
                if(queues[cpu].Count == 0){
                    if (selectedThreads.Count == 0)
                        return;
                    try
                    {
                        t = selectedThreads.Where(x => x.CPUAffinity.Contains(cpus[cpu])).First();
                    }
                    catch
                    {
                        t = selectedThreads.First();
                    }
                    queues[cpu].Add(t);
                    selectedThreads.Remove(t);
                }
                cpu++;
            }

        }//ScheduleProcessQueue

        private void AssignPriorities(ProcessQueue q){
            Process p = null;
            PeriodicTask t;
            int time = Sim.GlobalClock.getInstance().GetTime();

            for (int i = 0; i < q.Count; i++){
                p = q[i];
                t = (PeriodicTask)p.task;
                // Laxity: absolute deadline minus now minus remaining work. Example: release 10,
                // deadline 50, now 30, max execution 15, executed 5 give 10 + 50 - 30 - 10 = 20.
                // Every process's task has to be a PeriodicTask, or the cast throws.
                p.Priority = p.ReleaseTime + p.Deadline - time - (t.MaximumExecutionTime() - p.Executed);
            }
        }
    }
}
