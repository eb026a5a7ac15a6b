/*
 * Runs parameterised SQL on PostgreSQL through Npgsql, and each call opens its own connection and
 * closes it on return, so no connection or transaction spans two calls. Table fills a DataTable,
 * Scalar returns the first cell and Execute returns the affected row count. All three build their
 * command through Command, which turns the flat name/value array into parameters.
 */
using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace Jalsano.Framework
{
    /// <summary>
    /// The one data-access helper: runs SQL on the database of the connection string "System.Data.SqlClient",
    /// with values passed as parameters, given as name and value pairs ("@id", 5, ...). A null value is sent as NULL.
    /// </summary>
    public static class Db
    {
        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["System.Data.SqlClient"].ConnectionString; }
        }

        public static DataTable Table(string sql, params object[] parameters)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = Command(connection, sql, parameters))
            using (var adapter = new NpgsqlDataAdapter(command))
            {
                var table = new DataTable("Table");
                // Fill opens and closes the connection itself, so no Open call comes before it.
                adapter.Fill(table);
                return table;
            }
        }

        public static object Scalar(string sql, params object[] parameters)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = Command(connection, sql, parameters))
            {
                connection.Open();
                object value = command.ExecuteScalar();
                // Callers test the result against null both for a NULL cell and for a query that
                // returns no row.
                return value == DBNull.Value ? null : value;
            }
        }

        public static int Execute(string sql, params object[] parameters)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = Command(connection, sql, parameters))
            {
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, object[] parameters)
        {
            var command = new NpgsqlCommand(sql, connection);
            // The array alternates name and value. An empty array adds nothing, and a trailing
            // name without a value is ignored: ("@id", 5, "@x") adds only @id.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                // Each even position must hold a string name, or the cast throws before the
                // command runs.
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return command;
        }
    }
}
