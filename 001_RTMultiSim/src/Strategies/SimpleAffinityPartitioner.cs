/*
 * Splits a task set across scheduling groups and returns false when a task cannot be placed. With
 * a single group, that group gets the whole task list. Otherwise each loop pass picks the
 * remaining task with the highest utilization, breaking ties in favour of the task allowed on
 * fewer CPUs. That task is placed according to its CPU affinity list and then removed from the
 * working list, until the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Tasks;
using RTMultiSim.Schedulers;

namespace RTMultiSim.Strategies
{
    class SimpleAffinityPartitioner : IPartitioner
    {
        public bool Partition(TaskSet ts, List<SchedGroup> sg)
        {
            List<Task> tasks = ts.GetTasks();
            List<int> affinity = null;

            if (sg.Count == 1)
            {
                sg[0].Tasks = tasks;
                return true;
            }

            //Assign task to processor starting with tasks with highest utilization
            //Ties are resolved by tasks with highest affinity (i.e., less # of CPUs)
            Task t = null;
            int currentTasks=0;
            do
            {
                currentTasks = tasks.Count;
                // For example, of two tasks at utilization 0.5, one with affinity {3} and one with
                // {1,2}, the one with {3} is picked first because its affinity count is 1.
                t = tasks.OrderByDescending(x => x.Utilization).ThenBy(x=>x.CPUAffinity.Count).First();                
                
                affinity = t.CPUAffinity;
                if (affinity.Count == 0)
                {
                    //No affinity, assign to proc with less load
                    SchedGroup prTmp = sg.OrderBy(x => x.GetUtilization()).First();
                    prTmp.Tasks.Add(t);
                    tasks.Remove(t);
                }
                else if (affinity.Count == 1)
                {
                    //assign to the only proc
                    foreach (SchedGroup prTmp in sg)
                    {
                        // If no group contains that CPU, the task stays in the list, and the
                        // unchanged count check below returns false.
                        if (prTmp.Contains(affinity[0]))
                        {
                            prTmp.Tasks.Add(t);
                            tasks.Remove(t);
                            break;
                        }
                    }
                }
                else
                {
                    //Assign to the first group holding one of the allowed CPUs, in affinity order
                    bool _assigned = false;
                    // The first listed CPU that some group contains wins, regardless of that
                    // group's load.
                    foreach (int cpuId in affinity)
                    {
                        if (_assigned)
                            break;

                        foreach (SchedGroup prTmp in sg)
                        {
                            if (prTmp.Contains(cpuId))
                            {
                                prTmp.Tasks.Add(t);
                                tasks.Remove(t);
                                _assigned = true;
                                break;
                            }
                        }
                    }

                    if (!_assigned)
                        return false;
                }

                // A pass that placed nothing returns false, so the loop cannot spin forever on an
                // unplaceable task.
                if(currentTasks==tasks.Count)
                    return false;
                
            } while (tasks.Count>0);

            return true;
        }
    }
}
