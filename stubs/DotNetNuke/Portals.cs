// Stand-in for the DotNetNuke host (DNN cannot be had here): portals and their aliases.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DotNetNuke.Entities.Portals
{
    public interface IPortalController
    {
        PortalSettings GetCurrentPortalSettings();
    }

    public class PortalController : IPortalController
    {
        public static ArrayList GetPortalsByName(string nameToMatch, int pageIndex, int pageSize, ref int totalRecords)
        {
            throw new NotImplementedException();
        }

        public static string GetPortalDefaultLanguage(int portalId)
        {
            throw new NotImplementedException();
        }

        public PortalInfo GetPortal(int portalId)
        {
            throw new NotImplementedException();
        }

        public PortalInfo GetPortal(int portalId, string cultureCode)
        {
            throw new NotImplementedException();
        }

        public PortalSettings GetCurrentPortalSettings()
        {
            throw new NotImplementedException();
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
        public static PortalAliasController Instance
        {
            get { return new PortalAliasController(); }
        }

        public static PortalAliasInfo GetPortalAliasInfo(string portalAlias)
        {
            throw new NotImplementedException();
        }

        public PortalAliasCollection GetPortalAliases()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<PortalAliasInfo> GetPortalAliasesByPortalId(int portalId)
        {
            throw new NotImplementedException();
        }
    }
}
