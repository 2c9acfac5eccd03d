// Stand-in for the host's CommonService framework, which can't be had here: its database helper, on
// PostgreSQL through Npgsql. The connection string is the setting DB_CONN of the host's config file.
using System;
using System.Data;
using CommonService.Utils.Common;
using Npgsql;

namespace CommonService.Database
{
    public static class DbHelper
    {
        /// <summary>
        /// Runs sql with args bound in order to $1, $2, …
        /// </summary>
        static T Run<T>(string sql, object[] args, Func<NpgsqlCommand, T> run)
        {
            using (var conn = new NpgsqlConnection(ConfigUtils.GetConfigValue("DB_CONN")))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                foreach (object arg in args)
                {
                    cmd.Parameters.Add(new NpgsqlParameter { Value = arg ?? DBNull.Value });
                }
                conn.Open();
                return run(cmd);
            }
        }

        public static DataTable Query(string sql, params object[] args)
        {
            return Run(sql, args, cmd =>
            {
                var table = new DataTable();
                using (var reader = cmd.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            });
        }

        public static int Execute(string sql, params object[] args)
        {
            return Run(sql, args, cmd => cmd.ExecuteNonQuery());
        }
    }
}
