/*
 * Holds the settings for a multiprocessor real-time simulation: the task set, processor count and
 * groups, scheduling strategies, partitioner, phase mode, simulation time and output options. It
 * also builds task sets from CSV files, XML files or a genetic-algorithm individual. Property
 * setters and most loaders do nothing while the model is locked. Lock and Unlock switch that flag
 * and raise the matching event, and Unlock also clears the measurements text. For transaction
 * systems, TasksFromChromosome turns every transaction node into a task placed on a
 * chromosome-chosen core, and ORDERdeadlines must run after it to split each transaction's
 * deadline across those tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RTMultiSim.GA;
using RTMultiSim.SOset;
using RTMultiSim.Schedulers;
using RTMultiSim.Strategies;
using RTMultiSim.Tasks;
using RTMultiSim.Events;
using System.Xml.XPath;
using RTMultiSim.Utils;
using RTMultiSim.Transactions;

namespace RTMultiSim
{
    //Class that takes care of generating the simulation results and other processing related tasks. 
    public class SimulationModel
    {
        //Model elements
        protected TaskSet _ts;
        /// <summary>
        /// Each inner list is one group of processor numbers, as parsed by SetProcGroups from text
        /// such as "{0 1}{2}".
        /// </summary>
        protected List<List<int>> _procGroups ;
        protected int _procNo;
        protected List<IStrategy> _strategies;
        protected bool _linkGroups;
        protected IPartitioner _partitioner;
        /// <summary>
        /// Zero means every loader gives tasks a phase of 0; any other value makes the loaders draw
        /// random phases.
        /// </summary>
        protected int _phases;
        protected int _simTime;
        protected string _measurements;
        protected bool _writeResults;
        protected bool _isGenetic;
        protected string _directory;
        protected int _type;
        /// <summary>
        /// While true, every property setter silently keeps the old value instead of throwing, so a
        /// caller cannot tell an ignored assignment from an accepted one.
        /// </summary>
        protected bool _locked;

        public event LockedEventHandler Locked;
        public event UnlockedEventHandler Unlocked;

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        //Default constructor
        public SimulationModel()
        {
            _ts = new TaskSet();
            _procGroups = new List<List<int>>();
            
            _procNo = 0;
            _strategies = new List<IStrategy>();
            _linkGroups = false;
            _partitioner = null;
            _phases = 0;
            _simTime = 0;
            _type = 0;
            _locked = false;
        }

        public bool IsLocked()
        {
            return _locked;
        }


        //Setters and getters for the parameters
        public TaskSet ts
        {
            get
            {
                return _ts;
            }
            set
            {
                if (!_locked) _ts = value;
            }
        }

        public List<List<int>> procGroups
        {
            get
            {
                return _procGroups;
            }
            set
            {
                if (!_locked) _procGroups = value;
            }
        }

        public IPartitioner partitioner
        {
            get
            {
                return _partitioner;
            }
            set
            {
                if (!_locked) _partitioner = value;
            }
        }


        public int procNo
        {
            get
            {
                return _procNo;
            }
            set
            {
                if (!_locked) _procNo = value;
            }
        }
        public int simTime
        {
            get
            {
                return _simTime;
            }
            set
            {
                if (!_locked) _simTime = value;
            }
        }

        public List<IStrategy> strategies
        {
            get
            {
                return _strategies;
            }
            set
            {
                if (!_locked) _strategies = value;
            }
        }

        public bool linkGroups
        {
            get
            {
                return _linkGroups;
            }
            set
            {
                if (!_locked) _linkGroups = value;
            }
        }

        public int phases
        {
            get
            {
                return _phases;
            }

            set
            {
                if (!_locked) _phases = value;
            }
        }

        public string measurements
        {
            get
            {
                return _measurements;
            }

            set
            {
                if (!_locked) _measurements = value;
            }
        }

        public bool writeResults
        {
            get
            {
                return _writeResults;
            }

            set
            {
                if (!_locked) _writeResults = value;
            }
        }

        public bool isGenetic
        {
            get
            {
                return _isGenetic;
            }

            set
            {
                if (!_locked) _isGenetic = value;
            }
        }

        public string directory
        {
            get
            {
                return _directory;
            }

            set
            {
                if (!_locked) _directory = value;
            }
        }


        // This is the method that is responsible for actually raising the event. 
        protected virtual void OnLocked(EventArgs e)
        {
            // Events can be null if they have no subscribers. 
            if (Locked != null) Locked(this, e);
        }

        protected virtual void OnUnlocked(EventArgs e)
        {
            // Events can be null if they have no subscribers. 
            if (Unlocked != null) Unlocked(this, e);
        }

        //Methods that change module states
        public void Unlock()
        {
            // The check makes repeated calls harmless: the measurements are cleared and Unlocked
            // is raised only on a real locked-to-unlocked change.
            if (_locked)
            {
                _locked = false;
                _measurements = "";
                OnUnlocked(EventArgs.Empty);
            }
        }

        public void Lock()
        {
            // Locked is raised only when the state actually changes, so calling Lock twice
            // notifies subscribers once.
            if (!_locked)
            {
                _locked = true;
                OnLocked(EventArgs.Empty);
            }
        }

      
        /// <summary>
        /// Reads a semicolon-separated file in which a line starting with "P" opens a new processor
        /// schedule and the "t" lines after it are tasks pinned to that processor. A "t" line
        /// before any "P" line finds no schedule and fails on s.period.
        /// </summary>
        public void ReadATasksFromFileCSV(string filename)
        {
            if (!_locked)
            {
                // A previously loaded task set is replaced, not extended.
                if (_ts.Size() > 0)
                {
                    _ts = new TaskSet();
                }

                PeriodicTask t = null;
                Schedule s = null;
                List<Schedule> plocals = new List<Schedule>();

                int j = 0;
                // Processor index starts at -1 so that the first "P" line selects processor 0.
                int k = -1;
                StreamReader reader = File.OpenText(filename);
                try
                {
                    String line = reader.ReadLine();
                    while (line != null)
                    {

                        String[] items = line.Split(';');


                        // The previous schedule is stored before a new one is started. The period
                        // comes from the second field: for " T=10:" trimming gives "T=10:",
                        // dropping two characters gives "10:" and trimming the colon leaves 10.
                        if (items[0].StartsWith("P"))
                        {
                            k++;
                            if (s != null)
                            {
                                plocals.Add(s);
                            }

                            line = items[1].Trim().Substring(2);
                            line = line.TrimEnd(':');
                            s = new Schedule(int.Parse(line));
                        }
                        if (items[0].StartsWith("t"))
                        {
                            // Task numbering starts at 1 here (T1, T2, ...), unlike
                            // ReadTasksFromFileCSV, which starts at T0.
                            j++;

                            int ph = int.Parse(items[1]);
                            List<Pair<int, int>> Exectemp = new List<Pair<int, int>>();
                            Pair<int, int> PairTemp = new Pair<int, int>();
                            PairTemp.First = int.Parse(items[2]);
                            PairTemp.Second = 1;
                            Exectemp.Add(PairTemp);

                            // The second field is the phase and the third is the execution time,
                            // stored as a single segment with parallelism 1; the period is
                            // inherited from the current "P" schedule.
                            t = new PeriodicTask(ph, Exectemp, s.period);
                            t.ID = "T" + j.ToString();
                            t.CPUAffinity = new List<int>();
                            t.CPUAffinity.Add(k);

                            _ts.Add(t);
                            s.AddTask(t);
                        }
                        // An "F" line stores the last open schedule, which has no following "P"
                        // line to trigger the add.
                        if (items[0].StartsWith("F"))
                        {
                            if (s != null)
                            {
                                plocals.Add(s);
                            }
                        }
                        line = reader.ReadLine();
                    }
                }
                finally
                {
                    // The finally block closes the file even when a parse throws, and the
                    // exception still reaches the caller.
                    reader.Close();
                }
            }
            
        }      

        /// <summary>
        /// Loads "Task" elements whose type attribute is "periodic" or "parallel"; an element with
        /// a missing attribute makes .Value throw on null. Only the directory update is guarded by
        /// the lock, and the task set is replaced either way.
        /// </summary>
        public void ReadTasksFromFileXML(string filename)
        {
            if (!_locked)
            {
                FileInfo fileInfo = new FileInfo(filename);
                directory = fileInfo.DirectoryName;
            }

            if (_ts.Size() > 0)
            {
                _ts = new TaskSet();
            }

            List<int> temp = new List<int>();

            XDocument file = XDocument.Load(filename);

            // Periodic tasks carry one execution time C with period T and deadline D.
            var tasks = from c in file.Descendants("Task")
                        where c.Attribute("type").Value == "periodic"
                        select new
                        {
                            id = c.Attribute("id").Value,
                            exect = c.Attribute("C").Value,
                            period = c.Attribute("T").Value,
                            deadline = c.Attribute("D").Value
                        };

            // For parallel tasks, C and P are comma-separated lists read pairwise, so "4,2" with
            // "1,3" gives segments (4,1) and (2,3); P needs at least as many entries as C.
            var p_tasks = from c in file.Descendants("Task")
                          where c.Attribute("type").Value == "parallel"
                          select new
                          {
                              id = c.Attribute("id").Value,
                              exect = c.Attribute("C").Value,
                              par = c.Attribute("P").Value,
                              period = c.Attribute("T").Value,
                              deadline = c.Attribute("D").Value
                          };

            Random rand = new Random();
            int pha;

            //Assin random phases
            for (int i = 0; i < tasks.Count() + p_tasks.Count(); i++)
            {
                // One phase is drawn for each task. The list is filled for periodic tasks first
                // and then parallel tasks, which is the same order the two loops below use when
                // reading it through ic.
                if (_phases == 0)
                {
                    pha = 0;
                }
                else
                {
                    // The upper bound of Next is exclusive, so phases range from 0 to 9.
                    pha = rand.Next(0, 10);
                }
                temp.Add(pha);
            }

            // The counter is shared by both loops, so parallel tasks pick up phases right after
            // the periodic ones.
            int ic = 0; //A task counter for each specific line in XML
            foreach (var elem in tasks)
            {
                List<Pair<int, int>> Exec = new List<Pair<int, int>>();
                Pair<int, int> ExecTemp = new Pair<int, int>();
                ExecTemp.First = int.Parse(elem.exect);
                ExecTemp.Second = 1;
                Exec.Add(ExecTemp);

                PeriodicTask pt = new PeriodicTask(elem.id, 0, Exec, int.Parse(elem.deadline), int.Parse(elem.period), temp[ic]);

                ic++;
                _ts.Add(pt);
            }

            foreach (var elem in p_tasks)
            {
                string[] stemp1 = elem.exect.Split(',');
                string[] stemp2 = elem.par.Split(',');

                List<Pair<int, int>> Exec = new List<Pair<int, int>>();
                for (int k = 0; k < stemp1.Length; k++)
                {
                    Pair<int, int> ExecTemp = new Pair<int, int>();
                    ExecTemp.First = int.Parse(stemp1[k]);
                    ExecTemp.Second = int.Parse(stemp2[k]);
                    Exec.Add(ExecTemp);
                }

                // Arguments are the task id, 0, the segment list, the parsed D, the parsed T, then
                // the drawn phase.
                PeriodicTask pt = new PeriodicTask(elem.id, 0, Exec, int.Parse(elem.deadline), int.Parse(elem.period), temp[ic]);

                ic++;
                _ts.Add(pt);
            }
        }

        /// <summary>
        /// Reads lines of "period,execution" pairs. Lines that have an empty field or that do not
        /// parse (such as a header) are skipped. A line with no comma at all throws, because
        /// items[1] is read outside the inner try.
        /// </summary>
        public void ReadTasksFromFileCSV(string filename)
        {
            if (!_locked)
            {
                if (_ts.Size() > 0)
                {
                    _ts = new TaskSet();
                }

                List<int> inter = new List<int>();
                List<int> exec = new List<int>();
                List<int> perio = new List<int>();
                int s;
                Random rand = new Random();
                Task temp=null;

                StreamReader reader = File.OpenText(filename);
                try
                {
                    String line = reader.ReadLine();
                    int ex = 0, pd = 0;

                    while (line != null)
                    {
                        String[] items = line.Split(',');
                        if (!items[0].Equals("") && !items[1].Equals(""))
                        {
                            // Both values are added together and only after both parse, so the two
                            // lists always stay the same length.
                            try
                            {
                                pd = int.Parse(items[0]);
                                ex = int.Parse(items[1]);


                                perio.Add(pd);
                                exec.Add(ex);
                            }
                            catch (Exception) { }
                        }
                        line = reader.ReadLine();
                    }
                }
                finally
                {
                    reader.Close();
                }

                for (int i = 0; i < perio.Count; i++)
                {
                    if (_phases == 0)
                    {
                        s = 0;
                    }
                    else
                    {
                        // When phases are enabled, each phase is drawn from 0 to 4, a narrower
                        // range than the XML loader's 0 to 9.
                        s = rand.Next(0, 5);
                    }
                        
                    inter.Add(s);
                }

                for (int i = 0; i < perio.Count; i++)
                {
                    List<Pair<int, int>> Exec = new List<Pair<int, int>>();
                    Pair<int, int> PairTemp = new Pair<int, int>();
                    PairTemp.First = exec[i];
                    PairTemp.Second = 1;
                    Exec.Add(PairTemp);

                    // The period is passed for two arguments, and the ID counts from T0.
                    temp = new PeriodicTask(0, Exec, perio[i], perio[i] , inter[i]);
                    temp.ID = "T" + i.ToString();
                    ts.Add(temp);
                }                
            }
        }
        
        /// <summary>
        /// Parses groups written as braces around space-separated processor numbers. Tracing "{0 1}
        /// {2}": splitting on '{' gives "", "0 1} " and "2}", and removing '}' leaves the tokens 0
        /// 1 and 2, so the result is [[0,1],[2]].
        /// </summary>
        public void SetProcGroups(string sg)
        {
            if (!_locked)
            {
                // Clear previous set of groups.
                if (_procGroups.Count > 0)
                {
                    _procGroups = new List<List<int>>();
                }

                //Partes the new set of groups.
                string[] stemp = sg.Split('{');
                string[] stemp2;
                List<int> groups;
                int i = 0;
                int j = 0;

                for (i = 0; i < stemp.Length; i++)
                {
                    stemp[i] = stemp[i].Replace("}", "");
                    stemp2 = stemp[i].Split(' ');
                    groups = new List<int>();

                    j = 0;
                    while (j < stemp2.Length)
                    {
                        try
                        {
                            // Empty tokens from extra spaces fail to parse and are skipped by the
                            // empty catch; any other non-numeric token is dropped the same way.
                            groups.Add(int.Parse(stemp2[j]));
                        }
                        catch (Exception) { }
                        j++;
                    }

                    // Pieces with no numbers, such as the empty text before the first brace,
                    // produce no group.
                    if(groups.Count>0)
                    _procGroups.Add(groups);
                }
            }

        }
      
        /// <summary>
        /// Takes space-separated strategy names. Unknown names are ignored, and a repeated name
        /// adds a second instance.
        /// </summary>
        public void SetStrategies(string ss)
        {
            if (!_locked)
            {
                //Clear previous set of strategies.
                if (_strategies.Count > 0)
                {
                    _strategies = new List<IStrategy>();
                }

                //Parse the new set of strategies.
                string[] stemp = ss.Split(' ');
                for (int i = 0; i < stemp.Length; i++)
                {
                    switch (stemp[i].Trim()) 
                    {
                        case "RM":
                            _strategies.Add(new RMmp());
                            break;
                        case "EDF":
                            _strategies.Add(new EDFmp());
                            break;
                        case "FIFO":
                            _strategies.Add(new FIFO());
                            break;
                        case "LSF":
                            _strategies.Add(new LSFmp());
                            break;
                    }   
                }

            }
        }

        /// <summary>
        /// Any text other than "Load" or "Affinity", including an empty string, selects
        /// LoadPartitioner; a null argument throws on Trim.
        /// </summary>
        public void SetPartitioner(string p)
        {
            if (!_locked)
            {
                switch (p.Trim())
                {
                    case "Load":
                        _partitioner = new SimpleLoadPartitioner();
                        break;
                    case "Affinity":
                        _partitioner = new SimpleAffinityPartitioner();
                        break;
                    default:
                        //By default if the last chosen option was not enabled  
                        _partitioner = new LoadPartitioner();
                        break;
                }
            }
        }

        /// <summary>
        /// Sums the utilizations U and finds the largest single utilization umax, then returns true
        /// only when U &lt; procNo*(1-umax)+umax. For example, two processors with utilizations
        /// 0.5, 0.5 and 0.4 give U=1.4 against 2*0.5+0.5=1.5, so the result is true. An empty set
        /// passes whenever procNo is positive.
        /// </summary>
        public Boolean CheckSchedulability()
        {
            Boolean lsched = false;

            double MaxTaskUtil = 0.0;
            double Util = 0.0;
            for (int i = 0; i < ts.Size(); i++)
            {
                Task tt = ts.Get(i);
                Util += tt.Utilization;
                if (MaxTaskUtil < tt.Utilization)
                {
                    MaxTaskUtil = tt.Utilization;
                }
            }

            // The comparison is strict, so a load exactly at the bound is reported as not
            // schedulable.
            if (Util < procNo * (1 - MaxTaskUtil) + MaxTaskUtil)
            {
                lsched = true;
            }
            return lsched;
        }

        /// <summary>
        /// Rebuilds the task set from a transaction system, one task per transaction node, reading
        /// two genes for each node in traversal order. This runs even while the model is locked.
        /// </summary>
        public void TasksFromChromosome(RTMultiSim.GA.Individual ind, TransactionSystemModel tsm)
        {
            Transaction tran = null;
            TransactionNode tn = null;
            _ts = new TaskSet();

            PeriodicTask nt;
            int cnt = 0;
            for (int t = 0; t < tsm.ts.Size(); t++)
            {
                tran = tsm.ts.Get(t);
                for (int k = 0; k < tran.Size(); k++)
                {
                    tn = tran.GetNode(k);

                    List<Pair<int, int>> Exectemp = new List<Pair<int, int>>();
                    Pair<int, int> PairTemp = new Pair<int, int>();
                    PairTemp.First = tn.task.ExecTime;
                    PairTemp.Second = 1;
                    Exectemp.Add(PairTemp);

                    // Each task takes its transaction's deadline and period, and its execution
                    // time becomes a single segment. Gene cnt+1 is passed right after the segment
                    // list.
                    nt = new PeriodicTask(tn.task.ID, 0, Exectemp, ind.Chromosome[cnt + 1].Value, tran.Deadline, tran.Period, 0);
                    // Gene cnt picks the core, so the chromosome must hold at least two genes per
                    // node across all transactions.
                    nt.CPUAffinity.Add(ind.Chromosome[cnt].Value);


                    // A node with a parent gets a new event named "d" whose id is the node's gene
                    // offset. The task added just before this one produces the event when its
                    // first segment ends, and the new task consumes it at offset 0.
                    if (tran.HasParent(tn))
                    {
                        Event ev = new Event(cnt, "d");
                        nt.Consume.AddEvent(ev, 0);
                        Task prev = _ts.Get(_ts.Size() - 1);
                        prev.Produce.AddEvent(ev, prev.Execution[0].First);
                    }

                    _ts.Add(nt);

                    // Two genes are used per node: node 0 reads genes 0 and 1, node 1 reads genes
                    // 2 and 3, and so on.
                    cnt += 2;
                }
            }
        }

        /// <summary>
        /// Orders tasks by the length of their first execution segment, shortest first.
        /// </summary>
        private int Compare(Pair<Task, int> i1, Pair<Task, int> i2)
        {
            if (i1.First.Execution[0].First == i2.First.Execution[0].First) return 0;
            else if (i1.First.Execution[0].First > i2.First.Execution[0].First) return 1;
            else if (i1.First.Execution[0].First < i2.First.Execution[0].First) return -1;
            return 0;
        }

        /// <summary>
        /// Splits each transaction's deadline into per-task deadlines on every core. It expects
        /// each task's first CPUAffinity entry to lie in 0..procNo-1 and its ID to match a
        /// transaction node's task ID, as TasksFromChromosome produces.
        /// </summary>
        public void ORDERdeadlines(TransactionSystemModel tsm)
        {
            List<List<Pair<Task, int>>> p_tasks = new List<List<Pair<Task, int>>>();
            List<List<double>> cores = new List<List<double>>();
            for (int i = 0; i < procNo; i++) p_tasks.Add(new List<Pair<Task, int>>());
            for (int i = 0; i < _ts.Size(); i++)
            {
                Task t = _ts.Get(i);
                Pair<Task, int> pair = new Pair<Task, int>();
                pair.First = t;
                pair.Second = -1;
                p_tasks[t.CPUAffinity[0]].Add(pair);
            }
            // Ascending execution order decides the order in which deadlines accumulate on each
            // core.
            for (int i = 0; i < procNo; i++) p_tasks[i].Sort(Compare);


            Transaction tr = null;
            TransactionNode tn = null;
            for (int i = 0; i < tsm.ts.Size(); i++)
            {
                cores.Add(new List<double>());
                tr = tsm.ts.Get(i);
                double sumload = 0.0;

                for (int j = 0; j < tr.Size(); j++)
                {
                    tn = tr.GetNode(j);
                    for (int k = 0; k < procNo; k++)
                    {
                        try
                        {
                            // Marks the first task on each core that matches the node with
                            // transaction i. Where a core holds no match, Find yields null and the
                            // resulting exception is swallowed. A task shared by several
                            // transactions ends up tagged with the last one.
                            p_tasks[k].Find((x) => x.First.ID == tn.task.ID).Second = i;
                        }
                        catch
                        {
                        }
                    }
                }


                // For each core, load adds every matching task's execution time plus the previous
                // matching task's time. For times 2 and 3 with a period of 10, load is
                // (0+2)+(2+3)=7 and aux_load is 5/10=0.5, so load becomes 14.
                for (int j = 0; j < procNo; j++)
                {
                    double load = 0.0;
                    double aux_load = 0.0;
                    double segment = 0.0;
                    for (int k = 0; k < p_tasks[j].Count; k++)
                    {
                        if (p_tasks[j][k].Second == i)
                        {
                            load += segment + p_tasks[j][k].First.Execution[0].First;
                            segment = p_tasks[j][k].First.Execution[0].First;
                            aux_load += p_tasks[j][k].First.Execution[0].First;
                        }
                    }
                    aux_load /= tr.Period;
                    // A core with none of this transaction's tasks adds no load.
                    if (aux_load > 0) load /= aux_load;
                    sumload += load;
                    // cores[i] stores pairs, so index 2j holds core j's scaled load and index 2j+1
                    // holds its utilization.
                    cores[i].Add(load);
                    cores[i].Add(aux_load);
                }
                // In the single-core example, a deadline of 20 gives sumload 14/20=0.7, and the
                // core's factor becomes 0.7*0.5=0.35.
                sumload /= tr.Deadline;
                for (int j = 0; j < procNo; j++)
                {
                    // These factors are appended after the 2*procNo pair entries, so core j's
                    // factor sits at index 2*procNo+j.
                    cores[i].Add(sumload * cores[i][j * 2 + 1]);
                }

                sumload = 0.0;
                for (int j = 0; j < procNo; j++)
                {
                    double acumul = 0.0;
                    for (int k = 0; k < p_tasks[j].Count; k++)
                    {
                        if (p_tasks[j][k].Second == i)
                        {
                            // Each deadline is the cumulative execution up to and including the
                            // task, divided by the core factor and truncated. With factor 0.35,
                            // the tasks of length 2 and 3 get (2)/0.35→5 and (2+3)/0.35→14. A core
                            // with no matching task never reaches this division, so its zero
                            // factor is not used.
                            p_tasks[j][k].First.Deadline = (int)((p_tasks[j][k].First.Execution[0].First + acumul) / cores[i][j + procNo * 2]);
                            acumul += p_tasks[j][k].First.Execution[0].First;
                        }
                    }
                }
            }
        }
    }
}
