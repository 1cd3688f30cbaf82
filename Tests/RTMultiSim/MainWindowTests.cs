/*
 * Drives the main window the way a user would and checks what reaches the models. Field finds a
 * named control anywhere in the form. Type writes into a number field's text box without
 * committing the field's value, so each check also covers the window reading typed text. The
 * second test sets fields directly, clicks Simulate, and follows the status label through the
 * start and end of a run.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using global::RTMultiSim;
using global::RTMultiSim.Strategies;
using Xunit;

namespace Tests.RTMultiSim
{
    public class MainWindowTests
    {
        static T Field<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        static void Type(NumericUpDown field, string text)
        {
            // Writes to the text box inside the NumericUpDown; setting its Text leaves Value
            // unchanged until the window parses it.
            field.Controls.OfType<TextBox>().Single().Text = text;
        }

        [Fact]
        public void NumbersTypedIntoTheFieldsReachTheModelOnEveryClick()
        {
            var sm = new SimulationModel();
            var tsm = new TransactionSystemModel();
            string dir = TempFolder.New("window");
            // Utilization 1.0 with a largest task of 0.5: schedulable on 2 CPUs, not on 1.
            File.WriteAllLines(Path.Combine(dir, "tasks.txt"), new[] { "period,exec", "8,4", "12,3", "24,6" });
            sm.ReadTasksFromFileCSV(Path.Combine(dir, "tasks.txt"));
            using (var form = new SimParamUI(sm, tsm))
            {
                form.Show();
                var cpus = Field<NumericUpDown>(form, "numCpus");
                // Alternating 1 and 2 means a stale CPU count would give the wrong verdict on each
                // click.
                foreach (var typed in new[] { "1", "2", "1", "2" })
                {
                    Type(cpus, typed);
                    Field<Button>(form, "buttonCheck").PerformClick();
                    Assert.Equal(int.Parse(typed), sm.procNo);
                    Assert.Equal(typed == "2" ? "Schedulable" : "Not schedulable", Field<Label>(form, "labelVerdict").Text);
                }

                var simTime = Field<NumericUpDown>(form, "numSimTime");
                Type(simTime, "7");
                Field<Button>(form, "buttonCheck").PerformClick();
                Type(simTime, "9");
                Field<Button>(form, "buttonCheck").PerformClick();
                // Only the last typed number counts: 7 is replaced by 9 before the model is read
                // again.
                Assert.Equal(9, sm.simTime);

                // An emptied field keeps the last value it held.
                Type(cpus, "");
                Field<Button>(form, "buttonCheck").PerformClick();
                // TryParse fails on the empty text, so the field keeps 2 from the last number
                // typed.
                Assert.Equal(2, sm.procNo);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TheSimulateButtonHandsTheFieldsToTheModelLocksItAndShowsTheRun()
        {
            var sm = new SimulationModel();
            var tsm = new TransactionSystemModel();
            using (var form = new SimParamUI(sm, tsm))
            {
                form.Show();
                Field<NumericUpDown>(form, "numCpus").Value = 4;
                Field<TextBox>(form, "textGroups").Text = "{0 1}{2 3}";
                Field<TextBox>(form, "textStrategies").Text = "EDF LSF";
                Field<ComboBox>(form, "comboPartitioner").SelectedItem = "Affinity";
                Field<CheckBox>(form, "checkLinkGroups").Checked = true;
                Field<CheckBox>(form, "checkWriteResults").Checked = true;
                Field<NumericUpDown>(form, "numSimTime").Value = 500;
                // Set to 1 first, so the expected 0 shows that the Simulate button resets it.
                sm.Type = 1;

                Field<Button>(form, "buttonSimulate").PerformClick();

                Assert.True(sm.IsLocked());
                Assert.Equal(0, sm.Type);
                Assert.Equal(4, sm.procNo);
                Assert.Equal(new[] { "0 1", "2 3" }, sm.procGroups.Select(g => string.Join(" ", g)));
                Assert.IsType<EDFmp>(sm.strategies[0]);
                Assert.IsType<LSFmp>(sm.strategies[1]);
                Assert.IsType<SimpleAffinityPartitioner>(sm.partitioner);
                Assert.True(sm.linkGroups && sm.writeResults);
                // checkPhases is left alone, so phases is expected to be 0.
                Assert.Equal(0, sm.phases);
                Assert.Equal(500, sm.simTime);
                // The label has changed without any messages being pumped, so the test expects
                // Locked to be handled on this thread.
                Assert.Equal("Simulation running", Field<Label>(form, "labelStatus").Text);

                // A run ends on its worker thread; the window shows it once it handles its messages.
                var worker = new System.Threading.Thread(() => sm.Unlock());
                worker.Start();
                worker.Join();
                // Unlock on another thread makes ShowStatus post through BeginInvoke; Join ensures
                // the post is queued before DoEvents runs it.
                Application.DoEvents();
                Assert.Equal("Simulation ended", Field<Label>(form, "labelStatus").Text);
            }
        }
    }
}
