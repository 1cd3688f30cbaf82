/*
 * Drives one simulation run tick by tick, then scores or stores its results. The constructor
 * resets the shared clock and event singletons. It then creates one CPU per index and a
 * ClusteredScheduler over the same process queue that the load generator fills. Each tick of Run
 * releases load, wakes or blocks threads by probing events, lets the scheduler place threads, runs
 * one step on every CPU, reports each outcome back to the scheduler and ticks the clock.
 * ClearExecutedProcesses scores completed processes in genetic mode, writes them out when
 * writeResult is set, and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;
using RTMultiSim.Schedulers;
using RTMultiSim.Strategies;
using RTMultiSim.Utils;

namespace RTMultiSim.Sim
{
    public class Simulator
    {
        private GlobalClock clock;
        private GlobalEvents events;
        private IScheduler sched;
        private List<CPU> cpus;
        private List<IStrategy> strategy;
        private ProcessQueue queue;
        private ThreadQueue blocked;
        private TaskSet tasks;
        private int SimulationTime;
        private List<List<int>> groups;
        private bool linkGroups;
        private String filename;
        private int SimID;
        private String Description;
        /// <summary>
        /// Never reset, so it grows on every ClearExecutedProcesses call in genetic mode; in that
        /// mode Run makes that call only once, after its loop.
        /// </summary>
        private double fitness;
        private bool writeResult;
        private bool isGenetic;

        public ProcessQueue ExecutedProcesses { get; set; }

        public List<CPU> Cpus 
        {
            get { return cpus; }
        }

        public double Fitness
        {
            get { return fitness; }
        }

        public Simulator(List<IStrategy> s, int ncpus, TaskSet ts, List< List <int> > groups, bool linkGroups, IPartitioner part, string filename, bool writeResult, string descr, bool genetic) 
        {
            this.writeResult = writeResult;
            this.isGenetic = genetic;
            this.SimID = 0;
            this.fitness = 0.0;
            String xmlName = filename.Split('\\').Last();
            xmlName = xmlName.Replace(".xml", "");
            this.Description = descr;                
            if (descr == "") 
            {
                // With an empty description the label comes from the inputs: a path ending in
                // a.xml with 5 tasks, 2 CPUs and 3 groups gives a_5Tasks+2CPUs+3Clusters+ followed
                // by the first strategy's type name.
                this.Description = xmlName + "_" + ts.Size().ToString() + "Tasks+" + ncpus.ToString() + "CPUs+" + groups.Count.ToString() + "Clusters+" + s[0].GetType().ToString();
            }
            this.cpus = new List<CPU>();
            strategy = s;
            for (int i = 0; i < ncpus; i++)
            {
                this.cpus.Add(new CPU(i));
            }
            this.tasks = ts;
            // The clock and event store are process-wide singletons, so building a Simulator
            // restarts time at 0 for every holder of the clock, including an earlier Simulator.
            GlobalClock.Reset();
            this.clock = GlobalClock.getInstance();
            GlobalEvents.Reset();
            this.events = GlobalEvents.getInstance();
            this.queue = new ProcessQueue();
            this.blocked = new ThreadQueue();
            this.groups = groups;
            this.ExecutedProcesses = new ProcessQueue();
            this.linkGroups = linkGroups;
            this.filename = filename;

            
            try
            {
                this.sched = new ClusteredScheduler(this.queue, part, this.strategy,ncpus, groups, tasks, linkGroups);
            }catch(Exception e)
            {
                throw e;
            }
        }
       
        public void Run(int time)
        {
            SimulationTime = time;
            LoadGenerator load = new LoadGenerator(queue, tasks);
            ThreadQueue scheduledThreads = null;
            

            // Runs until the shared clock equals time, so time is an absolute tick count measured
            // from the reset done in the constructor.
            while (time != clock.GetTime())
            {
                
                // Outside genetic mode the completed list is flushed once it reaches 1000 entries;
                // genetic mode keeps every completed process so fitness is computed over all of
                // them.
                if (!isGenetic)
                {
                    if (ExecutedProcesses.Count >= 1000)
                    {
                        ClearExecutedProcesses();
                        
                    }
                }
                
                load.Generate(clock.GetTime());

                
                Thread t;
                if (blocked.Count > 0)
                {
                    // OrderBy buffers the sequence before yielding, so removing from blocked
                    // inside the loop does not disturb enumeration; threads are woken in ascending
                    // Priority order.
                    foreach (Thread th in blocked.OrderBy(x => x.Priority))
                    {
                        t = th;
                        if (events.Probe(t.Consume.GetEventsForNow(t.Executed)) >= 1)
                        {
                            blocked.Remove(t); 
                            t.State.SetReady();
                            // A thread that had not run yet has its process release time moved to
                            // this tick.
                            if (t.Executed == 0)
                            {
                                t.Process.ReleaseTime = clock.GetTime(); 
                            }
                        }
                    }
                }

                int i;

                // Each event the first thread consumes is checked; if events are missing it is
                // blocked and added to blocked once.
                foreach (Process p in queue)
                {
                    if (p.CurrentThreads[0].Consume.Size() > 0)
                        for (i=0;i<p.CurrentThreads[0].Consume.Size();i++){
                            if (!p.CurrentThreads[0].State.IsBlocked() && events.Probe(p.CurrentThreads[0].Consume.GetEventsForNow(0)) < 1)
                            {
                                p.CurrentThreads[0].State.SetBlocked();
                                blocked.Add(p.CurrentThreads[0]);
                            }
                        }
                }

                sched.Schedule();

		        // ReSchedule is an extra pass made only when groups are linked.
		        if (linkGroups) {
                        sched.ReSchedule();
                }


                
                foreach (CPU cpu in cpus) 
                {
                    // A CPU with ExecutedCsw set keeps running its current thread; otherwise it
                    // takes the head of the list the scheduler holds for its CPUID, or idles when
                    // that list is empty.
                    if (cpu.ExecutedCsw) 
                    {
                        cpu.Execute();
                        // Each outcome is routed back: a blocked thread goes to blocked, a
                        // completed process is recorded and removed from the scheduler, and a
                        // finished thread of an unfinished process is descheduled.
                        if (cpu.ExecutingThread.State.IsBlocked()) 
                        {
                            blocked.Add(cpu.ExecutingThread);
                        }
                        else
                        {
                            if (cpu.ExecutingThread.Process.State.IsCompleted()) {
                                ExecutedProcesses.Add(cpu.ExecutingThread.Process);
                                // Processes of the CSw task are recorded as executed but are not
                                // removed from the scheduler.
                                if(cpu.ExecutingThread.Process.task.ID.CompareTo("CSw")!=0)
                                sched.Remove(cpu.ExecutingThread.Process, cpu.CPUID);
                            }
                            else {
                                if (cpu.ExecutingThread.State.IsCompleted()) {
                                    sched.Deschedule(cpu.ExecutingThread.Process, cpu.CPUID);
                                }
                            }
                        }
                    } else {
                            scheduledThreads = sched.GetThreadToExecute(cpu.CPUID);
                            if (scheduledThreads.Count == 0) 
                            {
                                cpu.Idle();
                            }
                            else 
                            {
                                t = scheduledThreads[0];
                                
                                cpu.ExecutingThread = t;
                                cpu.Execute();

                                if (cpu.ExecutingThread.State.IsBlocked()) 
                                {
                                    blocked.Add(cpu.ExecutingThread);
                                }
                                else
                                {
                                    if (cpu.ExecutingThread.Process.State.IsCompleted()) {
                                        ExecutedProcesses.Add(cpu.ExecutingThread.Process);
                                        if(cpu.ExecutingThread.Process.task.ID.CompareTo("CSw")!=0)
                                        sched.Remove(cpu.ExecutingThread.Process, cpu.CPUID);
                                         
                                    }
                                    else {
                                        if (cpu.ExecutingThread.State.IsCompleted()) {
                                            sched.Deschedule(cpu.ExecutingThread.Process, cpu.CPUID);
                                        }
                                    }
                                }
                            
                            }
                    }
                }
                clock.Tick();
               

            }
            // Final flush, made when the clock equals SimulationTime, which is the only point at
            // which the genetic fitness is written to the simulation row.
            this.ClearExecutedProcesses();
        }

        public void ClearExecutedProcesses()
        {
            Process proc;
            double cDeadline = 0.0;
            double cUtil = 0.0;
            double AvUtil = 0.0;

            if (isGenetic)
            {
                for (int i = 0; i < tasks.Size(); i++)
                {
                    AvUtil += tasks.Get(i).Utilization;
                }

                // AvUtil is the ideal per-CPU share of the total task utilization.
                AvUtil = AvUtil / this.cpus.Count;

                foreach (double d in ((ClusteredScheduler)sched).GetUtilization())
                {
                    // Each value adds its distance from that share times 100: a total of 1.2 on 2
                    // CPUs gives 0.6, and values 0.8 and 0.4 add 20 each.
                    cUtil += Math.Abs(d - AvUtil) * 100;
                }



                for (int i = 0; i < tasks.Size(); i++)
                {
                    Task t = this.tasks.Get(i);
                    try
                    {
                            // Each task is scored by its worst completed instance, the one with
                            // the largest ResponseTime minus Deadline; First throws when none
                            // completed, and the empty catch then skips that task.
                            proc = ExecutedProcesses.Where(x => x.task.ID.CompareTo(t.ID) == 0).OrderByDescending(x => x.ResponseTime - x.Deadline).First();
                            // Tasks that produce nothing use absolute lateness weighted by 1000,
                            // so completing 3 ticks past the absolute deadline adds 8000;
                            // producing tasks add 2 to the power of their relative lateness
                            // straight to fitness.
                            if (t.Produce.Size() == 0)
                            {
                                if (proc.CompletedTime - proc.AbsoluteDeadline > 0)
                                {
                                    cDeadline += Math.Pow(2, proc.CompletedTime - proc.AbsoluteDeadline) * 1000;
                                }
                            }
                            else
                            {
                                if (proc.ResponseTime - proc.Deadline > 0)
                                {
                                    fitness += Math.Pow(2, proc.ResponseTime - proc.Deadline);
                                }
                            }
                    }
                    catch
                    {
                    }

                }

                fitness = fitness + cUtil + cDeadline;
                if (((ClusteredScheduler)sched).ScheduledProcesses() > 0)
                {
                    // Processes still held by the scheduler add 2^N*10000, e.g. 3 left add 80000.
                    fitness = fitness + Math.Pow(2, ((ClusteredScheduler)sched).ScheduledProcesses()) * 10000;
                }

            }

            if (writeResult)
            {
                SimulationDA da = new SimulationDA();
                // The first write inserts the simulation row and keeps its id, so later flushes
                // append to the same row.
                if (SimID == 0)
                {
                    SimID = da.InsertSimulation(Description);
                }
                if (isGenetic)
                {
                    if (clock.GetTime() == SimulationTime)
                    {
                        da.UpdateSimulation(this.SimID, fitness);
                    }
                }
                //clear list of ended Processes && save execution result
                foreach (Process p in ExecutedProcesses)
                {
                    da.InsertProcess(p, SimID);
                    foreach (Thread t in p.ExecutedThreads)
                    {
                        da.InsertThread(t, SimID);
                    }

                }
            }
            // Cleared whether or not anything was written, so each flush handles only processes
            // completed since the last one.
            this.ExecutedProcesses.Clear();



        }

    }
}
