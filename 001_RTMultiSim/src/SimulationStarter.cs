/*
 * Runs simulations on a separate thread whenever the model signals that it is locked, then unlocks
 * the model once the work ends. Type 0 simulates every .xml task file in the model's directory for
 * the model's simulation time. Any other type scores each unscored GA individual: it builds tasks
 * from the chromosome, simulates for twice the least common multiple of the transaction periods
 * and stores the simulator's fitness. The lowest scored individual is then simulated again with
 * result writing forced on.
 */
using System;
using System.Linq;

using RTMultiSim.Processes;
using System.Diagnostics;
using System.Windows.Forms;
using RTMultiSim.Sim;
using RTMultiSim.Schedulers;

namespace RTMultiSim
{
    public delegate void LockedEventHandler(object sender, EventArgs e);
    public delegate void UnlockedEventHandler(object sender, EventArgs e);

    public class SimulationStarter
    {
        SimulationModel model;
        GAStarter gas;

        public SimulationStarter(SimulationModel sm, GAStarter gas)
        {
            this.model = sm; this.gas = gas;
            // Locking the model is what starts a run; Unlock at the end of Start closes the cycle.
            this.model.Locked += new LockedEventHandler(StartSimulation);
        }

        private void StartSimulation(object sender, EventArgs e)
        {
            // Start runs off the caller's thread, so the handler returns at once and the model
            // stays locked until Start finishes.
            System.Threading.Thread t = new System.Threading.Thread(Start);
            t.Start();
        }
        private void Start()
        {
            try{  
                if (model.Type == 0)
                {
                    string[] sfiles = System.IO.Directory.GetFiles(model.directory);
                    foreach (String file in sfiles)
                    {
                        System.IO.FileInfo f = new System.IO.FileInfo(file);
                        // The comparison is case-sensitive, so a file ending in .XML is skipped.
                        if (f.Extension.CompareTo(".xml") == 0)
                        {
                            model.ReadTasksFromFileXML(file);
                            Simulator sim = new Simulator(model.strategies, model.procNo, model.ts, model.procGroups, model.linkGroups,
                                model.partitioner, file, model.writeResults, "", false);
                            sim.Run(model.simTime);
                        }
                    }
                }
                else
                {
                    #region GA
                    //run for every not evaluated sol
                    int count_obj_func = 0;
                    for (int i = 0; i < gas.GA.P.Individuals.Count; i++)
                    {

                        // A negative fitness marks an individual not yet scored; scored ones keep
                        // their value and are not simulated again.
                        if (gas.GA.P.Individuals[i].Fitness < 0)
                        {
                            count_obj_func++;
                            model.TasksFromChromosome(gas.GA.P.Individuals[i], gas.TSM);
                            int[] per = GetPeriods(gas.TSM.ts);
                            // Periods 4 and 6 give an lcm of 12, so the run lasts 24 ticks. lcm
                            // sits outside the inner try, so its exceptions reach the outer catch
                            // and end the whole GA pass.
                            int time = lcm(per) * 2;
                            try
                            {
                                Simulator sim = new Simulator(model.strategies, model.procNo, model.ts, model.procGroups, model.linkGroups,
                                    model.partitioner, "file.txt", model.writeResults, gas.GA.P.Individuals[i].ToString(), true);
                                sim.Run(time);
                                gas.GA.P.Individuals[i].Fitness = sim.Fitness;
                            }
                            catch (Exception e)
                            {
                                // A failed simulation leaves the fitness at -1, unscored, so it is
                                // never taken as the best below.
                                MessageBox.Show(i.ToString() + " " + e.Message + e.StackTrace);
                            }
                        }
                    }
                        //run for the best solution
                        GA.Individual best = gas.GA.P.Individuals.Where(x => x.Fitness >= 0).OrderBy(x => x.Fitness).FirstOrDefault();
                        // The best scored one is simulated again with results written only when its
                        // fitness is below 100.
                        if (best != null && best.Fitness < 100)
                        {
                            model.TasksFromChromosome(best, gas.TSM);
                            int[] per = GetPeriods(gas.TSM.ts);
                            int time = lcm(per) * 2;
                            try
                            {
                                // Passes true for writing results, whatever model.writeResults
                                // holds.
                                Simulator sim = new Simulator(model.strategies, model.procNo, model.ts, model.procGroups, model.linkGroups,
                                    model.partitioner, "file.txt", true, best.ToString(), true);
                                sim.Run(time);
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show(e.Message + e.StackTrace);
                            }
                        }
                    #endregion
                }
            } catch (Exception e)
            {
                // Exceptions that escape the inner handlers end the current pass and are only
                // written to the console.
                Console.WriteLine(e.Message + e.StackTrace);
            }
            // Reached after the outer catch, so the model is unlocked after both normal and failed
            // runs.
            model.Unlock();
        }

        /// <summary>
        /// Collects the Period of each transaction in index order; an empty set gives an empty
        /// array.
        /// </summary>
        protected int[] GetPeriods(RTMultiSim.Transactions.TransactionSet ts)
        {
            int n = ts.Size();
            int[] res = new int[n];
            Transactions.Transaction t;
            for (int i = 0; i < n; i++)
            {
                t = ts.Get(i);
                res[i] = t.Period;
            }
            return res;
        }

        /// <summary>
        /// Counts up from 1 until a value divides evenly by every number, so {4, 6} stops at 12
        /// after 12 tries. An empty array returns 1 at once, and a zero entry throws
        /// DivideByZeroException from the remainder.
        /// </summary>
        protected int lcm(int[] numbers)
        {
            int result = 1;
            bool found;

            while (true)
            {
                found = true;
                foreach (int number in numbers)
                {
                    if (result % number != 0)
                    {
                        found = false;
                        break;
                    }
                }

                if (found)
                {
                    return result;
                }
                result++;
            }
        }
    }
}
