using System;
using RTMultiSim.GA;

namespace RTMultiSim
{
    /// <summary>
    /// Runs the genetic search over the transaction model: locking the transaction model starts
    /// it, each end of a simulation run moves it on one generation, and the search unlocks the
    /// transaction model when its iterations are done.
    /// </summary>
    public class GAStarter
    {
        SimulationModel sm;
        TransactionSystemModel tsm;
        GeneticAlg ga;
        bool running;

        public int PopulationSize = 20;
        public double Crossover = 0.8;
        public double Mutation = 0.1;
        public int Iterations = 10;

        public GAStarter(SimulationModel sm, TransactionSystemModel tsm)
        {
            this.sm = sm;
            this.tsm = tsm;
            this.tsm.Locked += new LockedEventHandler(StartGA);
            this.tsm.Unlocked += new UnlockedEventHandler(EndGA);
            this.sm.Unlocked += new UnlockedEventHandler(NextGeneration);
        }

        public GeneticAlg GA
        {
            get { return ga; }
        }

        public TransactionSystemModel TSM
        {
            get { return tsm; }
        }

        private void StartGA(object sender, EventArgs e)
        {
            if (running)
            {
                return;
            }
            running = true;
            ga = new GeneticAlg(tsm, PopulationSize, Crossover, Mutation, Iterations);
            sm.Type = 1;
            ga.ComputeFirst(sm);
        }

        private void NextGeneration(object sender, EventArgs e)
        {
            if (running)
            {
                ga.Compute(sm);
            }
        }

        private void EndGA(object sender, EventArgs e)
        {
            running = false;
            sm.Type = 0;
        }
    }
}
