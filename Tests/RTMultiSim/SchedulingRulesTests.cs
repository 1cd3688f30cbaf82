/*
 * Scheduling tests that simulate small periodic task sets for a few ticks and check which task ran
 * where. Task builds a task with a single execution segment. Run feeds the tasks, CPU count, group
 * string, strategies and partitioner through a SimulationModel into a Simulator and runs it. At
 * then reads back one CPU's execution log at one clock, where clock n names the tick that ends at
 * n, so clock 1 is the first tick.
 */
using System;
using System.Collections.Generic;
using global::RTMultiSim;
using global::RTMultiSim.Events;
using global::RTMultiSim.Sim;
using global::RTMultiSim.Tasks;
using global::RTMultiSim.Utils;
using Xunit;

namespace Tests.RTMultiSim
{
    public class SchedulingRulesTests
    {
        static PeriodicTask Task(string id, int c, int d, int t, int phase = 0, int parallel = 1)
        {
            // First holds the execution time c and Second the number of CPUs the segment runs on,
            // which the parallel test relies on.
            var exec = new List<Pair<int, int>> { new Pair<int, int> { First = c, Second = parallel } };
            return new PeriodicTask(id, 0, exec, d, t, phase);
        }

        /// <summary>
        /// Simulates the tasks for time ticks with the model's settings, as the batch run does.
        /// </summary>
        static Simulator Run(string strategies, string groups, int cpus, string partitioner, int time, bool link, params Task[] tasks)
        {
            var sm = new SimulationModel();
            foreach (Task t in tasks) sm.ts.Add(t);
            sm.procNo = cpus;
            sm.SetProcGroups(groups);
            sm.SetStrategies(strategies);
            sm.SetPartitioner(partitioner);
            var sim = new Simulator(sm.strategies, sm.procNo, sm.ts, sm.procGroups, link, sm.partitioner, "t.xml", false, "", false);
            sim.Run(time);
            return sim;
        }

        static string At(Simulator sim, int cpu, int clock)
        {
            Pair<global::RTMultiSim.Processes.Thread, int> e = sim.Cpus[cpu].ExecLogAtTime(clock);
            // A null log entry means the CPU ran nothing at that clock, which the tests read as
            // idle.
            return e == null ? null : e.First.Process.task.ID;
        }

        [Theory]
        // A has the shorter period, B the earlier deadline.
        [InlineData("RM", "A")]
        [InlineData("EDF", "B")]
        public void EachStrategyPicksItsMostUrgentJobFirst(string strategy, string first)
        {
            // Both tasks are released at 0: RM prefers A's period of 5 over 20, and EDF prefers
            // B's deadline of 2 over 5.
            Simulator sim = Run(strategy, "{0}", 1, "Load", 6, false, Task("A", 3, 5, 5), Task("B", 1, 2, 20));
            Assert.Equal(first, At(sim, 0, 1));
        }

        [Fact]
        public void LeastSlackFirstRunsTheJobWithLessLaxityBeforeTheEarlierDeadline()
        {
            // Laxity of A: 4 - 1 = 3, of B: 5 - 3 = 2.
            Simulator sim = Run("LSF", "{0}", 1, "Load", 5, false, Task("A", 1, 4, 20), Task("B", 3, 5, 20));
            Assert.Equal("B", At(sim, 0, 1));
        }

        [Fact]
        public void RateMonotonicPreemptsWhileFifoRunsTheEarlierJobToItsEnd()
        {
            // Under RM, L runs the first tick, S (released at 1, period 10) preempts it for the
            // tick to 2, and L's remaining 3 ticks end at 5. FIFO instead runs L through clock 4
            // and only then S.
            Task[] set = { Task("L", 4, 20, 20), Task("S", 1, 10, 10, phase: 1) };
            Simulator rm = Run("RM", "{0}", 1, "Load", 6, false, set);
            Assert.Equal("S", At(rm, 0, 2));
            Assert.Equal("L", At(rm, 0, 5));
            Simulator fifo = Run("FIFO", "{0}", 1, "Load", 6, false, set);
            Assert.Equal("L", At(fifo, 0, 4));
            Assert.Equal("S", At(fifo, 0, 5));
        }

        [Fact]
        public void AJobIsNotReleasedBeforeItsTasksPhase()
        {
            // Phase 7, period 5: the first job is released at 7 and runs in the tick to 8.
            Simulator sim = Run("RM", "{0}", 1, "Load", 10, false, Task("S", 1, 5, 5, phase: 7));
            Assert.Null(At(sim, 0, 3));
            Assert.Equal("S", At(sim, 0, 8));
        }

        [Fact]
        public void TheChosenPartitionerPlacesTasksOrRefusesTheSet()
        {
            // The affinity partitioner follows the pinned CPU, the load partitioner does not.
            Task pinned = Task("P", 2, 10, 10);
            pinned.CPUAffinity.Add(1);
            // There is one brace group per CPU here, each with its own RM strategy.
            Simulator affinity = Run("RM RM", "{0}{1}", 2, "Affinity", 3, false, pinned);
            Assert.Equal("P", At(affinity, 1, 1));
            Simulator load = Run("RM RM", "{0}{1}", 2, "Load", 3, false, Task("P", 2, 10, 10));
            Assert.Equal("P", At(load, 0, 1));

            // Two tasks of utilisation 0.6 cannot share one CPU, so the default partitioner
            // rejects the set and Run throws.
            Exception e = Assert.Throws<Exception>(() =>
                Run("RM", "{0}", 1, "Default", 3, false, Task("A", 6, 10, 10), Task("B", 6, 10, 10)));
            Assert.Equal("Could not partition task set", e.Message);
        }

        [Theory]
        [InlineData("EDF EDF", 1)]
        // The consumer's group holds no job that can run while it waits.
        [InlineData("LSF LSF", 1)]
        [InlineData("EDF EDF", 2)]
        public void AConsumerWaitsForItsProducersEvents(string strategies, int events)
        {
            Task producer = Task("P", 2, 10, 10), consumer = Task("C", 1, 10, 10);
            producer.CPUAffinity.Add(0);
            consumer.CPUAffinity.Add(1);
            // Each id gets one Event object registered on both sides, so C depends on every event
            // P produces.
            for (int id = 1; id <= events; id++)
            {
                var ev = new Event(id, "d");
                producer.Produce.AddEvent(ev, 2);
                consumer.Consume.AddEvent(ev, 0);
            }
            Simulator sim = Run(strategies, "{0}{1}", 2, "Affinity", 4, false, producer, consumer);
            // P occupies CPU 0 for its 2 ticks, so CPU 1 stays idle until C runs in the tick to 3.
            Assert.Null(At(sim, 1, 1));
            Assert.Null(At(sim, 1, 2));
            Assert.Equal("C", At(sim, 1, 3));
        }

        [Fact]
        public void AParallelSegmentRunsOnTwoCpusAtOnce()
        {
            // Both CPUs form one group, so the segment's two threads can run side by side.
            Simulator sim = Run("EDF", "{0 1}", 2, "Load", 3, false, Task("W", 2, 10, 10, parallel: 2));
            var t0 = sim.Cpus[0].ExecLogAtTime(1).First;
            var t1 = sim.Cpus[1].ExecLogAtTime(1).First;
            Assert.Same(t0.Process, t1.Process);
            Assert.NotEqual(t0.ID, t1.ID);
            // By clock 3 the job is done and CPU 0 is idle.
            Assert.Null(At(sim, 0, 3));
        }

        [Fact]
        public void LinkedGroupsLendAnIdleCpuToTheirPartner()
        {
            Task a = Task("A", 2, 10, 10), b = Task("B", 2, 10, 10);
            a.CPUAffinity.Add(0);
            b.CPUAffinity.Add(0);
            // Apart, both pinned tasks queue on CPU 0: CPU 1 stays idle and B waits until A's 2
            // ticks end.
            Simulator apart = Run("RM RM", "{0}{1}", 2, "Affinity", 5, false, a, b);
            Assert.Null(At(apart, 1, 1));
            Assert.Equal("B", At(apart, 0, 3));
            // Linked, CPU 1 takes B straight away, so both finish by clock 2 and CPU 0 is idle at
            // 3.
            Simulator linked = Run("RM RM", "{0}{1}", 2, "Affinity", 5, true, a, b);
            Assert.Equal("B", At(linked, 1, 1));
            Assert.Equal("A", At(linked, 0, 2));
            Assert.Null(At(linked, 0, 3));
        }
    }
}
