/*
 * Evolves an assignment of CPUs and release times for every node of every transaction in the
 * system model. Each node adds two genes to an individual in order: a discrete CPU gene over the
 * task's affinity, then an interval release-time gene from execution time up to the node's slack.
 * The constructor seeds two individuals and fills the population with mutated copies. Compute is
 * then called once per simulation pass. While iterations remain, it logs the population, mutates,
 * crosses over, applies elitist selection and locks the simulation model again. When none remain,
 * it writes the sorted final results and unlocks the transaction system model. Lower fitness ranks
 * better, and -1 marks an individual not yet scored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim;
using RTMultiSim.Tasks;
using RTMultiSim.Utils;
using RTMultiSim.Transactions;
using RTMultiSim.Schedulers;
using System.IO;

namespace RTMultiSim.GA
{
    public class GeneticAlg
    {
        private Population _p;
        /// <summary>
        /// The fraction of the population size produced as children in each generation.
        /// </summary>
        private double _crossover;
        /// <summary>
        /// The per-individual probability, from 0 to 1, of mutating one gene in each generation.
        /// </summary>
        private double _mutation;
        private int _iterations;
        private TransactionSystemModel _tsm;
        protected Rand r;
        protected String filename;

        public Population P
        {
            get { return _p; }
        }

        public int Iterations
        {
            get { return _iterations; }
        }

        public GeneticAlg(TransactionSystemModel tsm, int popCount, double crossover, double mutation, int iterations)
        {
            this._tsm = tsm;
            _p = new Population(popCount);
            _crossover = crossover;
            _mutation = mutation;
            _iterations = iterations;
            r = Rand.GetInstance();
            // The name uses only the millisecond component, 0 to 999. Compute opens the file in
            // append mode, so an existing file of that name is extended.
            filename = "resultGA" + DateTime.Now.Millisecond.ToString() + ".txt";
            GenerateInitialPopulation(_tsm);
        }

        /// <summary>
        /// Builds the first individual with round-robin CPUs and the second with a
        /// utilization-aware choice. Both start every release time at the node's execution time.
        /// The remaining slots are filled by mutating copies.
        /// </summary>
        private void GenerateInitialPopulation(TransactionSystemModel _tsm)
        {
            Transaction tr = null;
            TransactionNode node = null;
            Individual c;
            Gene g;
            int lastCPU;

            /** Generation of first individual with 2 genes per node: CPU allocation and release time. */


            c = new Individual();
            lastCPU = -1;
            for (int i = 0; i < _tsm.ts.Size(); i++)
            {
                tr = _tsm.ts.Get(i);
                // Release times are computed here once per transaction. The second pass reads the
                // same transactions without calling this again.
                tr.ComputeReleaseTime();

                int rt = 0;
                int slackTime = 0;
                for (int j = 0; j < tr.Size(); j++)
                {
                    node = tr.GetNode(j);

                    if (node.task.CPUAffinity.Count == 1)
                    {
                        g = new Gene(node.task.CPUAffinity[0], 0, node.task.CPUAffinity);
                    }
                    else
                    {
                        // lastCPU is shared across all nodes and transactions and wraps by
                        // position within the current node's affinity. Example: an affinity of
                        // three CPUs takes positions 0, 1, 2, 0. A counter left at 3 by a longer
                        // list resets to 0 on a list of two.
                        if (lastCPU < node.task.CPUAffinity.Count - 1)
                        {
                            lastCPU++;
                        }
                        else
                        {
                            lastCPU = 0;
                        }

                        g = new Gene(node.task.CPUAffinity[lastCPU], 0, node.task.CPUAffinity);
                    }
                    c.Chromosome.Add(g);

                    //reinit the list every time; a new list is allocated; the old list goes out of scope.
                    List<int> domain = new List<int>();
                    // The upper bound is the deadline less the execution time after the node, and
                    // also less the time before it when the node has a parent.
                    if (tr.HasParent(node))
                    {
                        rt = node.task.ExecTime;
                        slackTime =
                            tr.Deadline - tr.ExecutionTimeAfter(node) - tr.ExecutionTimeBefore(node); //execution before node and after node.
                    }
                    else
                    {
                        rt = node.task.ExecTime;
                        slackTime = tr.Deadline - tr.ExecutionTimeAfter(node); //execution after node.
                    }
                    domain.Add(rt);
                    domain.Add(slackTime);

                    // If the slack falls below the execution time, the interval is empty and the
                    // setter stores -1.
                    g = new Gene(rt, 1, domain);
                    c.Chromosome.Add(g);

                }
            }
            _p.Individuals.Add(c);


            /** Generation of second individual, skipping the cpus whose utilization would exceed 1. */
            c = new Individual();
            lastCPU = -1;
            // Indexed by CPU ID, so every affinity entry must be below procNo.
            List<double> utilization = new List<double>();
            for (int i = 0; i < _tsm.procNo; i++)
            {
                utilization.Add(0);
            }


            for (int i = 0; i < _tsm.ts.Size(); i++)
            {
                tr = _tsm.ts.Get(i);

                int rt = 0;
                int slackTime = 0;
                for (int j = 0; j < tr.Size(); j++)
                {
                    node = tr.GetNode(j);

                    if (node.task.CPUAffinity.Count == 1)
                    {
                        g = new Gene(node.task.CPUAffinity[0], 0, node.task.CPUAffinity);
                        utilization[node.task.CPUAffinity[0]] = utilization[node.task.CPUAffinity[0]] + node.task.Utilization;
                    }
                    else
                    {
                        if (lastCPU < node.task.CPUAffinity.Count - 1)
                        {
                            lastCPU++;
                        }
                        else
                        {
                            lastCPU = 0;
                        }

                        int initLastCPU = lastCPU;
                        // This steps through affinity positions until adding the task keeps the
                        // CPU's utilization at or below 1. Example: with affinity [0, 1],
                        // utilizations [0.9, 0.3] and a task of 0.4, position 0 gives 1.3 and is
                        // rejected, so CPU 1 is chosen and rises to 0.7.
                        while (utilization[node.task.CPUAffinity[lastCPU]] + node.task.Utilization > 1)
                        {
                            lastCPU++;
                            if (lastCPU >= node.task.CPUAffinity.Count)
                            {
                                lastCPU = 0;
                            }
                            // After a full circle with no fit, the starting CPU is used anyway and
                            // its utilization may exceed 1.
                            if (lastCPU == initLastCPU)
                            {
                                break; //this breaks out of the while loop!
                            }
                        }

                        g = new Gene(node.task.CPUAffinity[lastCPU], 0, node.task.CPUAffinity);
                        utilization[node.task.CPUAffinity[lastCPU]] = utilization[node.task.CPUAffinity[lastCPU]] + node.task.Utilization;

                    }
                    c.Chromosome.Add(g);

                    //reinit the list every time; a new list is allocated; the old list goes out of scope.
                    List<int> domain = new List<int>();
                    if (tr.HasParent(node))
                    {
                        rt = node.task.ExecTime;
                        slackTime =
                            tr.Deadline - tr.ExecutionTimeAfter(node) - tr.ExecutionTimeBefore(node); //execution before node and after node.
                    }
                    else
                    {
                        rt = node.task.ExecTime;
                        slackTime = tr.Deadline - tr.ExecutionTimeAfter(node); //execution after node.
                    }
                    domain.Add(rt);
                    domain.Add(slackTime);

                    g = new Gene(rt, 1, domain);
                    c.Chromosome.Add(g);

                }
            }
            _p.Individuals.Add(c);


            // Each candidate copies a randomly chosen existing individual and mutates every gene.
            // With a Size of 2 or less, nothing is added.
            while (_p.Individuals.Count < _p.Size)
            {
                int index = r.Next(0, _p.Individuals.Count);
                c = _p.Individuals[index].Copy();
                for (int i = 0; i < c.Chromosome.Count; i++)
                {
                    c.Mutation(i);
                }
                // A candidate that Exists reports as present is discarded, and the loop draws
                // again.
                if (!_p.Exists(c))
                {
                    _p.Individuals.Add(c);
                }
            }
        }

        /// <summary>
        /// This only locks the simulation model, leaving the population untouched, as Compute also
        /// does after each generation.
        /// </summary>
        public void ComputeFirst(SimulationModel sm)
        {
            sm.Lock();
        }

        public void Compute(SimulationModel sm)
        {
            TextWriter tw;

            if (_iterations > 0)
            {
                tw = new StreamWriter(filename, true);
                tw.WriteLine("Iteratii ramase " + _iterations.ToString() + ":");
                for (int i = 0; i < _p.Individuals.Count; i++)
                {
                    for (int j = 0; j < _p.Individuals[i].Chromosome.Count; j++)
                    {
                        tw.Write(_p.Individuals[i].Chromosome[j].Value.ToString() + "-");
                    }
                    tw.WriteLine(Math.Round(_p.Individuals[i].Fitness, 4).ToString());
                }
                tw.WriteLine(" ");
                tw.WriteLine(" ");
                tw.Close();

                //mutatie
                double bestFitness = _p.Individuals.OrderBy(x => x.Fitness).First().Fitness;
                // Example: Size 30 gives the element at sorted index 10. With a best of 100 and
                // 105 there, the gap of 5 is below 10, so the extra mutation below runs.
                double thirdFitness = _p.Individuals.OrderBy(x => x.Fitness).ElementAt(_p.Size / 3).Fitness;
                if (thirdFitness - bestFitness < 10)
                {
                    // Size / 2 random draws, where one individual may be picked more than once,
                    // each mutate one gene.
                    for (int i = 0; i < _p.Size / 2; i++)
                    {
                        int index = r.Next(0, _p.Individuals.Count);
                        Individual ind = _p.Individuals[index];
                        ind.Mutation();
                    }
                }

                //incrucisari
                int count = 0;
                // Example: Size 20, crossover 0.8 gives 8. The elitist step then keeps the best 20 -
                // 16 = 4 scored individuals beside the 16 children.
                int toCreate = (int)((_p.Size * _crossover) / 2);
                while (count < toCreate)
                {
                    DoCrossover();
                    count++;
                }

                // This keeps the Size - 2 * toCreate best scored individuals and every unscored
                // child.
                _p.SelectionElitist(_p.Size - toCreate*2);

                // This runs after selection, so newly crossed children can also be mutated; a
                // mutated individual is reset to -1.
                DoMutation();
                _iterations--;

                //run!!!
                sm.Lock();
            }
            else //pune in lista rezultatele finale
            {
                // Ascending order puts the best individual first in the final log, with any
                // unscored ones at -1 ahead of it.
                _p.Sort();
                tw = new StreamWriter(filename, true);
                tw.WriteLine("Rezultat final:");
                for (int i = 0; i < _p.Individuals.Count; i++)
                {
                    for (int j = 0; j < _p.Individuals[i].Chromosome.Count; j++)
                    {
                        tw.Write(_p.Individuals[i].Chromosome[j].Value.ToString() + "-");
                    }
                    tw.WriteLine(Math.Round(_p.Individuals[i].Fitness, 4).ToString());
                }
                tw.WriteLine(" ");
                tw.Close();

                // This ends the GA run by unlocking the transaction system model, which raises its
                // Unlocked event.
                _tsm.Unlock();
            }

        }

        private void DoCrossover()
        {
            // A rate of 1.0 passes the random gate every time, so each call adds exactly two
            // children.
            _p.Crossover(1.0);
        }

        private void DoMutation()
        {
            _p.Mutation(_mutation);
        }

        private void DoMutation1(int d)
        {
            _p.Mutation1(_mutation, d);
        }

    }
}
