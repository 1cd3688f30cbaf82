namespace RTMultiSim
{
    partial class SimParamUI
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelCpus = new System.Windows.Forms.Label();
            this.numCpus = new System.Windows.Forms.NumericUpDown();
            this.labelGroups = new System.Windows.Forms.Label();
            this.textGroups = new System.Windows.Forms.TextBox();
            this.labelStrategies = new System.Windows.Forms.Label();
            this.textStrategies = new System.Windows.Forms.TextBox();
            this.labelPartitioner = new System.Windows.Forms.Label();
            this.comboPartitioner = new System.Windows.Forms.ComboBox();
            this.labelSimTime = new System.Windows.Forms.Label();
            this.numSimTime = new System.Windows.Forms.NumericUpDown();
            this.checkPhases = new System.Windows.Forms.CheckBox();
            this.checkLinkGroups = new System.Windows.Forms.CheckBox();
            this.checkWriteResults = new System.Windows.Forms.CheckBox();
            this.buttonOpenTasks = new System.Windows.Forms.Button();
            this.buttonCheck = new System.Windows.Forms.Button();
            this.buttonSimulate = new System.Windows.Forms.Button();
            this.buttonOpenTransactions = new System.Windows.Forms.Button();
            this.buttonGenetic = new System.Windows.Forms.Button();
            this.labelTasks = new System.Windows.Forms.Label();
            this.labelVerdict = new System.Windows.Forms.Label();
            this.labelTransactions = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelGeneticStatus = new System.Windows.Forms.Label();
            this.openTasksDialog = new System.Windows.Forms.OpenFileDialog();
            this.openTransactionsDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // labelCpus
            this.labelCpus.AutoSize = true;
            this.labelCpus.Location = new System.Drawing.Point(12, 15);
            this.labelCpus.Name = "labelCpus";
            this.labelCpus.Text = "CPUs";
            // numCpus
            this.numCpus.Location = new System.Drawing.Point(130, 12);
            this.numCpus.Name = "numCpus";
            this.numCpus.Size = new System.Drawing.Size(200, 20);
            // labelGroups
            this.labelGroups.AutoSize = true;
            this.labelGroups.Location = new System.Drawing.Point(12, 43);
            this.labelGroups.Name = "labelGroups";
            this.labelGroups.Text = "CPU groups";
            // textGroups
            this.textGroups.Location = new System.Drawing.Point(130, 40);
            this.textGroups.Name = "textGroups";
            this.textGroups.Size = new System.Drawing.Size(200, 20);
            // labelStrategies
            this.labelStrategies.AutoSize = true;
            this.labelStrategies.Location = new System.Drawing.Point(12, 71);
            this.labelStrategies.Name = "labelStrategies";
            this.labelStrategies.Text = "Strategies";
            // textStrategies
            this.textStrategies.Location = new System.Drawing.Point(130, 68);
            this.textStrategies.Name = "textStrategies";
            this.textStrategies.Size = new System.Drawing.Size(200, 20);
            // labelPartitioner
            this.labelPartitioner.AutoSize = true;
            this.labelPartitioner.Location = new System.Drawing.Point(12, 99);
            this.labelPartitioner.Name = "labelPartitioner";
            this.labelPartitioner.Text = "Partitioner";
            // comboPartitioner
            this.comboPartitioner.Location = new System.Drawing.Point(130, 96);
            this.comboPartitioner.Name = "comboPartitioner";
            this.comboPartitioner.Size = new System.Drawing.Size(200, 20);
            // labelSimTime
            this.labelSimTime.AutoSize = true;
            this.labelSimTime.Location = new System.Drawing.Point(12, 127);
            this.labelSimTime.Name = "labelSimTime";
            this.labelSimTime.Text = "Simulation time";
            // numSimTime
            this.numSimTime.Location = new System.Drawing.Point(130, 124);
            this.numSimTime.Name = "numSimTime";
            this.numSimTime.Size = new System.Drawing.Size(200, 20);
            // checkPhases
            this.checkPhases.AutoSize = true;
            this.checkPhases.Location = new System.Drawing.Point(130, 152);
            this.checkPhases.Name = "checkPhases";
            this.checkPhases.Text = "Random phases";
            // checkLinkGroups
            this.checkLinkGroups.AutoSize = true;
            this.checkLinkGroups.Location = new System.Drawing.Point(130, 176);
            this.checkLinkGroups.Name = "checkLinkGroups";
            this.checkLinkGroups.Text = "Link groups";
            // checkWriteResults
            this.checkWriteResults.AutoSize = true;
            this.checkWriteResults.Location = new System.Drawing.Point(130, 200);
            this.checkWriteResults.Name = "checkWriteResults";
            this.checkWriteResults.Text = "Write results";
            // buttonOpenTasks
            this.buttonOpenTasks.Location = new System.Drawing.Point(12, 224);
            this.buttonOpenTasks.Name = "buttonOpenTasks";
            this.buttonOpenTasks.Size = new System.Drawing.Size(150, 24);
            this.buttonOpenTasks.Text = "Open task set...";
            this.buttonOpenTasks.Click += new System.EventHandler(this.buttonOpenTasks_Click);
            // buttonCheck
            this.buttonCheck.Location = new System.Drawing.Point(12, 254);
            this.buttonCheck.Name = "buttonCheck";
            this.buttonCheck.Size = new System.Drawing.Size(150, 24);
            this.buttonCheck.Text = "Check schedulability";
            this.buttonCheck.Click += new System.EventHandler(this.buttonCheck_Click);
            // buttonSimulate
            this.buttonSimulate.Location = new System.Drawing.Point(12, 284);
            this.buttonSimulate.Name = "buttonSimulate";
            this.buttonSimulate.Size = new System.Drawing.Size(150, 24);
            this.buttonSimulate.Text = "Simulate folder";
            this.buttonSimulate.Click += new System.EventHandler(this.buttonSimulate_Click);
            // buttonOpenTransactions
            this.buttonOpenTransactions.Location = new System.Drawing.Point(12, 314);
            this.buttonOpenTransactions.Name = "buttonOpenTransactions";
            this.buttonOpenTransactions.Size = new System.Drawing.Size(150, 24);
            this.buttonOpenTransactions.Text = "Open transactions...";
            this.buttonOpenTransactions.Click += new System.EventHandler(this.buttonOpenTransactions_Click);
            // buttonGenetic
            this.buttonGenetic.Location = new System.Drawing.Point(12, 344);
            this.buttonGenetic.Name = "buttonGenetic";
            this.buttonGenetic.Size = new System.Drawing.Size(150, 24);
            this.buttonGenetic.Text = "Genetic search";
            this.buttonGenetic.Click += new System.EventHandler(this.buttonGenetic_Click);
            // labelTasks
            this.labelTasks.AutoSize = true;
            this.labelTasks.Location = new System.Drawing.Point(170, 229);
            this.labelTasks.Name = "labelTasks";
            // labelVerdict
            this.labelVerdict.AutoSize = true;
            this.labelVerdict.Location = new System.Drawing.Point(170, 259);
            this.labelVerdict.Name = "labelVerdict";
            // labelTransactions
            this.labelTransactions.AutoSize = true;
            this.labelTransactions.Location = new System.Drawing.Point(170, 319);
            this.labelTransactions.Name = "labelTransactions";
            // labelStatus
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(170, 289);
            this.labelStatus.Name = "labelStatus";
            // labelGeneticStatus
            this.labelGeneticStatus.AutoSize = true;
            this.labelGeneticStatus.Location = new System.Drawing.Point(170, 349);
            this.labelGeneticStatus.Name = "labelGeneticStatus";
            this.numCpus.Minimum = 1;
            this.numCpus.Value = 2;
            this.textGroups.Text = "{0}{1}";
            this.textStrategies.Text = "RM RM";
            this.comboPartitioner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPartitioner.Items.AddRange(new object[] { "Load", "Affinity", "Default" });
            this.numSimTime.Maximum = 10000000;
            this.numSimTime.Value = 1000;
            // openTasksDialog
            this.openTasksDialog.Filter = "Task set (*.xml)|*.xml|Period,exec lines (*.txt;*.csv)|*.txt;*.csv|Per-processor schedule (*.txt)|*.txt";
            // openTransactionsDialog
            this.openTransactionsDialog.Filter = "Transaction set (*.txt)|*.txt|All files (*.*)|*.*";
            // SimParamUI
            this.ClientSize = new System.Drawing.Size(480, 380);
            this.Controls.Add(this.labelCpus);
            this.Controls.Add(this.numCpus);
            this.Controls.Add(this.labelGroups);
            this.Controls.Add(this.textGroups);
            this.Controls.Add(this.labelStrategies);
            this.Controls.Add(this.textStrategies);
            this.Controls.Add(this.labelPartitioner);
            this.Controls.Add(this.comboPartitioner);
            this.Controls.Add(this.labelSimTime);
            this.Controls.Add(this.numSimTime);
            this.Controls.Add(this.checkPhases);
            this.Controls.Add(this.checkLinkGroups);
            this.Controls.Add(this.checkWriteResults);
            this.Controls.Add(this.buttonOpenTasks);
            this.Controls.Add(this.buttonCheck);
            this.Controls.Add(this.buttonSimulate);
            this.Controls.Add(this.buttonOpenTransactions);
            this.Controls.Add(this.buttonGenetic);
            this.Controls.Add(this.labelTasks);
            this.Controls.Add(this.labelVerdict);
            this.Controls.Add(this.labelTransactions);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelGeneticStatus);
            this.Name = "SimParamUI";
            this.Text = "RTMultiSim";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelCpus;
        private System.Windows.Forms.NumericUpDown numCpus;
        private System.Windows.Forms.Label labelGroups;
        private System.Windows.Forms.TextBox textGroups;
        private System.Windows.Forms.Label labelStrategies;
        private System.Windows.Forms.TextBox textStrategies;
        private System.Windows.Forms.Label labelPartitioner;
        private System.Windows.Forms.ComboBox comboPartitioner;
        private System.Windows.Forms.Label labelSimTime;
        private System.Windows.Forms.NumericUpDown numSimTime;
        private System.Windows.Forms.CheckBox checkPhases;
        private System.Windows.Forms.CheckBox checkLinkGroups;
        private System.Windows.Forms.CheckBox checkWriteResults;
        private System.Windows.Forms.Button buttonOpenTasks;
        private System.Windows.Forms.Button buttonCheck;
        private System.Windows.Forms.Button buttonSimulate;
        private System.Windows.Forms.Button buttonOpenTransactions;
        private System.Windows.Forms.Button buttonGenetic;
        private System.Windows.Forms.Label labelTasks;
        private System.Windows.Forms.Label labelVerdict;
        private System.Windows.Forms.Label labelTransactions;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelGeneticStatus;
        private System.Windows.Forms.OpenFileDialog openTasksDialog;
        private System.Windows.Forms.OpenFileDialog openTransactionsDialog;
    }
}
