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
                Assert.Equal(0, sm.phases);
                Assert.Equal(500, sm.simTime);
                Assert.Equal("Simulation running", Field<Label>(form, "labelStatus").Text);

                // A run ends on its worker thread; the window shows it once it handles its messages.
                var worker = new System.Threading.Thread(() => sm.Unlock());
                worker.Start();
                worker.Join();
                Application.DoEvents();
                Assert.Equal("Simulation ended", Field<Label>(form, "labelStatus").Text);
            }
        }
    }
}
