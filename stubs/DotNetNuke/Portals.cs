// Stand-in for the DotNetNuke host (DNN cannot be had here): portals and their aliases, read from
// the host tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using DotNetNuke.Data;

namespace DotNetNuke.Entities.Portals
{
    public interface IPortalController
    {
        PortalSettings GetCurrentPortalSettings();
    }

    public class PortalController : IPortalController
    {
        private const string PortalSql = "SELECT p.*, (SELECT count(*) FROM dbo.UserPortals up WHERE up.PortalId = p.PortalID) AS Users FROM dbo.Portals p";

        private static PortalInfo FillPortal(DataRow row)
        {
            if (row == null)
                return null;
            // Only these six properties are filled. The rest of PortalInfo keeps its type defaults
            // (0, null, DateTime.MinValue, an empty Guid), unlike DNN, which fills them from the
            // portal record.
            return new PortalInfo
            {
                PortalID = (int)row["PortalID"],
                PortalName = (string)row["PortalName"],
                Description = row["Description"] as string,
                DefaultLanguage = (string)row["DefaultLanguage"],
                HomeDirectory = (string)row["HomeDirectory"],
                Users = Convert.ToInt32(row["Users"])
            };
        }

        public static ArrayList GetPortalsByName(string nameToMatch, int pageIndex, int pageSize, ref int totalRecords)
        {
            var portals = new ArrayList();
            DataTable table = HostData.Table(PortalSql + " WHERE p.PortalName ILIKE @p0 ORDER BY p.PortalID", nameToMatch);
            totalRecords = table.Rows.Count;
            for (int i = pageIndex * pageSize; i < table.Rows.Count && i < (pageIndex + 1) * pageSize; i++)
                portals.Add(FillPortal(table.Rows[i]));
            return portals;
        }

        public static string GetPortalDefaultLanguage(int portalId)
        {
            return (string)HostData.Scalar("SELECT DefaultLanguage FROM dbo.Portals WHERE PortalID = @p0", portalId);
        }

        public PortalInfo GetPortal(int portalId)
        {
            return FillPortal(HostData.Row(PortalSql + " WHERE p.PortalID = @p0", portalId));
        }

        /// <summary>Portals are held in one language here, so the culture does not narrow the lookup.</summary>
        public PortalInfo GetPortal(int portalId, string cultureCode)
        {
            return GetPortal(portalId);
        }

        /// <summary>The portal whose alias is the request's host and port, or null.</summary>
        public PortalSettings GetCurrentPortalSettings()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return null;
            var settings = context.Items["PortalSettings"] as PortalSettings;
            // DNN fills this entry itself at the start of each request. This stub resolves it from
            // the alias on first use and then keeps it for the rest of the request.
            if (settings == null)
            {
                PortalAliasInfo alias = PortalAliasController.GetPortalAliasInfo(context.Request.Url.Authority);
                if (alias == null)
                    return null;
                settings = new PortalSettings { PortalId = alias.PortalID, PortalName = GetPortal(alias.PortalID).PortalName, PortalAlias = alias };
                context.Items["PortalSettings"] = settings;
            }
            return settings;
        }
    }

    public class PortalInfo
    {
        public int PortalID { get; set; }
        public string PortalName { get; set; }
        public string LogoFile { get; set; }
        public string FooterText { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int UserRegistration { get; set; }
        public int BannerAdvertising { get; set; }
        public int AdministratorId { get; set; }
        public string Email { get; set; }
        public string Currency { get; set; }
        public float HostFee { get; set; }
        public int HostSpace { get; set; }
        public int PageQuota { get; set; }
        public int UserQuota { get; set; }
        public int AdministratorRoleId { get; set; }
        public int RegisteredRoleId { get; set; }
        public string Description { get; set; }
        public string KeyWords { get; set; }
        public string BackgroundFile { get; set; }
        public Guid GUID { get; set; }
        public string PaymentProcessor { get; set; }
        public string ProcessorUserId { get; set; }
        public string ProcessorPassword { get; set; }
        public int SiteLogHistory { get; set; }
        public int SplashTabId { get; set; }
        public int HomeTabId { get; set; }
        public int LoginTabId { get; set; }
        public int UserTabId { get; set; }
        public string DefaultLanguage { get; set; }
        public int TimeZoneOffset { get; set; }
        public int AdminTabId { get; set; }
        public string HomeDirectory { get; set; }
        public int SuperTabId { get; set; }
        public string AdministratorRoleName { get; set; }
        public string RegisteredRoleName { get; set; }
        public int Users { get; set; }
        public int Pages { get; set; }
    }

    /// <summary>
    /// Three members only in this stub. DNN's PortalSettings carries the portal's full settings,
    /// such as its tabs, roles and home directory.
    /// </summary>
    public class PortalSettings
    {
        public int PortalId { get; set; }
        public string PortalName { get; set; }
        public PortalAliasInfo PortalAlias { get; set; }
    }

    public class PortalAliasInfo
    {
        public int PortalAliasID { get; set; }
        public int PortalID { get; set; }
        public string HTTPAlias { get; set; }
    }

    /// <summary>Aliases keyed by HTTPAlias.</summary>
    public class PortalAliasCollection : Hashtable
    {
    }

    public class PortalAliasController
    {
        private const string AliasSql = "SELECT PortalAliasID, PortalID, HTTPAlias FROM dbo.PortalAlias";

        public static PortalAliasController Instance
        {
            get { return new PortalAliasController(); }
        }

        private static List<PortalAliasInfo> Aliases(string where, params object[] args)
        {
            var aliases = new List<PortalAliasInfo>();
            foreach (DataRow row in HostData.Table(AliasSql + where + " ORDER BY PortalAliasID", args).Rows)
                aliases.Add(new PortalAliasInfo { PortalAliasID = (int)row["PortalAliasID"], PortalID = (int)row["PortalID"], HTTPAlias = (string)row["HTTPAlias"] });
            return aliases;
        }

        public static PortalAliasInfo GetPortalAliasInfo(string portalAlias)
        {
            List<PortalAliasInfo> aliases = Aliases(" WHERE lower(HTTPAlias) = lower(@p0)", portalAlias);
            return aliases.Count == 0 ? null : aliases[0];
        }

        public PortalAliasCollection GetPortalAliases()
        {
            var collection = new PortalAliasCollection();
            foreach (PortalAliasInfo alias in Aliases(""))
                collection[alias.HTTPAlias] = alias;
            return collection;
        }

        public IEnumerable<PortalAliasInfo> GetPortalAliasesByPortalId(int portalId)
        {
            return Aliases(" WHERE PortalID = @p0", portalId);
        }
    }
}
