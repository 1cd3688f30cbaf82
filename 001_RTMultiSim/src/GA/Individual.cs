using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Utils;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;
using RTMultiSim.Calc;
using RTMultiSim.Transactions;

namespace RTMultiSim.GA
{
    /// <summary>
    /// Ascending by Fitness.
    /// </summary>
    class FitnessComparison : IComparer<Individual>
    {
        public int Compare(Individual a, Individual b)
        {
            return a.Fitness.CompareTo(b.Fitness);
        }
    }

    public class Individual
    {
        private double fitness;
        private List<Gene> chromosome;
        private Population _systemState;

        public Population systemState
        {
            get { return _systemState; }
            set { _systemState = value; }
        }

        public double Fitness{
            get { return fitness; }
            set { fitness = value; }
        }

        public List<Gene> Chromosome{
            get { return chromosome; }
            set { chromosome = value; }
        }

        public Individual()
        {
            chromosome = new List<Gene>();
            fitness = 0;
            _systemState = null;
        }

        public void Reset(){
            fitness = 0;
        }

        /// <summary>
        /// Gene values and domain types are copied into new Gene objects, but each new gene shares
        /// the original's Domain list. Fitness restarts at 0 and systemState at null.
        /// </summary>
        public Individual Copy()
        {
            Individual i = new Individual();
            foreach (Gene g in chromosome)
            {
                i.Chromosome.Add(new Gene(g.Value, g.DomainType, g.Domain));
            }
            return i;
        }

        /// <summary>
        /// An overload, not an override of object.Equals, so only callers with an Individual-typed
        /// argument use it. Fitness is ignored; genes are compared in order with Gene.Like.
        /// </summary>
        public bool Equals(Individual obj)
        {
            if (this == obj)
                return true;

            bool eq; 

            eq = this.Chromosome.Count == obj.Chromosome.Count;
            if (eq)
            {
                eq = true;
                for (int i = 0; eq && i < chromosome.Count; i++)
                {
                    eq = eq && this.chromosome.ElementAt(i).Like(obj.Chromosome.ElementAt(i));
                }
            }
            return eq;
        }


        /// <summary>
        /// Mutates one gene chosen at random.
        /// </summary>
        public void Mutation()
        {
            Rand r = Rand.GetInstance();
            int mutIndex = r.Next(0, chromosome.Count);
            chromosome[mutIndex].Mutation();
        }

        public void Mutation(int index)
        {
            chromosome[index].Mutation();
        }

        /// <summary>
        /// dist goes to Gene.Mutation1 and must be nonzero for interval genes.
        /// </summary>
        public void Mutation1(int dist)
        {
            Rand r = Rand.GetInstance();
            int mutIndex = r.Next(0, chromosome.Count);
            chromosome[mutIndex].Mutation1(dist);
        }
    }
}
