/*
 * Tests for the task-set generator. One test runs its entry point in a temporary folder holding
 * tasksets.xml and checks each tasks file it writes under Results. The other reaches the inherited
 * lcm helper through a subclass.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Tests.TG
{
    public class GeneratorTests
    {
        [Fact]
        public void MainWritesTheRequestedTaskSetsIntoResults()
        {
            string dir = TempFolder.New("tg");
            File.WriteAllText(Path.Combine(dir, "tasksets.xml"),
                "<Tasksets><Taskset N=\"3\" U=\"0.6\" LCM=\"240\" SETS=\"2\" /></Tasksets>");
            string old = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                // The generator works relative to the current directory, so the directory is
                // switched for the call and restored in finally even if the call throws.
                typeof(global::TG.Generator).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Environment.CurrentDirectory = old;
            }

            string[] files = Directory.GetFiles(Path.Combine(dir, "Results"), "tasks*.xml");
            Assert.Equal(2, files.Length);
            foreach (string f in files)
            {
                XElement root = XDocument.Load(f).Root;
                var tasks = root.Elements("Task").ToList();
                Assert.Equal(3, tasks.Count);
                double u = 0;
                int hyper = 1;
                foreach (XElement t in tasks)
                {
                    Assert.Equal("periodic", (string)t.Attribute("type"));
                    int c = (int)t.Attribute("C"), d = (int)t.Attribute("D"), p = (int)t.Attribute("T");
                    Assert.Equal(p, d);
                    // Periods must lie between 20 and the LCM cap of 240, and the hyperperiod
                    // built with Lcm must not exceed that cap.
                    Assert.InRange(p, 20, 240);
                    Assert.True(c >= 1);
                    u += (double)c / p;
                    hyper = Lcm(hyper, p);
                }
                Assert.True(hyper <= 240);
                // The set's utilisation must sit within 0.03 below the requested 0.6 and match the
                // U attribute to six places.
                Assert.True(u <= 0.6 && u > 0.57, "utilisation " + u);
                Assert.Equal(u, double.Parse((string)root.Attribute("U"), CultureInfo.InvariantCulture), 6);
            }
        }

        [Fact]
        public void LcmCoversThePeriodAndEveryChosenOne()
        {
            var g = new LcmProbe();
            Assert.Equal(120, g.Lcm(30, new System.Collections.Generic.List<int> { 40 }));
            Assert.Equal(30, g.Lcm(30, new System.Collections.Generic.List<int>()));
            // lcm folds the list into n: 80 and 60 give 240, and 240 with 120 stays 240. An empty
            // list returns n.
            Assert.Equal(240, g.Lcm(80, new System.Collections.Generic.List<int> { 60, 120 }));
        }

        private class LcmProbe : global::TG.Generator
        {
            public int Lcm(int n, System.Collections.Generic.List<int> tl) { return lcm(n, tl); }
        }

        private static int Lcm(int a, int b)
        {
            int x = a, y = b;
            while (y != 0) { int r = x % y; x = y; y = r; }
            // Euclid's loop leaves the gcd in x, and dividing before multiplying keeps the product
            // small: 4 and 6 give 4 / 2 × 6 = 12.
            return a / x * b;
        }
    }
}
