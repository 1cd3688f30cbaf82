/*
 * Tests the genetic search over transaction sets, both end to end and one piece at a time. The
 * end-to-end tests write a transaction file into a fresh folder, load it, lock the transaction
 * model through Search, and read back the generation log and the results database. The other tests
 * build populations or chromosomes by hand to check seeding, file parsing, crossover, elitist
 * selection and the conversion of a chromosome into simulated tasks. A fitness of -1 marks an
 * individual that has not been scored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using global::RTMultiSim;
using global::RTMultiSim.GA;
using global::RTMultiSim.Tasks;
using Xunit;

namespace Tests.RTMultiSim
{
    public class GeneticSearchTests
    {
        // Two CPUs; tasks id,exec,cpus; transactions ;period,deadline with their nodes.
        const string TransactionFile =
            "2\n/\nA,2,0,1\nB,3,0,1\nC,2,0,1\nD,1,0,1\n/\n;20,20\nA child B\nB child\n;40,40\nC child D\nD child\n/\nend\n";

        /// <summary>
        /// Writes the text as transactions.txt in dir and reads it into a fresh model.
        /// </summary>
        static TransactionSystemModel Load(string dir, string text = TransactionFile)
        {
            string file = Path.Combine(dir, "transactions.txt");
            File.WriteAllText(file, text);
            var tsm = new TransactionSystemModel();
            tsm.ReadTransactionSetFromFile(file);
            return tsm;
        }

        /// <summary>
        /// Locks the transaction model as the window does, on two CPUs in groups {0}{1} with the
        /// affinity partitioner, and waits in dir for the search to end. Each failed simulation
        /// shows its error in a message box, closed here.
        /// </summary>
        static GAStarter Search(string dir, TransactionSystemModel tsm, int size, int iterations, string strategies)
        {
            var sm = new SimulationModel();
            var gaStarter = new GAStarter(sm, tsm);
            new SimulationStarter(sm, gaStarter);
            gaStarter.PopulationSize = size;
            gaStarter.Iterations = iterations;
            sm.procNo = 2;
            sm.SetProcGroups("{0}{1}");
            sm.SetStrategies(strategies);
            sm.SetPartitioner("Affinity");
            var done = new ManualResetEventSlim();
            tsm.Unlocked += (s, e) => done.Set();

            // The search writes its resultGA log into the current folder, so the current folder is
            // switched to dir for the run and restored in finally, even when an assertion fails.
            string old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                tsm.Lock();
                // Polls every 100 ms and fails after two minutes. Meanwhile each open form is
                // closed through BeginInvoke on the thread that owns it, working from a ToArray
                // snapshot because closing changes Application.OpenForms.
                for (int waited = 0; !done.Wait(100); waited += 100)
                {
                    Assert.True(waited < 120000);
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                        box.BeginInvoke(new Action(box.Close));
                }
            }
            finally
            {
                Environment.CurrentDirectory = old;
            }
            Assert.False(sm.IsLocked());
            return gaStarter;
        }

        [Fact]
        public void LockingTheTransactionModelRunsEveryGenerationLogsThemAndStoresTheBest()
        {
            string dir = TempFolder.New("ga");
            TransactionSystemModel tsm = Load(dir);
            GAStarter gaStarter = Search(dir, tsm, 6, 3, "EDF EDF");

            // 2 is the CPU count given on the file's first line.
            Assert.Equal(2, tsm.procNo);
            Assert.Equal(6, gaStarter.GA.P.Individuals.Count);
            // One log line per generation, counting the remaining iterations down from 3 to 1.
            string[] log = File.ReadAllLines(Directory.GetFiles(dir, "resultGA*.txt").Single());
            Assert.Equal(new[] { "Iteratii ramase 3:", "Iteratii ramase 2:", "Iteratii ramase 1:" },
                log.Where(l => l.StartsWith("Iteratii")));
            int final = Array.IndexOf(log, "Rezultat final:");
            // Eight genes (CPU and deadline of four nodes), then the fitness.
            double[] fitness = log.Skip(final + 1).Take(6).Select(l => double.Parse(l.Split('-').Last())).ToArray();
            // Nine fields per line also shows that no fitness is negative, because a minus sign
            // would split off an extra field.
            Assert.All(log.Skip(final + 1).Take(6), l => Assert.Equal(9, l.Split('-').Length));
            // The final population is logged from the lowest fitness up.
            Assert.Equal(fitness.OrderBy(f => f), fitness);
            Assert.All(fitness, f => Assert.True(f >= 0));

            Individual best = gaStarter.GA.P.Individuals.OrderBy(x => x.Fitness).First();
            Assert.True(best.Fitness < 100);
            // The newest row with the best individual's description must hold the same fitness, to
            // six decimals.
            var row = Results.Query("SELECT fitness FROM simulation WHERE description = @p0 ORDER BY id DESC", best.ToString());
            Assert.Equal(best.Fitness, (double)row.First()[0], 6);
        }

        [Fact]
        public void AnIndividualWhoseSimulationFailsIsNeverTakenAsTheBest()
        {
            // The file allows A on CPU 2, which the two simulated CPUs lack: an individual that
            // puts A there cannot be partitioned and its simulation fails. The seeded ones put
            // it on CPU 0.
            string dir = TempFolder.New("ga");
            TransactionSystemModel tsm = Load(dir, "3\n/\nA,2,0,2\n/\n;20,20\nA child\n/\nend\n");
            // COALESCE gives 0 on an empty table, so id > lastId selects only rows written after
            // this point.
            object lastId = Results.Query("SELECT COALESCE(MAX(id), 0) FROM simulation")[0][0];
            GAStarter gaStarter = Search(dir, tsm, 12, 0, "RM RM");

            // Keeping only fitness 0 or above drops the individuals whose simulation failed; the
            // best of the rest must have exactly one row from this run.
            Individual best = gaStarter.GA.P.Individuals.Where(x => x.Fitness >= 0).OrderBy(x => x.Fitness).First();
            var row = Results.Query("SELECT fitness FROM simulation WHERE description = @p0 AND id > @p1", best.ToString(), lastId);
            Assert.Equal(best.Fitness, (double)Assert.Single(row)[0], 6);
        }

        [Fact]
        public void TheSecondSeededIndividualMovesATaskOffACpuItWouldOverload()
        {
            // Loads 0.6, 0.3 and 0.6, each allowed on both CPUs: round robin gives CPUs 0, 1, 0,
            // but CPU 0 already holds 0.6, so the third task goes to CPU 1.
            TransactionSystemModel tsm = Load(TempFolder.New("ga"),
                "2\n/\nA,6,0,1\nB,3,0,1\nC,6,0,1\n/\n;10,10\nA child\n;10,10\nB child\n;10,10\nC child\n/\nend\n");
            // Even chromosome positions hold the CPU genes. The first individual shows plain round
            // robin; the second moves C, because C on CPU 0 would bring that CPU to 0.6 + 0.6 =
            // 1.2.
            var ga = new GeneticAlg(tsm, 2, 0.8, 0.1, 1);
            Assert.Equal(new[] { 0, 1, 0 }, ga.P.Individuals[0].Chromosome.Where((g, i) => i % 2 == 0).Select(g => g.Value));
            Assert.Equal(new[] { 0, 1, 1 }, ga.P.Individuals[1].Chromosome.Where((g, i) => i % 2 == 0).Select(g => g.Value));
        }

        [Fact]
        public void ANodeLineNamingNoTaskLeavesThePreviousNodeAlone()
        {
            TransactionSystemModel tsm = Load(TempFolder.New("ga"),
                "2\n/\nA,2,0,1\nB,3,0,1\n/\n;20,20\nA child B\nX child A\nB child\n/\nend\n");
            // The X line adds no node, so only A and B remain, and A, at node 0, still has B as
            // its only child.
            Assert.Equal(2, tsm.ts.Get(0).Size());
            Assert.Equal(new[] { "B" }, tsm.ts.Get(0).GetNode(0).Children().Select(t => t.ID));
        }

        /// <summary>
        /// Builds an individual with one gene per value, each gene made like the deadline genes of
        /// the chromosome test, with the list 0, 100.
        /// </summary>
        static Individual WithGenes(params int[] values)
        {
            var ind = new Individual();
            foreach (int v in values)
                ind.Chromosome.Add(new Gene(v, 1, new List<int> { 0, 100 }));
            return ind;
        }

        [Fact]
        public void CrossoverMakesTwoUnscoredChildrenFromTheBestAndAnotherScoredParentAroundACut()
        {
            var p = new Population(4);
            Individual best = WithGenes(1, 2, 3, 4, 5), other = WithGenes(11, 12, 13, 14, 15);
            best.Fitness = 1;
            other.Fitness = 7;
            p.Individuals.Add(other);
            p.Individuals.Add(best);
            p.Individuals.Add(WithGenes(50, 50, 50, 50, 50)); // unscored, never a parent

            // With 1.0 the test expects exactly one pair of children, appended at indexes 3 and 4.
            p.Crossover(1.0);

            Assert.Equal(5, p.Individuals.Count);
            int[] c1 = p.Individuals[3].Chromosome.Select(g => g.Value).ToArray();
            int[] c2 = p.Individuals[4].Chromosome.Select(g => g.Value).ToArray();
            Assert.Equal(-1, p.Individuals[3].Fitness);
            Assert.Equal(-1, p.Individuals[4].Fitness);
            // Values below 10 come from best, so cut is where c1 switches parent, and a range of 1
            // to 4 keeps at least one gene from each parent. With cut 2, c1 is 1 2 13 14 15 and c2
            // is 11 12 3 4 5.
            int cut = c1.TakeWhile(v => v < 10).Count();
            Assert.InRange(cut, 1, 4);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }.Take(cut).Concat(new[] { 11, 12, 13, 14, 15 }.Skip(cut)), c1);
            Assert.Equal(new[] { 11, 12, 13, 14, 15 }.Take(cut).Concat(new[] { 1, 2, 3, 4, 5 }.Skip(cut)), c2);
        }

        [Fact]
        public void ElitistSelectionKeepsTheLowestFitnessBesideTheUnscored()
        {
            var p = new Population(4);
            foreach (double f in new double[] { 5, -1, 1, 9, -1, 3 })
            {
                Individual i = WithGenes(1);
                i.Fitness = f;
                p.Individuals.Add(i);
            }
            // Of the scored 5, 1, 9 and 3, the lowest two, 1 and 3, stay along with both -1
            // individuals; the unscored come first, then rising fitness.
            p.SelectionElitist(2);
            Assert.Equal(new double[] { -1, -1, 1, 3 }, p.Individuals.Select(x => x.Fitness));
        }

        [Fact]
        public void AChromosomeBecomesPinnedTasksWithItsDeadlinesAndAnEventFromParentToChild()
        {
            var sm = new SimulationModel();
            TransactionSystemModel tsm = Load(TempFolder.New("ga"));
            // CPU and deadline genes of A, B (first transaction), C, D (second).
            var ind = new Individual();
            // A goes to CPU 1 with deadline 5, B to CPU 0 with 17, C to CPU 0 with 30, and D to
            // CPU 1 with 39.
            int[] values = { 1, 5, 0, 17, 0, 30, 1, 39 };
            for (int i = 0; i < values.Length; i++)
                ind.Chromosome.Add(i % 2 == 0 ? new Gene(values[i], 0, new List<int> { 0, 1 }) : new Gene(values[i], 1, new List<int> { 0, 100 }));

            sm.TasksFromChromosome(ind, tsm);

            Assert.Equal(4, sm.ts.Size());
            var tasks = Enumerable.Range(0, 4).Select(i => (PeriodicTask)sm.ts.Get(i)).ToArray();
            Assert.Equal(new[] { "A", "B", "C", "D" }, tasks.Select(t => t.ID));
            Assert.Equal(new[] { 1, 0, 0, 1 }, tasks.Select(t => t.CPUAffinity.Single()));
            Assert.Equal(new[] { 5, 17, 30, 39 }, tasks.Select(t => t.Deadline));
            // Period and end-to-end deadline both come from the task's transaction: 20 for A and
            // B, 40 for C and D.
            Assert.Equal(new[] { 20, 20, 40, 40 }, tasks.Select(t => t.Period));
            Assert.Equal(new[] { 20, 20, 40, 40 }, tasks.Select(t => t.EndToEndDeadline));
            // A produces at the end of its execution what B consumes at its start.
            Assert.Equal(2, tasks[0].Produce.Get(0).First);
            Assert.Equal(0, tasks[1].Consume.Get(0).First);
            Assert.True(tasks[0].Produce.Get(0).Second.TheSame(tasks[1].Consume.Get(0).Second));
            // A has no parent and D has no child, so A consumes nothing and D produces nothing; D
            // still consumes the event from C.
            Assert.Equal(0, tasks[0].Consume.Size());
            Assert.Equal(0, tasks[3].Produce.Size());
            Assert.Equal(1, tasks[3].Consume.Size());
        }
    }
}
