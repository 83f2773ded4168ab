/*
 * Helpers for the licensing code. They derive a site alias from a request URL by testing growing
 * path prefixes against the DotNetNuke portal alias table, and map tab IDs to domain aliases
 * through a one-hour web cache filled from the data provider. They also locate the license key
 * file and XML-serialize it, and read the machineKey decryptionKey from web.config.
 * ReturnProperAlias passes the request's absolute URI and scheme to ReturnAliasFromUrl, and that
 * result is the domain given to the LicenseUtility built by ReturnLicenseInstallationStatus. All
 * methods are static, and the abstract class with a protected constructor cannot be created
 * directly.
 */
using System.Collections.Generic;
using System.IO;

using System.Xml;
using System.Xml.Serialization;
using System.Web;
using DotNetNuke.Common.Utilities;
using System;
using System.Data;
using DotNetNuke.Common;

namespace ZalneLix.MPUS.X.Engine.Licensing
{

    public abstract class LicenseUtilsConfig
    {
        #region Public Methods

        public static string ReturnAliasFromUrl(string inputUrl, string pScheme, bool replaceScheme)
        {
            string alias = "";
            string[] urlParts = inputUrl.Split(Convert.ToChar("/"));
            DotNetNuke.Entities.Portals.PortalAliasInfo portalAliasInfo = null;
            DotNetNuke.Entities.Portals.PortalAliasInfo portalAliasInfo2 = null;
            if (urlParts.Length != 0)
            {
                foreach (string part in urlParts)
                {
                    // Skips the scheme segment (such as "https:") and the empty segments left by
                    // "//". Note that any segment containing "http" anywhere in its text is also
                    // skipped.
                    if (part.Contains("http") | string.IsNullOrEmpty(part))
                    {
                        continue;
                    }
                    if (alias == "")
                    {
                        alias = part;
                    }
                    else
                    {
                        alias = alias + "/" + part;
                    }

                    // While no prefix has matched yet, portalAliasInfo is looked up again on each
                    // longer prefix, so the first match decides where the alias starts.
                    if (portalAliasInfo == null)
                        portalAliasInfo = DotNetNuke.Entities.Portals.PortalAliasController.GetPortalAliasInfo(alias);
                    else
                    {
                        // After a match, only one more segment is tried and the loop stops either
                        // way.
                        portalAliasInfo2 = DotNetNuke.Entities.Portals.PortalAliasController.GetPortalAliasInfo(alias);
                        if (portalAliasInfo2 == null)
                        {
                            // Takes the segment just appended back off, falling back to the prefix
                            // that matched.
                            alias=alias.Replace("/" + part, "");
                            break;
                        }
                        else
                            break;
                    }
                }
            }
            if (replaceScheme)
                alias = alias.Replace(pScheme + "://", "");

            return alias;
        }

        /// <summary>
        /// Returns the domain alias for a tab, or an empty string when the tab is not found even
        /// after a reload. The TabID to DomainAlias map is cached for 60 minutes with absolute
        /// expiry. A cache miss for an unknown tab reloads the whole map from the database on every
        /// call.
        /// </summary>
        public static string ReturnPortalAliasByTabId(int tabId)
        {
            Dictionary<string, string> TabsPortalAlias = new Dictionary<string, string>();
            string _tabId = tabId.ToString();
            if (HttpContext.Current.Cache["ZALNELIX_MPUS_TabsPortalAlias_Cache"] != null)
            {
                TabsPortalAlias = (Dictionary<string, string>)HttpContext.Current.Cache["ZALNELIX_MPUS_TabsPortalAlias_Cache"];
                if (TabsPortalAlias.ContainsKey(_tabId))
                {
                    return TabsPortalAlias[_tabId];
                }
                else
                {
                    // Clears the dictionary instance that is stored in the cache, so any other
                    // holder of that reference sees it empty before the entry is removed. The map
                    // is then refilled from ZalneLix_MPUS_X_GetDomainAliasByTabs.
                    TabsPortalAlias.Clear();
                    HttpContext.Current.Cache.Remove("ZALNELIX_MPUS_TabsPortalAlias_Cache");
                    IDataReader dr = DataProvider.Instance().ZalneLix_MPUS_X_GetDomainAliasByTabs();
                    DataTable dt = Globals.ConvertDataReaderToDataTable(dr);

                    foreach (DataRow dRow in dt.Rows)
                    {
                        // Dictionary.Add throws if the data reader returns the same TabID twice.
                        TabsPortalAlias.Add(dRow["TabID"].ToString(), dRow["DomainAlias"].ToString());
                    }
                    DateTime expireDate = DateTime.Now.AddMinutes(60);

                    // Checks again before adding, because another request may have stored a map in
                    // the meantime; in that case this local map is returned from but not cached.
                    if (HttpContext.Current.Cache["ZALNELIX_MPUS_TabsPortalAlias_Cache"] == null)
                    {
                        HttpContext.Current.Cache.Add("ZALNELIX_MPUS_TabsPortalAlias_Cache", TabsPortalAlias, null, expireDate, TimeSpan.Zero, System.Web.Caching.CacheItemPriority.High, null);
                    }
                    if (TabsPortalAlias.ContainsKey(_tabId))
                    {
                        return TabsPortalAlias[_tabId];
                    }
                }
            }
            else
            {
                IDataReader dr = DataProvider.Instance().ZalneLix_MPUS_X_GetDomainAliasByTabs();
                DataTable dt = Globals.ConvertDataReaderToDataTable(dr);

                foreach (DataRow dRow in dt.Rows)
                {
                    TabsPortalAlias.Add(dRow["TabID"].ToString(), dRow["DomainAlias"].ToString());
                }
                DateTime expireDate = DateTime.Now.AddMinutes(60);

                if (HttpContext.Current.Cache["ZALNELIX_MPUS_TabsPortalAlias_Cache"] == null)
                {
                    HttpContext.Current.Cache.Add("ZALNELIX_MPUS_TabsPortalAlias_Cache", TabsPortalAlias, null, expireDate, TimeSpan.Zero, System.Web.Caching.CacheItemPriority.High, null);
                }
                if (TabsPortalAlias.ContainsKey(_tabId))
                {
                    return TabsPortalAlias[_tabId];
                }
            }

            return "";
        }


        /// <summary>
        /// Builds the license key path under the application root; ReadLicenseKeyFile and
        /// SaveLicenseKey in RegisteredLicenseMonitorEx use this same file.
        /// </summary>
        public static string ReturnLicenseKeyFileName()
        {
            return HttpRuntime.AppDomainAppPath + "\\DesktopModules\\ZalneLix.MPUS-Xtreme\\Config\\mpusxlic.rgv";

        }


        /// <summary>
        /// Deserialize a file.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="o">Object to deserialize.</param>
        /// <returns>Deserialized object.</returns>
        public static object Deserialize(string file, object o)
        {
            // The serializer takes its type from o's runtime type, so the caller passes an
            // instance of the expected type and must use the returned object, not o.
            XmlSerializer x = new XmlSerializer(o.GetType());

            StreamReader sr = File.OpenText(file);

            o = x.Deserialize(sr);

            sr.Close();

            return o;
        }

        /// <summary>
        /// Serialize an object.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="o">Object to serialize.</param>
        public static void Serialize(string file, object o)
        {
            XmlSerializer x = new XmlSerializer(o.GetType());

            // File.CreateText creates the file or overwrites it completely.
            StreamWriter sw = File.CreateText(file);

            x.Serialize(sw, o);

            sw.Flush();

            sw.Close();
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// When no domain is registered and the evaluation has expired for the request host, wraps
        /// the current output filter in EvaluationFilterInfo so the response passes through it.
        /// </summary>
        public static void FilterCheckLicenseIsValid(HttpApplication app, HttpRequest request)
        {
            // check license key
            if (!LicenseTools.IsAnyDomainRegistered())
                if (LicenseTools.IsEvaluationExpired(app.Request.Url.Host))
                    app.Response.Filter = new EvaluationFilterInfo(app.Response.Filter);
        }
        /// <summary>
        /// Returns the License installation status by a given license key
        /// </summary>
        /// <param name="request">HttpRequest</param>
        /// <param name="pLicenseKey">License Key</param>
        /// <returns>License utilities</returns>
        public static ZalneLix.Fusion.LS.Client.LicenseUtility ReturnLicenseInstallationStatus(HttpRequest request, string pLicenseKey)
        {
            // Creates the client for the executing assembly, the given key and the request's alias
            // without its scheme; no status call is made here.
            ZalneLix.Fusion.LS.Client.LicenseUtility lic = new ZalneLix.Fusion.LS.Client.LicenseUtility(System.Reflection.Assembly.GetExecutingAssembly(), pLicenseKey, ReturnProperAlias(request));
            return lic;
        }


        /// <summary>
        /// Return Proper alias without scheme
        /// </summary>
        /// <param name="request">HttpRequest</param>
        /// <returns>Proper Alias</returns>
        public static string ReturnProperAlias(HttpRequest request)
        {
            string url = request.Url.AbsoluteUri;

            // Passing true removes the request's scheme prefix from the alias.
            string alias = ReturnAliasFromUrl(url, request.Url.Scheme, true);

            return alias;
        }

        public static string GetMachineDecryptionKey()
        {
            string configFilePath = Globals.ApplicationMapPath + "\\web.config";

            XmlDocument doc = new XmlDocument();
            // A null resolver stops external resources referenced by the XML from being loaded.
            doc.XmlResolver = null;
            // FileShare.ReadWrite allows the file to be opened even while other processes have it
            // open for reading or writing.
            FileStream oStream = new FileStream(configFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            try
            {
                doc.Load(oStream);

                //get MachineKey

                XmlNode machineKey = doc.SelectSingleNode("//configuration/system.web/machineKey");

                if (machineKey != null)
                {
                    XmlAttribute attribute = machineKey.Attributes["decryptionKey"];

                    if (attribute != null)
                        return attribute.Value;
                }

                // Returns an empty string when there is no machineKey element or it has no
                // decryptionKey attribute.
                return string.Empty;
            }
            finally
            {
                oStream.Close();
                oStream.Dispose();
            }
        }
        #endregion Private Methods
        #region Constructor
        protected LicenseUtilsConfig()
        {
        }
        #endregion Constructor
    }
}
