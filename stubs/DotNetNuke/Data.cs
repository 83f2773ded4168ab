// Stand-in for the DotNetNuke host (DNN cannot be had here): its own access to the host tables
// (Schema/host.sql) in PostgreSQL, and its reading of the site's web.config.
using System;
using System.Data;
using System.IO;
using System.Xml;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using Npgsql;

namespace DotNetNuke.Data
{
    internal static class HostData
    {
        private static NpgsqlCommand Command(string sql, object[] args)
        {
            var connection = new NpgsqlConnection(Config.GetConnectionString());
            connection.Open();
            var command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < args.Length; i++)
                command.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs a query with @p0, @p1 ... and returns its rows.</summary>
        public static DataTable Table(string sql, params object[] args)
        {
            using (NpgsqlCommand command = Command(sql, args))
            using (command.Connection)
                return Globals.ConvertDataReaderToDataTable(command.ExecuteReader());
        }

        public static DataRow Row(string sql, params object[] args)
        {
            DataTable table = Table(sql, args);
            return table.Rows.Count == 0 ? null : table.Rows[0];
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (NpgsqlCommand command = Command(sql, args))
            using (command.Connection)
                return command.ExecuteScalar();
        }

        /// <summary>Null for a missing value (DBNull, or DNN's null date).</summary>
        public static object Value(DateTime date)
        {
            return date == Null.NullDate ? null : (object)date;
        }
    }

    internal static class WebConfig
    {
        private static string _path;
        private static DateTime _written;
        private static XmlDocument _document;

        /// <summary>The site's web.config, read again when it or ApplicationMapPath changes.</summary>
        public static XmlDocument Document
        {
            get
            {
                string path = Path.Combine(Globals.ApplicationMapPath, "web.config");
                DateTime written = File.GetLastWriteTimeUtc(path);
                if (_document == null || path != _path || written != _written)
                {
                    var document = new XmlDocument();
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        document.Load(stream);
                    _document = document;
                    _path = path;
                    _written = written;
                }
                return _document;
            }
        }
    }
}
