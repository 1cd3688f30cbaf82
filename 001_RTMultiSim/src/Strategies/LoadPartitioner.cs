using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Tasks;
using RTMultiSim.Schedulers;

namespace RTMultiSim.Strategies
{
    /// <summary>
    /// Deals tasks out to the groups in turn, highest utilization first, keeping every group's
    /// utilization at or below 1.
    /// </summary>
    class LoadPartitioner:IPartitioner
    {
        public bool Partition(TaskSet ts, List<SchedGroup> sg)
        {
            List<Task> tasks = ts.GetTasks();

            //If SMP/SMT, just add all to the single processor           
            if (sg.Count == 1)
            {
                // With one group the whole set is either accepted or rejected; on rejection Tasks
                // is cleared to null.
                sg[0].Tasks = tasks;
                double utilsg = sg[0].GetUtilization();
                if (utilsg <= 1)
                    return true;
                else
                {
                    sg[0].Tasks = null;
                    return false;//Utilization too high for the single processor
                }
            }

            //Assign tasks to the processors in turn, highest utilization first
            Task t = null;
            int currentTasks= 0;
            do
            {
                currentTasks = tasks.Count;

                foreach (SchedGroup sProc in sg)
                {

                    if (tasks.Count <= 0)//No more tasks to add
                        return true;

                    //Select task with highest utilization
                    t = tasks.OrderByDescending(x => x.Utilization).First();                    
                    // Adds the task on trial and takes it back out if the group would exceed 1;
                    // e.g. 0.7 plus a 0.4 task gives 1.1 and is undone.
                    sProc.Tasks.Add(t);

                    double tutil = sProc.GetUtilization();
                    if (tutil <= 1)
                    {
                        //Task can be added to actual processor
                        tasks.Remove(t);
                    }
                    else
                    {
                        //Utilization too high, remove from group
                        sProc.Tasks.Remove(t);
                    }
                }

                // A full round over all groups that placed nothing means the largest remaining
                // task fits nowhere, so the set is rejected.
                if (currentTasks == tasks.Count)
                    return false;
                
            } while (tasks.Count>0);

            return  true;
        }
    }
}
