/*
 * Generates random sets of periodic tasks whose total utilization comes close to a target, and
 * writes each set to its own XML file. Main loads the parameters from tasksets.xml into the
 * Generator fields, creates the Results folder and then calls Generate. For each set, Generate
 * draws periods bounded by lcm, splits the target utilization evenly, lets shuffle move
 * utilization between tasks, and converts each share to an integer C. A set whose total misses the
 * target is discarded and the whole set is redrawn. _tasks collects one set at a time and is
 * cleared after each rejection and after each file is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Globalization;

namespace TG
{
    /// <summary>
    /// Generate stores the same period in D and T, and the truncated product of period and
    /// utilization share in C.
    /// </summary>
    class Task
    {
        protected int _C;
        protected int _D;
        protected int _T;
        public int C { get { return _C; } set { _C = value; } }
        public int D { get { return _D; } set { _D = value; } }
        public int T { get { return _T; } set { _T = value; } }
        public Task()
        {
            _C = _D = _T = 0;
        }

        public Task(int c, int d, int t)
        {
            _C = c;
            _D = d;
            _T = t;
        }
    }

    class Generator
    {
        protected int _taskNo;
        protected Double _U;
        protected int _LCM;
        protected int _sets;
        protected List<Task> _tasks;
        protected Random _rnd;

        /// <summary>
        /// These defaults apply only until ReadRequestFromXML overwrites them.
        /// </summary>
        public Generator()
        {
            _rnd = new Random();
            _taskNo = 2;
            _U = 0.6;
            _LCM = 250;
            _sets = 1;
            _tasks = new List<Task>();
        }

        /// <summary>
        /// Every Taskset element overwrites the same fields, so only the last one takes effect. A
        /// missing attribute makes .Value throw.
        /// </summary>
        public void ReadRequestFromXML(string filename)
        {
            XDocument doc = XDocument.Load(filename);
            var set = from cc in doc.Descendants("Taskset")
                      select new { n = cc.Attribute("N").Value, u = cc.Attribute("U").Value, p = cc.Attribute("LCM").Value, nr = cc.Attribute("SETS").Value };
            foreach (var c in set)
            {
                _taskNo = int.Parse(c.n);
                _U = Double.Parse(c.u, CultureInfo.InvariantCulture);
                _LCM = int.Parse(c.p);
                _sets = int.Parse(c.nr);
            }
        }

        public void Generate()
        {
            double totU = 0;
            int taskNo = _taskNo;
            int C, p;
            double U = _U;
            List<Double> Ui = new List<Double>();
            List<Int32> PList = new List<Int32>();
            for (int i = 0; i < _sets; i++)
            {
                while (true)
                {
                    totU = 0;
                    PList.Clear();
                    Ui.Clear();
                    for (int j = 0; j < taskNo; j++)
                    {
                        // Next excludes its upper bound, so each period is a multiple of 10 from
                        // 20 to 240.
                        p = _rnd.Next(2, 25);
                        p *= 10;
                        // A period is redrawn until the LCM of it and the periods already chosen
                        // is at most _LCM. For example, periods 20 and 30 give 60.
                        while (lcm(p, PList) > _LCM)
                        {
                            p = _rnd.Next(2, 25);
                            p *= 10;
                        }
                        PList.Add(p);
                    }
                    for (int j = 0; j < taskNo; j++)
                    {
                        Ui.Add(U / taskNo);
                    }
                    // ur is one task's even share expressed in millionths and caps each transfer.
                    // With U=0.6 and two tasks it is 300000.
                    Ui = shuffle(Ui, PList, (int)Math.Ceiling(1000000 * U / taskNo), taskNo);
                    bool run = true;
                    totU = 0;
                    for (int j = 0; j < taskNo; j++)
                    {
                        // The cast truncates, so totU can only end up at or below U. For example,
                        // a period of 30 with a share of 0.3 gives C=9.
                        C = (int)(PList.ElementAt(j) * Ui[j]);
                        if (C < 1)
                        {
                            run = false;
                            break;
                        }
                        else
                        {
                            _tasks.Add(new Task(C, PList.ElementAt(j), PList.ElementAt(j)));
                            totU += (double)C / PList.ElementAt(j);
                        }
                    }
                    // A set is accepted only when totU lies in (U-0.03, U]. Otherwise its tasks
                    // are dropped and new periods are drawn.
                    if (run && Math.Abs(U - totU) * 100 < 3 && U - totU >= 0)
                        break;
                    else
                        _tasks.Clear();
                }

                totU = 0;
                XmlDocument saver = new XmlDocument();
                //save report
                XmlElement saveReport = (XmlElement)saver.AppendChild(saver.CreateElement("Tasks"));
                saveReport.SetAttribute("type", "periodic");
                int id = 1;
                foreach (Task pt in _tasks)
                {
                    XmlElement reportNode = (XmlElement)saveReport.AppendChild(saver.CreateElement("Task"));
                    reportNode.SetAttribute("type", "periodic");
                    reportNode.SetAttribute("id", id.ToString());
                    id++;
                    reportNode.SetAttribute("C", pt.C.ToString());
                    reportNode.SetAttribute("T", pt.T.ToString());
                    reportNode.SetAttribute("D", pt.D.ToString());
                    totU += (double)pt.C / pt.D;
                }
                // The U attribute is the sum of C/D over the written tasks, not the requested
                // target.
                saveReport.SetAttribute("U", totU.ToString(CultureInfo.InvariantCulture));
                // U.ToString uses the current culture, so both '.' and ',' are replaced to keep
                // the name stable.
                StreamWriter sw = new StreamWriter("Results/tasks" + i.ToString() + "-" + taskNo.ToString() + "t-" + i.ToString() + "-" + U.ToString().Replace('.', '_').Replace(',', '_') + ".xml");
                using (sw)
                {
                    sw.WriteLine(saver.OuterXml);
                }
                _tasks.Clear();
            }
        }

        /// <summary>
        /// Performs n^4 random transfers of u1 (0.001 up to just under ur/1000000) from one task to
        /// another. The sum of the shares is unchanged. A transfer is kept only if both shares stay
        /// strictly between 1/T and 1, so T times each share stays above 1. The list is changed in
        /// place and then returned.
        /// </summary>
        protected List<Double> shuffle(List<Double> u, List<Int32> t, int ur, int n)
        {
            Double utU, utL, u1;
            int id1, id2;
            // A single task has no partner to trade with and keeps its share.
            for (int id = 0; n > 1 && id < n * n * n * n; id++)
            {
                u1 = _rnd.Next(1000, ur);
                u1 /= 1000000;
                id1 = _rnd.Next(0, n);
                id2 = _rnd.Next(0, n);
                while (id1 == id2)
                {
                    id2 = _rnd.Next(0, n);
                }
                utU = u[id1] + u1;
                utL = u[id2] - u1;
                if (utU > 1.0 / t[id1] && utU < 1
                    && utL > 1.0 / t[id2] && utL < 1)
                {
                    u[id1] = utU;
                    u[id2] = utL;
                }
            }
            return u;
        }

        /// <summary>
        /// Counts up from 1 to the first number divisible by n and by every element of tl. An empty
        /// list gives n. For example, n=30 with tl {20, 40} gives 120.
        /// </summary>
        protected int lcm(int n, List<int> tl)
        {
            int id = 1;
            bool run;
            while (true)
            {
                run = true;
                if (id % n != 0)
                {
                    run = false;
                }
                else
                {
                    foreach (int i in tl)
                    {
                        if (id % i != 0)
                        {
                            run = false;
                            break;
                        }
                    }
                }
                if (run)
                    break;
                id += 1;
            }
            return id;
        }
    }
    class Program
    {
        static void Main(string[] args)
        {
            Generator gen = new Generator();
            gen.ReadRequestFromXML("tasksets.xml");
            // The folder must exist before Generate opens its StreamWriter paths under Results.
            Directory.CreateDirectory("Results");
            gen.Generate();
        }
    }
}
