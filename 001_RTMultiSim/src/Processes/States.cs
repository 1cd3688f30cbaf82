/*
 * Tracks lifecycle state for threads and processes and records per-process CPU accounting.
 * ThreadState and ProcessState each hold one integer taken from a private enum. Their Is methods
 * compare that integer, and their Set methods move it only along allowed transitions, throwing an
 * Exception with a shared resource message otherwise. Both start in Ready, so callers must keep
 * the transition order: a thread goes Ready, Scheduled, Running before it can be completed.
 * ExecutionStats is a separate record of start, completion and CPU time, plus a run-length list of
 * CPU uses that AddUse extends one clock tick at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RTMultiSim.Resources;

namespace RTMultiSim.Processes
{
    /// <summary>
    /// Thread lifecycle. Allowed moves are Ready to Scheduled or Blocked, Scheduled to Running,
    /// Running to Ready, Scheduled, Blocked or Completed, and Blocked to Ready; Completed has no
    /// way out.
    /// </summary>
    public class ThreadState
    {
        enum thState { Ready, Scheduled, Running, Blocked, Completed };
        /// <summary>
        /// Stored as an int cast from thState so the enum stays private; every write here is one of
        /// the thState values.
        /// </summary>
        protected int state;

        public ThreadState()
        {
            state = (int)thState.Ready;
        }

        public bool IsReady()
        {
            if (state == (int)thState.Ready)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsScheduled()
        {
            if (state == (int)thState.Scheduled)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsCompleted()
        {
            if (state == (int)thState.Completed)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsRunning()
        {
            if (state == (int)thState.Running)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsBlocked()
        {
            if (state == (int)thState.Blocked)
            {
                return true;
            }
            else
                return false;
        }

        #region Setters

        public void SetReady()
        {
            if (this.IsRunning() || this.IsBlocked())
            {
                state = (int)thState.Ready;
            }
            else
                throw new Exception(Resources.Resources.UnreachableState);
        }

        /// <summary>
        /// A thread must be Scheduled first, so calling this on a Ready thread throws; SetScheduled
        /// has to come before SetRunning.
        /// </summary>
        public void SetRunning()
        {
            if (this.IsScheduled())
            {
                state = (int)thState.Running;
            }
            else
                throw new Exception(Resources.Resources.UnreachableState);
        }

        /// <summary>
        /// Also accepts Running, which lets a running thread go back to Scheduled without passing
        /// through Ready.
        /// </summary>
        public void SetScheduled()
        {
            if (this.IsReady() || this.IsRunning())
            {
                state = (int)thState.Scheduled;
            }
            else
                throw new Exception(Resources.Resources.UnreachableState);
        }

        public void SetBlocked()
        {
            if (this.IsRunning() || this.IsReady())
            {
                state = (int)thState.Blocked;
            }
            else
                throw new Exception(Resources.Resources.UnreachableState);
        }

        /// <summary>
        /// The only way into Completed. The thrown message is the resource text, a dash and the
        /// numeric state, so a Scheduled thread gives the message followed by -1.
        /// </summary>
        public void SetCompleted()
        {
            if (this.IsRunning())
                state = (int)thState.Completed;
            else
                throw new Exception(Resources.Resources.UnreachableState + "-" + state.ToString());
        }
        #endregion

    }
    
    /// <summary>
    /// Process lifecycle, starting in Ready. Unlike a thread, a process goes straight from Ready to
    /// Running, may block only while Running, and returns to Ready from Running or Blocked.
    /// </summary>
    public class ProcessState
    {
        enum pState { Ready, Pending, Running, Blocked, Completed };
        protected int state;

        public ProcessState()
        {
            state = (int)pState.Ready;
        }

        public bool IsReady()
        {
            if (state == (int)pState.Ready)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsPending()
        {
            if (state == (int)pState.Pending)
            {
                return true;
            }
            else
                return false;
        }
        
        public bool IsCompleted()
        {
            if (state == (int)pState.Completed)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsRunning()
        {
            if (state == (int)pState.Running)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsBlocked()
        {
            if (state == (int)pState.Blocked)
            {
                return true;
            }
            else
                return false;
        }
        
        #region Setters

        public void SetReady()
        {
            if (this.IsRunning() || this.IsBlocked())
            {
                state = (int)pState.Ready;
            }
            else
                throw new Exception(Resources.Resources.UnreachableState);
        }

        public void SetRunning()
        {
            if (this.IsReady())
            {
                state = (int)pState.Running;
            }
            else
                throw new Exception(Resources.Resources.UnreachableState);
        }

        public void SetBlocked()
        {
            if (this.IsRunning())
            {
                state = (int)pState.Blocked;
            }
            else
                throw new Exception(Resources.Resources.UnreachableState);
        }

        /// <summary>
        /// Has no precondition: a process in any state, including Completed itself, is set to
        /// Completed without throwing.
        /// </summary>
        public void SetCompleted()
        {
            state = (int)pState.Completed;
        }
        #endregion
    }

    #region Accounting

    /// <summary>
    /// Class to represent the execution statistics of a process.
    /// It contains important properties like the starting time , completion time and time spend at CPU
    /// </summary>
    public class ExecutionStats
    {
        protected int _StartTime;
        protected int _CompletedTime;
        protected int _CPUTime;
        /// <summary>
        /// Entries stay in call order and AddUse only extends the last one, so two adjacent entries
        /// for the same CPU mean a gap in clock between them.
        /// </summary>
        protected List<Utils.Triple<int, int, int>> _CPUUses; //CPUID , START, LENGTH
        protected List<int> _CPUPath;
        protected int _Migrations;
        /// <summary>
        /// Class Constructor
        /// </summary>
        public ExecutionStats()
        {
            this._StartTime = 0;
            this._CompletedTime = 0;
            this._Migrations = 0;
            _CPUUses = new List<Utils.Triple<int, int, int>>();
            _CPUPath = new List<int>();
        }

        /// <summary>
        /// Gets or sets the time the process start executing.
        /// </summary>
        public int StartTime
        {
            get { return _StartTime;}
            set { _StartTime = value;}
        }
        public int Migrations
        {
            get { return _Migrations; }
            set { _Migrations = value; }
        }

        /// <summary>
        /// Gets or sets the time the process completed - Release time + Response Time
        /// </summary>
        public int CompletedTime
        {
            get { return _CompletedTime;}
            set { _CompletedTime = value;}
        }

        /// <summary>
        /// Gets or sets the total time spend running.
        /// </summary>
        public int CPUTime
        {
            get { return _CPUTime;}
            set { _CPUTime = value;}
        }
        /// <summary>
        /// Uses of the cpus by the process
        /// </summary>
        public List<Utils.Triple<int, int, int>> CPUUses
        {
            get { return _CPUUses; }
        }

        /// <summary>
        /// Identifiers of the CPUs of every use, in order
        /// </summary>
        /// <returns></returns>
        public List<int> GetCPUs()
        {
            // Gives one entry per run, not per tick, so a process that left CPU 2 and came back
            // lists 2 twice; a new list is built on each call.
            List<int> r = new List<int>();
            foreach (Utils.Triple<int, int, int> x in _CPUUses)
                r.Add(x.First);
            return r;
        }

        /// <summary>
        /// Returns the CPU path of the process
        /// </summary>
        /// <returns></returns>
        public List<int> GetCPUPath()
        {
            // Hands out the internal list itself, so changes the caller makes are seen by this
            // object.
            return _CPUPath;
        }

        /// <summary>
        /// Records that the process used CPUID during tick clock, merging with the last run when it
        /// is on the same CPU and clock is exactly the tick after that run ends. Example: (2,10)
        /// gives [2,10,1]; (2,11) makes it [2,10,2]; (2,13) adds [2,13,1] because 10+2 is 12, not
        /// 13; (1,14) adds [1,14,1].
        /// </summary>
        public void AddUse(int CPUID, int clock)
        {
            Utils.Triple<int, int, int> t;
            if (this._CPUUses.Count == 0)
            {
                t = new Utils.Triple<int, int, int>();
                t.First = CPUID; t.Second = clock; t.Third = 1;
                this._CPUUses.Add(t);
            }
            else
            {
                // Only the last entry is checked, so an earlier run on the same CPU is never
                // extended.
                int i = this._CPUUses.Count - 1;
                if (this._CPUUses[i].First == CPUID)
                {
                    // Start plus length is the first tick after the run; a repeated clock or a gap
                    // fails this test and starts a new entry.
                    if (this._CPUUses[i].Second + this._CPUUses[i].Third == clock)
                    {
                        this._CPUUses[i].Third += 1;
                    }
                    else
                    {
                        t = new Utils.Triple<int, int, int>();
                        t.First = CPUID; t.Second = clock; t.Third = 1;
                        this._CPUUses.Add(t);
                    }
                }
                else
                {
                    t = new Utils.Triple<int, int, int>();
                    t.First = CPUID; t.Second = clock; t.Third = 1;
                    this._CPUUses.Add(t);
                }
            }
            
        }
    }
    #endregion
}
