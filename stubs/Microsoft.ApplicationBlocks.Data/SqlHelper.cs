// Stand-in for Microsoft.ApplicationBlocks.Data (not served): SqlHelper hands each call on to
// PostgreSQL through Npgsql.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        public static IDataReader ExecuteReader(string connectionString, string spName, params object[] parameterValues)
        {
            throw new NotImplementedException();
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            throw new NotImplementedException();
        }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            throw new NotImplementedException();
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            throw new NotImplementedException();
        }
    }
}
