// Stand-in for Microsoft.ApplicationBlocks.Data (not served): SqlHelper hands each call on to
// PostgreSQL through Npgsql.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Npgsql;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        public static IDataReader ExecuteReader(string connectionString, string spName, params object[] parameterValues)
        {
            // The reader keeps its connection until the caller closes it.
            return Run(Procedure(connectionString, spName, parameterValues), c => c.ExecuteReader(CommandBehavior.CloseConnection), true);
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(Procedure(connectionString, spName, parameterValues), c => c.ExecuteNonQuery(), false);
        }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(Procedure(connectionString, spName, parameterValues), c => c.ExecuteScalar(), false);
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            NpgsqlCommand command = Command(connectionString, commandText);
            foreach (SqlParameter parameter in commandParameters)
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            return Run(command, c => c.ExecuteScalar(), false);
        }

        private static NpgsqlCommand Command(string connectionString, string sql)
        {
            var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            return new NpgsqlCommand(sql, connection);
        }

        /// <summary>A stored procedure is a function: SELECT * FROM name(@p0, @p1, ...) with the values in order.</summary>
        private static NpgsqlCommand Procedure(string connectionString, string spName, object[] parameterValues)
        {
            string[] names = new string[parameterValues.Length];
            for (int i = 0; i < names.Length; i++)
                names[i] = "@p" + i;
            NpgsqlCommand command = Command(connectionString, "SELECT * FROM " + spName + "(" + string.Join(", ", names) + ")");
            for (int i = 0; i < names.Length; i++)
                command.Parameters.AddWithValue(names[i], parameterValues[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// Runs the command and closes its connection, unless a reader keeps it. A unique-key
        /// violation surfaces as SqlException, as on SQL Server.
        /// </summary>
        private static T Run<T>(NpgsqlCommand command, Func<NpgsqlCommand, T> run, bool readerKeepsConnection)
        {
            bool done = false;
            try
            {
                T result = run(command);
                done = true;
                return result;
            }
            catch (PostgresException ex) when (ex.SqlState == PostgresErrorCodes.UniqueViolation)
            {
                // SqlException has no public constructor.
                throw (SqlException)Activator.CreateInstance(typeof(SqlException), BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new object[] { ex.MessageText, null, ex, Guid.Empty }, null);
            }
            finally
            {
                if (!done || !readerKeepsConnection)
                    command.Connection.Dispose();
            }
        }
    }
}
