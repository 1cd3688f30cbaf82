/*
 * Tests for the task-set readers and the transaction deadline split. Each test writes its input
 * text into a fresh temporary folder and reads it through SimulationModel or
 * TransactionSystemModel. It then compares the resulting periodic tasks field by field. Tasks
 * copies the model's set out as PeriodicTask values, and Segments prints each execution segment as
 * time x CPU count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using global::RTMultiSim;
using global::RTMultiSim.GA;
using global::RTMultiSim.Tasks;
using Xunit;

namespace Tests.RTMultiSim
{
    public class TaskFileTests
    {
        static string Write(string name, string text)
        {
            string file = Path.Combine(TempFolder.New("tasks"), name);
            File.WriteAllText(file, text);
            return file;
        }

        static PeriodicTask[] Tasks(SimulationModel sm)
        {
            // The cast throws if a reader stores a task of another kind.
            return Enumerable.Range(0, sm.ts.Size()).Select(i => (PeriodicTask)sm.ts.Get(i)).ToArray();
        }

        static string Segments(Task t)
        {
            return string.Join(" ", t.Execution.Select(p => p.First + "x" + p.Second));
        }

        [Fact]
        public void TheXmlReaderTakesPeriodicAndParallelTasksAndTheFolder()
        {
            string file = Write("set.xml",
                "<Tasks><Task type=\"periodic\" id=\"1\" C=\"2\" T=\"10\" D=\"8\" />" +
                "<Task type=\"parallel\" id=\"2\" C=\"4,2\" P=\"1,3\" T=\"20\" D=\"20\" /></Tasks>");
            var sm = new SimulationModel();
            sm.ReadTasksFromFileXML(file);

            PeriodicTask[] t = Tasks(sm);
            Assert.Equal(new[] { "1", "2" }, t.Select(x => x.ID));
            // The parallel task pairs C and P element by element: 4 ticks on 1 CPU, then 2 ticks
            // on 3 CPUs.
            Assert.Equal(new[] { "2x1", "4x1 2x3" }, t.Select(Segments));
            Assert.Equal(new[] { 10, 20 }, t.Select(x => x.Period));
            Assert.Equal(new[] { 8, 20 }, t.Select(x => x.Deadline));
            Assert.Equal(new[] { 0, 0 }, t.Select(x => x.Phase));
            Assert.Equal(Path.GetDirectoryName(file), sm.directory);
            // Utilisation counts time times CPUs over period: 2/10 = 0.2 for the first task, and
            // (4×1 + 2×3)/20 = 0.5 for the second.
            Assert.Equal(0.2 + 10 / 20.0, t.Sum(x => x.Utilization), 9);

            // With phases set, the reader draws the phases, which here must land in 0 to 9.
            sm.phases = 1;
            sm.ReadTasksFromFileXML(file);
            Assert.All(Tasks(sm), x => Assert.InRange(x.Phase, 0, 9));
        }

        [Fact]
        public void TheCommaReaderDropsLinesThatDoNotParseAndChecksTheUtilisationBound()
        {
            // Four cores and a largest utilisation of 0.5 give a bound of 2.5.
            var sm = new SimulationModel();
            sm.procNo = 4;
            // The header line fails to parse and is dropped, leaving five tasks named by position.
            // Their utilisations total 4 × 0.5 + 0.4 = 2.4, within the bound.
            sm.ReadTasksFromFileCSV(Write("set.txt", "period,exec\n10,5\n10,5\n10,5\n10,5\n10,4\n"));
            PeriodicTask[] t = Tasks(sm);
            Assert.Equal(new[] { "T0", "T1", "T2", "T3", "T4" }, t.Select(x => x.ID));
            Assert.Equal("4x1", Segments(t[4]));
            Assert.All(t, x => Assert.Equal(10, x.Period));
            Assert.All(t, x => Assert.Equal(10, x.Deadline));
            Assert.True(sm.CheckSchedulability());

            // Rereading replaces the set rather than adding to it. A total of 5 × 0.5 = 2.5
            // against the same bound is expected to fail.
            sm.ReadTasksFromFileCSV(Write("set.txt", "10,5\n10,5\n10,5\n10,5\n10,5\n"));
            Assert.Equal(5, sm.ts.Size());
            Assert.False(sm.CheckSchedulability());
        }

        [Fact]
        public void TheScheduleReaderPinsEachTaskToItsProcessor()
        {
            var sm = new SimulationModel();
            // Each P line opens the block for the next processor with its period, each t line adds
            // a task with its phase and execution time, and F ends the input.
            sm.ReadATasksFromFileCSV(Write("sched.txt", "P;T=20:\nt;0;5\nt;2;3\nP;T=40:\nt;1;10\nF\n"));
            PeriodicTask[] t = Tasks(sm);
            Assert.Equal(new[] { "T1", "T2", "T3" }, t.Select(x => x.ID));
            Assert.Equal(new[] { 20, 20, 40 }, t.Select(x => x.Period));
            Assert.Equal(new[] { 20, 20, 40 }, t.Select(x => x.Deadline));
            Assert.Equal(new[] { 0, 2, 1 }, t.Select(x => x.Phase));
            Assert.Equal(new[] { "5x1", "3x1", "10x1" }, t.Select(Segments));
            Assert.Equal(new[] { 0, 0, 1 }, t.Select(x => x.CPUAffinity.Single()));
        }

        [Fact]
        public void EachTransactionsDeadlineIsSplitOverTheTasksOfEachCore()
        {
            // X (2) and Y (3) on core 0 in a transaction of period 10 and deadline 20; Z (4)
            // alone on core 1 in another.
            var tsm = new TransactionSystemModel();
            tsm.ReadTransactionSetFromFile(Write("tr.txt",
                "2\n/\nX,2,0\nY,3,0\nZ,4,1\n/\n;10,20\nX child Y\nY child\n;10,20\nZ child\n"));
            var ind = new Individual();
            // There are two genes per task, in the order X, Y, Z: the first carries the core and
            // the second the value 20.
            foreach (int cpu in new[] { 0, 0, 1 })
            {
                ind.Chromosome.Add(new Gene(cpu, 0, new List<int> { 0, 1 }));
                ind.Chromosome.Add(new Gene(20, 1, new List<int> { 0, 20 }));
            }
            var sm = new SimulationModel();
            sm.procNo = tsm.procNo;
            sm.TasksFromChromosome(ind, tsm);

            sm.ORDERdeadlines(tsm);

            // Z, alone on core 1, keeps its transaction's full deadline of 20, while X and Y share
            // core 0 and get 5 and 14.
            Assert.Equal(new[] { 5, 14, 20 }, Tasks(sm).Select(x => x.Deadline));
        }
    }
}
