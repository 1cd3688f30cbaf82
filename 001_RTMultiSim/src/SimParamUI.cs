using System;
using System.IO;
using System.Windows.Forms;

namespace RTMultiSim
{
    /// <summary>
    /// The main window: edits the settings of the simulation model, loads task sets and
    /// transaction sets into the models, and starts runs by locking a model.
    /// </summary>
    public partial class SimParamUI : Form
    {
        SimulationModel sm;
        TransactionSystemModel tsm;

        public SimParamUI(SimulationModel sm, TransactionSystemModel tsm)
        {
            InitializeComponent();
            this.sm = sm;
            this.tsm = tsm;
            comboPartitioner.SelectedIndex = 0;
            // The models raise these on the worker threads of the runs.
            sm.Locked += (s, e) => ShowStatus(labelStatus, "Simulation running");
            sm.Unlocked += (s, e) => ShowStatus(labelStatus, "Simulation ended");
            tsm.Locked += (s, e) => ShowStatus(labelGeneticStatus, "Genetic search running");
            tsm.Unlocked += (s, e) => ShowStatus(labelGeneticStatus, "Genetic search ended");
        }

        private void ShowStatus(Label label, string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Label, string>(ShowStatus), label, text);
                return;
            }
            label.Text = text;
        }

        /// <summary>
        /// Hands the fields to the simulation model, which ignores them while it is locked.
        /// </summary>
        private void ApplySettings()
        {
            sm.procNo = (int)TypedValue(numCpus);
            sm.SetProcGroups(textGroups.Text);
            sm.SetStrategies(textStrategies.Text);
            sm.SetPartitioner(comboPartitioner.Text);
            sm.phases = checkPhases.Checked ? 1 : 0;
            sm.linkGroups = checkLinkGroups.Checked;
            sm.writeResults = checkWriteResults.Checked;
            sm.simTime = (int)TypedValue(numSimTime);
        }

        /// <summary>
        /// The number the field shows. Under Mono a click does not always commit a typed number,
        /// so the text is read here; a field with no number keeps its last value.
        /// </summary>
        private static decimal TypedValue(NumericUpDown field)
        {
            decimal typed;
            if (decimal.TryParse(field.Text, out typed))
            {
                field.Value = Math.Max(field.Minimum, Math.Min(field.Maximum, typed));
            }
            return field.Value;
        }

        private void buttonOpenTasks_Click(object sender, EventArgs e)
        {
            if (openTasksDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            string file = openTasksDialog.FileName;
            // The filter chosen in the dialog says which kind of file it is.
            switch (openTasksDialog.FilterIndex)
            {
                case 1:
                    sm.ReadTasksFromFileXML(file);
                    break;
                case 2:
                    sm.ReadTasksFromFileCSV(file);
                    break;
                default:
                    sm.ReadATasksFromFileCSV(file);
                    break;
            }
            labelTasks.Text = Path.GetFileName(file) + ": " + sm.ts.Size().ToString() + " tasks";
        }

        private void buttonCheck_Click(object sender, EventArgs e)
        {
            ApplySettings();
            labelVerdict.Text = sm.CheckSchedulability() ? "Schedulable" : "Not schedulable";
        }

        private void buttonSimulate_Click(object sender, EventArgs e)
        {
            ApplySettings();
            sm.Type = 0;
            sm.Lock();
        }

        private void buttonOpenTransactions_Click(object sender, EventArgs e)
        {
            if (openTransactionsDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            tsm.ReadTransactionSetFromFile(openTransactionsDialog.FileName);
            labelTransactions.Text = Path.GetFileName(openTransactionsDialog.FileName) + ": "
                + tsm.ts.Size().ToString() + " transactions";
        }

        private void buttonGenetic_Click(object sender, EventArgs e)
        {
            ApplySettings();
            tsm.Lock();
        }
    }
}
