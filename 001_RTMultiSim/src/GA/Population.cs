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

        /// <summary>
        /// Crosses the best scored individual with another scored one, chosen at random, around a
        /// random cut point, and adds the two unscored children.
        /// </summary>
        public void Crossover(double rate)
        {
            // The selection below runs only when the draw is at most rate.
            double gate = this.r.NextDouble();

            if (gate <= rate)
            {
                //selectie
                int count1, count2;
                int selparam = 0;
                List<Individual> scored = Individuals.Where(x => x.Fitness >= 0).OrderBy(x => x.Fitness).ToList();
                Individual toCopy1 = scored.First(), toCopy2;
                count1 = scored.Count;
                if (count1 > 1)
                    selparam = r.Next(1, count1);
                toCopy2 = scored[selparam];

                // Genes before the cut come from one parent and the rest from the other.
                count2 = toCopy1.Chromosome.Count;
                int cut = r.Next(1, count2);
                Individual child1 = new Individual(), child2 = new Individual();
                toCopy1.CopyGenes(child1, 0, cut);
                toCopy2.CopyGenes(child1, cut, count2);
                toCopy2.CopyGenes(child2, 0, cut);
                toCopy1.CopyGenes(child2, cut, count2);
                Individuals.Add(child1);
                Individuals.Add(child2);
            }
        }

        /// <summary>
        /// Each individual is mutated independently with probability rate, one gene each, and is
        /// unscored again so that the next simulation pass scores its new genes.
        /// </summary>
        public void Mutation(double rate)
        {
            double gate;
            foreach (Individual ind in individuals)
            {
                gate = this.r.NextDouble();
                if(gate <= rate)
                {
                    ind.Mutation();
                    ind.Fitness = -1;
                }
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
        /// Keeps the numberOfElements lowest-fitness scored individuals, and every unscored one, by
        /// removing from the end after sorting (unscored ones, at -1, sort first).
        /// </summary>
        public void SelectionElitist(int numberOfElements)
        {
            Sort();
            int initNo = Individuals.Count;
            int scored = Individuals.Count(x => x.Fitness >= 0);
            while(scored - numberOfElements > 0){
                Individuals.RemoveAt(initNo-1);
                initNo--;
                scored--;
            } 
        }
        

    }
}
