/*
 * An individual is an ordered chromosome of genes plus a fitness, where -1 means not yet scored.
 * Copy and CopyGenes build new Gene objects with the same value and type. The domain lists,
 * however, are the same objects as the source's.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RTMultiSim.GA
{
    public partial class Individual
    {
        private List<Gene> _chromosome;
        private double _fitness;

        public List<Gene> Chromosome
        {
            get { return _chromosome; }
            set { _chromosome = value; }
        }
        public double Fitness
        {
            get { return _fitness; }
            set { _fitness = value; }
        }

        public Individual()
        {
            _chromosome = new List<Gene>();
            _fitness = -1;
        }

        public void Mutation()
        {
            Utils.Rand r = Utils.Rand.GetInstance();
            // One gene is chosen uniformly, so an empty chromosome cannot be mutated.
            int ind = r.Next(0, this._chromosome.Count);
            Gene g = _chromosome[ind];
            g.Mutation();
        }

        public void Mutation(int index)
        {
            Gene g = _chromosome[index];
            g.Mutation();
        }

        /// <summary>
        /// The copy starts unscored at -1.
        /// </summary>
        public Individual Copy()
        {
            Individual i = new Individual();
            Gene g;
            foreach (Gene d in this._chromosome)
            {
                g = new Gene(d.Value, d.DomainType, d.Domain);
                i.Chromosome.Add(g);
            }
            return i;
        }
        /// <summary>
        /// Appends copies of genes from p1 up to, but not including, p2 onto the end of i.
        /// </summary>
        public void CopyGenes(Individual i, int p1, int p2)
        {
            Gene g;
            for(int p= p1; p < p2; p++)
            {
                g = new Gene(this.Chromosome[p].Value, this.Chromosome[p].DomainType, this.Chromosome[p].Domain);
                i.Chromosome.Add(g);
            }
        }
        /// <summary>
        /// Genes are compared position by position. ind must have at least as many genes as this
        /// individual.
        /// </summary>
        public bool Like(Individual ind)
        {
            for (int i = 0; i < _chromosome.Count; i++)
            {
                if (!_chromosome[i].Like(ind.Chromosome[i]))
                {
                    return false;
                }
            }
            return true;
        }
        public String ToString()
        {
            String s = "-";
            foreach(Gene g in _chromosome)
            {
                s += g.Value.ToString()+"-";
            }
            return s;
        }
    }
}
