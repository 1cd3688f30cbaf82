/*
 * Orders individuals by fitness, with lower fitness first, and adds to Individual a settable
 * population reference, a fitness reset, gene-by-gene equality and a mutation of one gene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Utils;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;
using RTMultiSim.Transactions;

namespace RTMultiSim.GA
{
    class FitnessComparison : IComparer<Individual>
    {
        /// <summary>
        /// Ascending order: a fitness of 3 sorts before 5, so a sort with this comparer puts the
        /// lowest fitness first.
        /// </summary>
        public int Compare(Individual a, Individual b)
        {
            return a.Fitness.CompareTo(b.Fitness);
        }
    }

    public partial class Individual
    {
        private Population _systemState;

        public Population systemState
        {
            get { return _systemState; }
            set { _systemState = value; }
        }

        public void Reset(){
            _fitness = 0;
        }

        public bool Equals(Individual obj)
        {
            if (this == obj)
                return true;

            bool eq; 

            // Chromosomes of different lengths are unequal; otherwise the loop stops at the first
            // gene that is not Like its counterpart.
            eq = this.Chromosome.Count == obj.Chromosome.Count;
            if (eq)
            {
                eq = true;
                for (int i = 0; eq && i < _chromosome.Count; i++)
                {
                    eq = eq && this._chromosome.ElementAt(i).Like(obj.Chromosome.ElementAt(i));
                }
            }
            return eq;
        }


        public void Mutation1(int dist)
        {
            Rand r = Rand.GetInstance();
            // Only the gene at this drawn index receives dist; the others are left unchanged.
            int mutIndex = r.Next(0, _chromosome.Count);
            _chromosome[mutIndex].Mutation1(dist);
        }
    }
}
