using System;
using System.Collections.Generic;
using RTMultiSim.Processes;
using RTMultiSim.Tasks;
using RTMultiSim.Utils;

namespace RTMultiSim.Sim
{
    /// <summary>
    /// A CPU in the system
    /// </summary>
    public class CPU
    {
        //Internal clock
        private int clock;

        //Thread being executed by this CPU
        protected Thread executingThread;

        //CPU ID
        public int CPUID {get;set;}

        //Enable context switch simulation
        private bool enableCS;

        //Flag for context switch
        private bool isContextSwitch;
        //Index for assigning CSw ids
        private int cswIndex;
        //Flag to tell if CSw has executed
        protected bool executedCsw;
        //Process waiting for CSw to finish
        private Thread waitingThread;

        /// <summary>
        /// CPU constructor
        /// </summary>
        /// <param name="id">ID for this CPU</param>
        public CPU(int id)
        {
            clock = 0;
            CPUID = id;
            executingThread = null;
            enableCS = false;
            isContextSwitch = false;
            cswIndex = -1;
            executedCsw = false;

            _execLog = new List<Pair<Thread,int>>();
        }

        public bool ExecutedCsw
        {
            get { return executedCsw;}
        }

        /// <summary>
        /// Set a thread as the one to be executed by this CPU, if different it preemps it, 
        /// and sets the one passed in the parameter as the currently executing one
        /// </summary>
        public Thread ExecutingThread
        {
            get { return executingThread; }
            // Setting a different, unfinished thread preempts the current one; with context
            // switching on, a one-tick CSw thread runs first and the requested thread waits in
            // waitingThread.
            set
            {
                //in boot time no thread is being executed
                if (executingThread == null)
                    executingThread = value;
                else
                {
                    //Preemption and Context Switch
                    if (!executingThread.State.IsCompleted() &&
                        (executingThread.Process.ID != value.Process.ID || executingThread.ID != value.ID))
                    {
                        if (enableCS)
                        {
                            Preempt();

                            isContextSwitch = true;

                            //Create CSw thread
                            Task t = new Task();
                            t.ID = "CSw";
                            // CSw processes get negative ids counting down from -1, so they never
                            // collide with ids of real processes.
                            Process p = new Process(cswIndex,t,clock);
                            cswIndex--;
                            // The CSw thread is one unit long, so the switch costs exactly one
                            // clock tick.
                            Thread th = new Thread(0, 1, clock, p);
                            p.CurrentThreads.Add(th);
                            
                            //Set process to be executed after CSw
                            waitingThread = value;
                            executingThread = th;

                        }
                        else
                        {
                            Preempt();
                            executingThread = value;
                        }
                    }
                    else
                        executingThread = value;
                }
            }
        }

        /// <summary>
        /// Preempt the executing thread by this CPU
        /// </summary>
        protected void Preempt()
        {
            executingThread.Preempted();
        }

        /// <summary>
        /// Simulate a single executing clock return
        /// </summary>
        public void Execute()
        {
            // The clock advances before execution, so the first executed tick is time 1, not 0.
            Tick();

            //Execute Context Switch
            if (isContextSwitch && enableCS)
            {
                // The CSw tick runs here; executedCsw stays set so the next Execute call swaps in
                // the waiting thread.
                isContextSwitch = false;
                executedCsw = true;
                executingThread.Execute(CPUID, clock);
            }
            else
            {
                //Ends context switch on last clock
                if (executedCsw)
                {
                    // On the tick after the switch the waiting thread takes over and runs in that
                    // same tick, so the switch delays it by exactly one tick.
                    executedCsw = false;
                    executingThread = waitingThread;
                    waitingThread = null;
                }
                executingThread.Execute(CPUID, clock);
            }
            // The log records which thread ran at each clock.
            Pair<Thread, int> entry = new Pair<Thread, int>();
            entry.First = executingThread;
            entry.Second = clock;
            _execLog.Add(entry);
        }
        /// <summary>
        /// Simulate a single no executing clock return
        /// </summary>
        public void Idle()
        {
            Tick();
            // An idle tick drops the current thread, so the next assignment counts as boot time
            // and is never charged a preemption or switch.
            executingThread=null;
        }

        /// <summary>
        /// Simulate the ticking of this CPU internal clock
        /// </summary>
        private void Tick()
        {
            clock++;
        }

        protected List<Pair<Thread, int>> _execLog;

        /// <summary>
        /// Get the execution log
        /// </summary>
        public List<Pair<Thread, int>> ExecLog
        {
            get { return _execLog; }
        }

        /// <summary>
        /// Get the Thread that was executing at a given clock time
        /// </summary>
        /// <param name="time">Time to look</param>
        /// <returns>((idProcess, idThread)clock)</returns>
        public Pair<Thread, int> ExecLogAtTime(int time)
        {
            // Returns the first entry for that time, or null if the CPU logged nothing then.
            foreach (Pair<Thread, int> p in ExecLog)
            {
                if (p.Second == time)
                    return p;
            }
            return null;
        }
    }
}
