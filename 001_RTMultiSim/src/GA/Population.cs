using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RTMultiSim.Tasks;
using RTMultiSim.Utils;
using RTMultiSim.Transactions;
using RTMultiSim.Schedulers;

namespace RTMultiSim.GA
{
    /// <summary>
    /// Size is the target count. Individuals can hold more or fewer entries between steps.
    /// </summary>
    public class Population
    {
        List<Individual> individuals;
        int populationCount;
        Rand r;

        public List<Individual> Individuals
        {
            get { return individuals; }
        }

        public int Size
        {
            get { return populationCount; }
        }


        public Population(int popCount)
        {
            individuals = new List<Individual>();
            this.populationCount = popCount;
            r = Rand.GetInstance();
        }

        public void Evaluate(TransactionSystemModel sm)
        {
            foreach (Individual i in individuals)
            {
            }
        }

        public void Crossover(double rate)
        {
            // The selection below runs only when the draw is at most rate.
            double gate = this.r.NextDouble();

            if (gate <= rate)
            {
                //selectie
                int count1, count2;
                int selparam = 0;
                Individual toCopy1 = Individuals.OrderBy(x => x.Fitness).First(), toCopy2;
                
            }
        }

        /// <summary>
        /// Each individual is mutated independently with probability rate, one gene each.
        /// </summary>
        public void Mutation(double rate)
        {
            double gate;
            foreach (Individual ind in individuals)
            {
                gate = this.r.NextDouble();
                if(gate <= rate)
                    ind.Mutation();
            }
        }


        public void Mutation1(double rate, int dist)
        {
            double gate;
            foreach (Individual ind in individuals)
            {
                gate = this.r.NextDouble();
                if (gate <= rate)
                    ind.Mutation1(dist);
            }
        }



        public void Crossover()
        {

        }

        public void Mutation()
        {
 
        }

        /// <summary>
        /// Matches by gene content through Individual.Equals, not by reference.
        /// </summary>
        public bool Exists(Individual ind)
        {
            foreach (Individual i in individuals)
            {
                if (i.Equals(ind))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the sorted order back into the same list, so holders of Individuals see the new
        /// order. OrderBy is stable, so equal fitnesses keep their previous order.
        /// </summary>
        public void Sort()
        {
            List<Individual> ind = Individuals.OrderBy(x => x.Fitness).ToList();
            for (int i = 0; i < ind.Count; i++)
                Individuals[i] = ind[i];
        }

        /// <summary>
        /// Keeps the numberOfElements lowest-fitness individuals by removing from the end after
        /// sorting. Zero or a negative count empties the list; a count at or above the current size
        /// removes nothing.
        /// </summary>
        public void SelectionElitist(int numberOfElements)
        {
            Sort();
            int initNo = Individuals.Count;
            while(initNo - numberOfElements > 0){
                Individuals.RemoveAt(initNo-1);
                initNo--;
            } 
        }
        

    }
}
