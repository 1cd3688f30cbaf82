using System.Configuration;
using Npgsql;
using RTMultiSim.Processes;

namespace RTMultiSim.Sim
{
    /// <summary>
    /// Writes simulation results to the PostgreSQL database named by the "RTMultiSim" connection
    /// string of the program's settings; the tables are in schema.sql beside the code.
    /// </summary>
    public class SimulationDA
    {
        protected string _connectionString;

        public SimulationDA()
        {
            _connectionString = ConfigurationManager.ConnectionStrings["RTMultiSim"].ConnectionString;
        }

        /// <summary>
        /// Adds a simulation row and returns its id.
        /// </summary>
        public int InsertSimulation(string description)
        {
            return (int)Execute("INSERT INTO simulation (description) VALUES (@description) RETURNING id",
                "description", description);
        }

        public void UpdateSimulation(int id, double fitness)
        {
            Execute("UPDATE simulation SET fitness = @fitness WHERE id = @id", "fitness", fitness, "id", id);
        }

        /// <summary>
        /// Adds the row of a finished job.
        /// </summary>
        public void InsertProcess(Process p, int simId)
        {
            Execute("INSERT INTO process (sim_id, process_id, task_id, release_time, deadline, completed_time, response_time) " +
                "VALUES (@sim, @process, @task, @release, @deadline, @completed, @response)",
                "sim", simId, "process", p.ID, "task", p.task.ID, "release", p.ReleaseTime, "deadline", p.Deadline,
                "completed", p.CompletedTime, "response", p.ResponseTime);
        }

        /// <summary>
        /// Adds the row of a finished job's thread, with the CPUs it ran on in order.
        /// </summary>
        public void InsertThread(Thread t, int simId)
        {
            Execute("INSERT INTO thread (sim_id, process_id, thread_id, release_time, start_time, completed_time, cpu_time, migrations, cpus) " +
                "VALUES (@sim, @process, @thread, @release, @start, @completed, @cputime, @migrations, @cpus)",
                "sim", simId, "process", t.Process.ID, "thread", t.ID, "release", t.ReleaseTime, "start", t.Stats.StartTime,
                "completed", t.Stats.CompletedTime, "cputime", t.Stats.CPUTime, "migrations", t.Stats.Migrations,
                "cpus", string.Join(",", t.Stats.GetCPUs()));
        }

        /// <summary>
        /// Runs one statement with its values as parameters, given as name and value pairs, and
        /// returns the first column of its first row.
        /// </summary>
        protected object Execute(string sql, params object[] parameters)
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(_connectionString))
            {
                conn.Open();
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
                {
                    for (int i = 0; i < parameters.Length; i += 2)
                    {
                        cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                    }
                    return cmd.ExecuteScalar();
                }
            }
        }
    }
}
