/*
 * Runs one SQL query against the PostgreSQL database whose connection string is stored as
 * RTMultiSim in the application configuration. The extra arguments are bound in order as
 * parameters p0, p1 and so on, and every result row comes back as an array of its column values.
 */
using System.Collections.Generic;
using System.Configuration;
using Npgsql;

namespace Tests.RTMultiSim
{
    /// <summary>
    /// Reads rows back from the results database named in the program's settings.
    /// </summary>
    static class Results
    {
        public static List<object[]> Query(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["RTMultiSim"].ConnectionString))
            {
                conn.Open();
                using (var cmd = new NpgsqlCommand(sql, conn))
                {
                    // The i-th value is bound under the name p followed by i, so the SQL must name
                    // its placeholders that way.
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.AddWithValue("p" + i, values[i]);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            var row = new object[r.FieldCount];
                            r.GetValues(row);
                            rows.Add(row);
                        }
                }
            }
            return rows;
        }
    }
}
