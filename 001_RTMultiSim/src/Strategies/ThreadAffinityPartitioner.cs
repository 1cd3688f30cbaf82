/*
 * For a single scheduling group, gives each task a set of CPU affinities by greedy least-loaded
 * placement, keeping an estimated load per CPU. Tasks are handled in ascending order of their
 * largest Execution Second value. More than one group, or a total utilization above 1, returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RTMultiSim.Schedulers;
using RTMultiSim.Tasks;

namespace RTMultiSim.Strategies
{
    class ThreadAffinityPartitioner: IPartitioner
    {
        public bool Partition(TaskSet ts, List<SchedGroup> sg)
        {
            List<Task> t = ts.GetTasks();
            int cpus=0;

            if (sg.Count == 1)
            {
                cpus = sg[0].Cpus();
                //initialize CPU utilization
                List<double> cpu_util = new List<double>();
                // One running load total per CPU, indexed by the CPU's position in the group.
                for (int i = 0; i < cpus; i++)
                {
                    cpu_util.Add(0);
                }
                sg[0].Tasks = t;
                double util = sg[0].GetUtilization();
                if (util <= 1)
                {
                    bool done = false;
                    do
                    {
                        Task sel;
                        try
                        {
                            // A task drops out of this query once it has an affinity, and First
                            // throws when none remain, which is how the loop ends and returns
                            // true.
                            sel = t.Where(x => x.CPUAffinity.Count == 0).OrderBy(x => x.Execution.Max(y => y.Second)).First();
                        }
                        catch
                        {
                            return true;
                        }
                        if (sel == null)
                            break;

                        //determine how many CPUS
                        int cpu = sel.Execution.Max(x => x.Second);
                        // p counts the threads placed. The first thread goes on the least-loaded
                        // CPU, the lowest index on ties, and adds the task's minimum utilization
                        // to that CPU.
                        int p = 1;
                        double mu = sel.ComputeMinUtilization();
                        double probe = cpu_util.Min();
                        List<int> pos = new List<int>();
                        pos.Add(cpu_util.IndexOf(probe));
                        sel.CPUAffinity.Add(pos.Last());
                        cpu_util[pos.Last()] = cpu_util[pos.Last()] + mu;
                        
                        p++;
                        // Each further thread takes the least-loaded CPU the task does not hold yet.
                        while (cpu >= p && p <= cpus)
                        {
                            // With cpus at 4 and a largest Second of 3, this adds two more
                            // distinct CPUs, each charged ComputeParallelUtilization for its
                            // thread number.
                            probe = cpu_util.Where((u, i) => !pos.Contains(i)).Min();
                            mu = sel.ComputeParallelUtilization(p);
                            pos.Add(Enumerable.Range(0, cpus).First(i => cpu_util[i] == probe && !pos.Contains(i)));
                            sel.CPUAffinity.Add(pos.Last());
                            cpu_util[pos.Last()] = cpu_util[pos.Last()] + mu;
                            p++;
                        }
                        
                    }
                    while (!done);
                    return true;
                }
                else
                {
                    // On failure the group is left with no task list.
                    sg[0].Tasks = null;
                    return false;
                }
                
            }
            else
                return false;
        }
    }
}
