/*
 * Spreads tasks across scheduling groups by handing the highest-utilization remaining task to each
 * group in turn; a single group simply receives the whole task list.
 */
using System.Collections.Generic;
using System.Linq;

using RTMultiSim.Schedulers;
using RTMultiSim.Tasks;

namespace RTMultiSim.Strategies
{
    class SimpleLoadPartitioner : IPartitioner
    {
        public bool Partition(TaskSet ts, List<SchedGroup> sg)
        {
            List<Task> t = ts.GetTasks();
            Task sel;
            int lastTask;

            if (sg.Count == 1)
            {
                sg[0].Tasks = t;

            }                
            else
            {
                sel = null;
                lastTask = 0; 
                do
                {
                    lastTask = t.Count;
                    foreach (SchedGroup s in sg)
                    {
                        if (t.Count == 0)
                            return true;
                        
                        // The order is recomputed for each pick. With groups A and B and
                        // utilizations 0.5, 0.4 and 0.3, A gets 0.5 and 0.3 and B gets 0.4.
                        sel = t.OrderByDescending(x => x.Utilization).First();

                        s.Tasks.Add(sel);
                        t.Remove(sel);
                    }
                } while (t.Count > 0);
            }
            return true;
        }
    }
}
