/*
 * Builds the simulation and transaction system models, wires GA and simulation starters to them,
 * and then runs the parameter form on the UI thread until it closes.
 */
using System;
using System.Windows.Forms;
using RTMultiSim.GA;
using RTMultiSim.Transactions;
using RTMultiSim;
using RTMultiSim.Sim;

namespace RTMultiSim
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            SimulationModel sm = new SimulationModel();

            TransactionSystemModel tsm = new TransactionSystemModel();
            GAStarter gaStarter = new GAStarter(sm, tsm);
            SimulationStarter simulationStarter = new SimulationStarter(sm, gaStarter);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new SimParamUI(sm, tsm));
        }
    }
}
