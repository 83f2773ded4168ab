// Stand-in for the DotNetNuke host (DNN cannot be had here): Common, Common.Utilities, Host.
// Only the members the module calls.
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Web;
using DotNetNuke.Data;

namespace DotNetNuke.Common
{
    public static class Globals
    {
        private static string _applicationMapPath;

        /// <summary>The site's root folder, without a trailing separator.</summary>
        public static string ApplicationMapPath
        {
            get { return _applicationMapPath ?? (HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/', '\\'); }
            set { _applicationMapPath = value; }
        }

        public static Version DataBaseVersion
        {
            // A fixed version in this stub. In DNN it is the version recorded for the installed
            // database.
            get { return new Version(7, 0, 0); }
        }

        /// <summary>Copies the reader's rows into a table and closes the reader.</summary>
        public static DataTable ConvertDataReaderToDataTable(IDataReader reader)
        {
            var table = new DataTable();
            try
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
            }
            finally
            {
                reader.Close();
            }
            return table;
        }

        /// <summary>The application's virtual path: it tells installations on one host apart.</summary>
        public static string GetApplicationName()
        {
            return HttpRuntime.AppDomainAppVirtualPath ?? "/";
        }

        public static string ResolveUrl(string url)
        {
            if (!url.StartsWith("~"))
                return url;
            return HttpRuntime.AppDomainAppVirtualPath == null ? url.Substring(1) : VirtualPathUtility.ToAbsolute(url);
        }
    }
}

namespace DotNetNuke.Common.Utilities
{
    public static class Null
    {
        public static readonly DateTime NullDate = DateTime.MinValue;
        public static readonly string NullString = "";
        public const int NullInteger = -1;
        public const float NullSingle = float.MinValue;

        /// <summary>The value, or the null of the field's type when the value is DBNull.</summary>
        public static object SetNull(object objValue, object objField)
        {
            if (objValue != DBNull.Value)
                return objValue;
            if (objField is int) return NullInteger;
            if (objField is float) return NullSingle;
            if (objField is DateTime) return NullDate;
            if (objField is bool) return false;
            if (objField is Guid) return Guid.Empty;
            // Any other field type gets an empty string in this stub. DNN also maps double and
            // decimal to their own null values and gives null for types it does not know.
            return NullString;
        }
    }

    public static class CBO
    {
        /// <summary>The first row as an object of objType (columns to properties by name, any case), or null.</summary>
        public static object FillObject(IDataReader dr, Type objType)
        {
            return dr.Read() ? Fill(dr, objType) : null;
        }

        public static ArrayList FillCollection(IDataReader dr, Type objType)
        {
            var list = new ArrayList();
            while (dr.Read())
                list.Add(Fill(dr, objType));
            return list;
        }

        private static object Fill(IDataReader dr, Type objType)
        {
            object item = Activator.CreateInstance(objType);
            for (int i = 0; i < dr.FieldCount; i++)
            {
                PropertyInfo property = objType.GetProperty(dr.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && !dr.IsDBNull(i))
                    property.SetValue(item, Convert.ChangeType(dr.GetValue(i), property.PropertyType), null);
            }
            return item;
        }
    }

    public static class Config
    {
        public static string GetConnectionString()
        {
            return WebConfig.Document.SelectSingleNode("/configuration/connectionStrings/add[@name='SiteSqlServer']/@connectionString").Value;
        }
    }

    public static class DataCache
    {
        public static void ClearCache()
        {
            var keys = new ArrayList();
            foreach (DictionaryEntry entry in HttpRuntime.Cache)
                keys.Add(entry.Key);
            foreach (string key in keys)
                HttpRuntime.Cache.Remove(key);
        }
    }
}

namespace DotNetNuke.Common.Lists
{
    /// <summary>
    /// An empty class in this stub, without any of the list members of DNN's ListController.
    /// </summary>
    public class ListController
    {
    }
}

namespace DotNetNuke.Entities.Host
{
    public static class Host
    {
        public static string GUID
        {
            get { return (string)HostData.Scalar("SELECT SettingValue FROM dbo.HostSettings WHERE SettingName = 'GUID'"); }
        }
    }
}

namespace DotNetNuke.Web.Client.ClientResourceManagement
{
    public static class ClientResourceManager
    {
        /// <summary>The host stand-in combines no client resources, so there is nothing to clear.</summary>
        public static void ClearCache()
        {
        }
    }
}
