namespace Torvoza.Common.Dal
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Runs SQL on the database that the caller's config file names under the connection string
    /// "Kingshop"; its providerName picks the ADO.NET provider. Values go in as parameters @p0,
    /// @p1, ... in the order given.
    /// </summary>
    public static class Commons
    {
        public const string ConnectionName = "Kingshop";

        // Read once, on first use: under Mono, the first use of System.Web in an AppDomain that is
        // not the default one swaps that domain's configuration for a web one without it.
        private static readonly ConnectionStringSettings Settings = ConfigurationManager.ConnectionStrings[ConnectionName];
        private static readonly DbProviderFactory Factory = DbProviderFactories.GetFactory(Settings.ProviderName);

        /// <summary>
        /// The first column of the first row, or null when there is no row.
        /// </summary>
        public static object GetScalar(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteScalar());
        }

        /// <summary>
        /// The first row, or null when there is none.
        /// </summary>
        public static DataRow GetRow(string sql, params object[] values)
        {
            DataTable table = GetDataSet(sql, values).Tables[0];
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        public static DataSet GetDataSet(string sql, params object[] values)
        {
            return Run(sql, values, command =>
            {
                var dataSet = new DataSet();
                using (DbDataAdapter adapter = Factory.CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(dataSet);
                }
                return dataSet;
            });
        }

        /// <summary>
        /// Returns the number of rows affected.
        /// </summary>
        public static int Execute(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteNonQuery());
        }

        private static T Run<T>(string sql, object[] values, Func<DbCommand, T> work)
        {
            using (DbConnection connection = Factory.CreateConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                connection.ConnectionString = Settings.ConnectionString;
                connection.Open();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                return work(command);
            }
        }
    }
}
