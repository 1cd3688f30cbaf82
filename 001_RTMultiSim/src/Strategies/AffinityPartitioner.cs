using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Schedulers;
using RTMultiSim.Tasks;

namespace RTMultiSim.Strategies
{
    /// <summary>
    /// Assigns tasks to groups so that no group's utilization exceeds 1. It returns false at the
    /// first task that cannot be placed; groups keep whatever was already added.
    /// </summary>
    class AffinityPartitioner : IPartitioner
    {
        public bool Partition(TaskSet ts, List<SchedGroup> sg)
        {
            // GetTasks returns a new list, so removals here leave the TaskSet unchanged.
            List<Task> tasks = ts.GetTasks();
            // local variables
            List<int> taskCPUAffinity = null;
            bool isSched;
            
   
            //1. All threads can execute anywhere, there is only one group.
            //Should also work when willing to partition by regions.
            if (sg.Count == 1)
            {
                // A single group takes every task. On overload its Tasks becomes null.
                sg[0].Tasks = tasks;
                double utilization = sg[0].GetUtilization();
                if (utilization <= 1.0)
                {
                    isSched = true;
                }
                else
                {
                    sg[0].Tasks = null;
                    isSched = false;
                }
       
                return isSched;
            }//if

            //2.Not all threads can execute on all cpus.
            Task t = null;
            int count = 0;
            while (tasks.Count > 0)
            {
                // The second OrderBy becomes the primary key, and because OrderBy is stable, ties
                // keep the descending-utilization order. The pick is therefore the smallest
                // affinity, then the largest utilization.
                count = tasks.Count;
                //Find the threads with the currently smallest affinity and largest utilization.
                t = tasks.OrderByDescending(x => x.Utilization).OrderBy(x => x.CPUAffinity.Count).First();

                taskCPUAffinity = t.CPUAffinity;

                // An empty affinity list means any group, and the least-loaded group is tried.
                if (taskCPUAffinity.Count == 0)
                {
                    SchedGroup g = sg.OrderBy(x => x.GetUtilization()).First();
                    if ((t.Utilization + g.GetUtilization()) <= 1.0)
                    {
                        g.Tasks.Add(t);
                        tasks.Remove(t);
                    }
                } else
                if (taskCPUAffinity.Count == 1)
                {
                    // Only the first group containing the CPU decides. If the task does not fit
                    // there, partitioning fails at once.
                    foreach (SchedGroup g in sg)
                    {
                        if (g.Contains(taskCPUAffinity[0]))
                        {
                            if ((t.Utilization + g.GetUtilization()) <= 1.0)
                            {
                                g.Tasks.Add(t);
                                tasks.Remove(t);
                                break;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }//foreach
                }//if (taskCPUAffinity.Count == 1)
                else
                {//when there are multiple cpus allocated for the task in question.
                    // CPUs are tried in affinity order and groups in list order; the first group
                    // with room takes the task.
                    bool findSched = false;
                    foreach (int cpu in taskCPUAffinity)
                    {
                        if (findSched == true)
                            break;

                        foreach (SchedGroup g in sg)
                        {
                            if (g.Contains(cpu))
                            {
                                if ((t.Utilization + g.GetUtilization()) <= 1.0)
                                {
                                    g.Tasks.Add(t);
                                    tasks.Remove(t);
                                    findSched = true;
                                    break;
                                }
                            }
                        }//foreach (SchedGroup g in sg)
                    }// foreach (int cpu in taskCPUAffinity)
                    if (findSched == false)
                    {
                        return false;
                    }

                }//if-else (taskCPUAfinity.Count == 1 )

                // Each pass either removes one task or returns, so the loop always ends.
                if (count == tasks.Count)
                {//t wasnt found
                    return false;
                }
            }//while

            isSched = true;

            return isSched;
        }
    }
}
