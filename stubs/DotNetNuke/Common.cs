// Stand-in for the DotNetNuke host (DNN cannot be had here): Common, Common.Utilities.
// Only the members the module calls.
using System;
using System.Collections;
using System.Data;
using System.Web;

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
            get { return new Version(7, 0, 0); }
        }

        public static DataTable ConvertDataReaderToDataTable(IDataReader reader)
        {
            throw new NotImplementedException();
        }

        public static string GetApplicationName()
        {
            throw new NotImplementedException();
        }

        public static string ResolveUrl(string url)
        {
            throw new NotImplementedException();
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

        public static object SetNull(object objValue, object objField)
        {
            throw new NotImplementedException();
        }
    }

    public static class CBO
    {
        public static object FillObject(IDataReader dr, Type objType)
        {
            throw new NotImplementedException();
        }

        public static ArrayList FillCollection(IDataReader dr, Type objType)
        {
            throw new NotImplementedException();
        }
    }

    public static class Config
    {
        public static string GetConnectionString()
        {
            throw new NotImplementedException();
        }
    }

    public static class DataCache
    {
        public static void ClearCache()
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.Common.Lists
{
    public class ListController
    {
    }
}

namespace DotNetNuke.Web.Client.ClientResourceManagement
{
    public static class ClientResourceManager
    {
        public static void ClearCache()
        {
            throw new NotImplementedException();
        }
    }
}
