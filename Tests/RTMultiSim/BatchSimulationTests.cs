/*
 * Runs one batch simulation from start to finish through the joined models and checks what it
 * writes to the results database. Two task sets and a non-XML file go into a fresh folder. Locking
 * the model with Type 0 after loading one of them is expected to simulate both XML files and
 * nothing else. The test then reads back the simulation, process and thread rows of each run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using global::RTMultiSim;
using Xunit;

namespace Tests.RTMultiSim
{
    public class BatchSimulationTests
    {
        [Fact]
        public void LockingTheModelSimulatesEveryXmlFileOfTheFolderIntoTheDatabase()
        {
            string dir = TempFolder.New("batch");
            File.WriteAllText(Path.Combine(dir, "a.xml"),
                "<Tasks><Task type=\"periodic\" id=\"1\" C=\"2\" T=\"5\" D=\"5\" />" +
                "<Task type=\"periodic\" id=\"2\" C=\"3\" T=\"10\" D=\"10\" /></Tasks>");
            File.WriteAllText(Path.Combine(dir, "b.xml"),
                "<Tasks><Task type=\"periodic\" id=\"1\" C=\"4\" T=\"10\" D=\"10\" /></Tasks>");
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not a task set");

            // Joined as Program.Main joins them.
            SimulationModel sm = new SimulationModel();
            TransactionSystemModel tsm = new TransactionSystemModel();
            GAStarter gaStarter = new GAStarter(sm, tsm);
            new SimulationStarter(sm, gaStarter);

            sm.ReadTasksFromFileXML(Path.Combine(dir, "a.xml"));
            sm.procNo = 1;
            sm.SetProcGroups("{0}");
            sm.SetStrategies("RM");
            sm.SetPartitioner("Load");
            sm.writeResults = true;
            sm.simTime = 10;
            var done = new ManualResetEventSlim();
            // Subscribed before Lock, so the end of the run, raised on the worker thread, cannot
            // happen before the handler is in place; the wait gives the run up to 60 seconds.
            sm.Unlocked += (s, e) => done.Set();
            sm.Type = 0;
            sm.Lock();
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));

            // The pattern matches descriptions that start with the folder path, so only this run's
            // rows are found; ordering by description puts a.xml before b.xml, and notes.txt adds
            // no row.
            var sims = Results.Query("SELECT id, description FROM simulation WHERE description LIKE @p0 ORDER BY description",
                dir + "%");
            Assert.Equal(2, sims.Count);
            Assert.Contains("a_2Tasks+1CPUs+1Clusters+RTMultiSim.Strategies.RMmp", (string)sims[0][1]);
            // RM on one CPU: task 1 runs 0-2 and 5-7, task 2 runs 2-5.
            var a = Results.Query("SELECT task_id, release_time, response_time FROM process WHERE sim_id = @p0 ORDER BY process_id",
                sims[0][0]).Select(r => r[0] + "@" + r[1] + ":" + r[2]);
            Assert.Equal(new[] { "1@0:2", "2@0:5", "1@5:2" }, a);
            var b = Results.Query("SELECT task_id, response_time FROM process WHERE sim_id = @p0", sims[1][0]);
            Assert.Equal("1", b.Single()[0]);
            // b.xml's only task runs alone on CPU 0, so its response time and its thread's CPU
            // time both equal its execution time, 4.
            Assert.Equal(4, b.Single()[1]);
            var threads = Results.Query("SELECT cpu_time, cpus FROM thread WHERE sim_id = @p0", sims[1][0]);
            Assert.Equal(4, threads.Single()[0]);
            Assert.Equal("0", threads.Single()[1]);
        }
    }
}
