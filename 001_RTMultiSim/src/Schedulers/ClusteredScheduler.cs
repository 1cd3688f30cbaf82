using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;
using RTMultiSim.Strategies;

namespace RTMultiSim.Schedulers
{
    public class ClusteredScheduler : IScheduler
    {
        protected ProcessQueue queue;
        protected List<SchedGroup> SchedGroups;

        protected TaskSet tasks;
        protected int nCpus;
        protected IPartitioner partitionStrategy;

        public ClusteredScheduler(ProcessQueue q, IPartitioner p, List<IStrategy> s, int nCpus, List<List<int>> groups, TaskSet tasks, bool linkGroups)
        {

            queue = q;
            this.nCpus = nCpus;
            this.tasks = tasks;
            // The model's partitioner. Must be set before CreateSchedGroups, which calls
            // PartitionTasks and so reads this field.
            partitionStrategy = p;
            SchedGroups = new List<SchedGroup>();
            CreateSchedGroups(s, groups);
            if (linkGroups) { LinkGroups(); }
        }

        /// <summary>
        /// Creates a list of schedgroup objects that represent the scheduling mode of a group
        /// </summary>
        /// <param name="s"> A list of strategies that the schedgroup should use to partition threads</param>
        /// <param name="groups"> A list of lists where the inner list contains CPU ids that should be in the same schedduling group</param>
        protected void CreateSchedGroups(List<IStrategy> s, List<List<int>> groups)
        {
            SchedGroup cur;
            for (int i = 0; i < groups.Count; i++)
            {
                try
                {
                    cur = new SchedGroup(groups[i], s[i]);
                }
                catch (Exception)
                {
                    // A missing strategy (s shorter than groups) or a failing constructor gives
                    // this group RMmp instead.
                    cur = new SchedGroup(groups[i], new RMmp());
                }
                SchedGroups.Add(cur);
            }
            // Runs only after every group exists, because the partitioner receives the whole group
            // list. A failure aborts construction.
            if (!PartitionTasks())
            { throw new Exception("Could not partition task set"); }
            // Writes one line of task IDs per group, then a ";;" terminator.
            for (int i = 0; i < SchedGroups.Count; i++)
            {
                List<Task> ct = SchedGroups[i].Tasks;
                foreach (Task t in ct)
                {Console.Write(t.ID + ",");}
                Console.WriteLine("");
            }
		    Console.WriteLine(";;");
        }
        
        /// <summary>
        /// Pairs schedgroups adjacent to each other in the scheduling groups list
        /// </summary>
        protected void LinkGroups()
        {
            SchedGroup A, B;

            // Pairs index 0 with 1, 2 with 3, and so on. With 5 groups, group 4 has no partner.
            for (int i = 0; i < SchedGroups.Count - 1; i += 2)
            {
                A = SchedGroups[i];
                B = SchedGroups[i + 1];
                A.SetAlternativeScheduler(B.GetScheduler());
                B.SetAlternativeScheduler(A.GetScheduler());
            }
        }




        //load the processes that are contained in this schedgroup using the queue
        public void Schedule()
        {
            
            int i = 0;
            while (queue.Count > 0)
            {
                for (int j = 0; j < SchedGroups.Count; j++)
                {
                    // A removal earlier in this pass can empty the queue, which would put queue[i]
                    // out of range.
                    if (queue.Count == 0) { break; }
                    // i stays 0, so this always tests the head of the queue. RemoveAt shifts the
                    // next process into index 0, and the remaining groups in this pass test that
                    // new head.
                    if (SchedGroups[j].Tasks.Contains(queue[i].task))
                    {
                        SchedGroups[j].AddToQueue(queue[i]);
                        queue.RemoveAt(i);
                    }
                }
            }

            // The groups schedule only after distribution, so each one sees its full queue.
            for (int j = 0; j < SchedGroups.Count; j++)
            {
                SchedGroups[j].Schedule(false);
            }

            foreach (Process p in queue)
            {
                foreach (Thread t in p.CurrentThreads)
                {
                    if (t.State.IsRunning())
                    { t.State.IsReady(); }
                }
            }
        }

        //generate a validate thread partition
        public bool PartitionTasks()
        {

            return partitionStrategy.Partition(tasks, SchedGroups);
        }   

        //get the schedgroup that contains this CPU and use it to get the thread to execute
        public ThreadQueue GetThreadToExecute(int CPUID)
        {

            for (int i = 0; i < SchedGroups.Count; i++)
            {
                // The first group holding CPUID answers. Null if no group holds it.
                if (SchedGroups[i].Contains(CPUID))
                { return SchedGroups[i].GetThreadToExecute(CPUID); }
            }
            return null;
        }

        //used when the job on a cpu is being descheduled go to the correct schedgroup and do so
        public void Deschedule(Process p, int CPUID)
        {
            // There is no early return, so every group holding CPUID is called.
            for (int i = 0; i < SchedGroups.Count; i++)
            {
                if (SchedGroups[i].Contains(CPUID))
                { SchedGroups[i].Deschedule(p, CPUID); }
            }
        }

        //remove the process p from a schedgroup
        public void Remove(Process p, int CPUID)
        {
            for (int i = 0; i < SchedGroups.Count; i++)
            {
                if (SchedGroups[i].Contains(CPUID))
                { SchedGroups[i].Remove(p, CPUID); }
            }
        }

        //reschedule the scheduling groups
        public void ReSchedule()
        {
            for (int i = 0; i < SchedGroups.Count; i++)
            {
                SchedGroups[i].ReSchedule();
            }
        }

        //get the number of processes that have been scheduled
        public int ScheduledProcesses()
        {
            int count = 0;
            for (int i = 0; i < SchedGroups.Count; i++)
            {
                count += SchedGroups[i].ScheduledProcesses();
            }
            return count;
        }

        //get the utilization of the sch groups without that of the alternative CPU
        public List<double> GetUtilization()
        {
            List<double> list = new List<double>();
            for (int i = 0; i < SchedGroups.Count; i++)
            {
                // Every group holding CPU 0 is skipped. For example, groups {0,1},{2,3},{4,5} give
                // two values, for the second and third groups in order.
                if (SchedGroups[i].Contains(0)) { continue; }

                double util = SchedGroups[i].GetUtilization();
                list.Add(util);
            }
            return list;
        }
    }
}
