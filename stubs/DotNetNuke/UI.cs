// Stand-in for the DotNetNuke host (DNN cannot be had here): module controls, skin messages,
// localization, exceptions, personalization, host settings.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DotNetNuke.Entities.Modules
{
    public class ModuleInfo
    {
        public int ModuleID { get; set; }
    }

    public class PortalModuleBase : UserControl
    {
        public ModuleInfo ModuleConfiguration { get; set; }

        public int PortalId
        {
            get { throw new NotImplementedException(); }
        }

        public string ControlPath
        {
            get { throw new NotImplementedException(); }
        }

        public string LocalResourceFile
        {
            get { throw new NotImplementedException(); }
        }

        public string EditUrl(string controlKey)
        {
            throw new NotImplementedException();
        }

        public string EditUrl(string keyName, string keyValue, string controlKey)
        {
            throw new NotImplementedException();
        }
    }

    public class UserModuleBase : PortalModuleBase
    {
        public static object GetSetting(int portalId, string settingKey)
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.Entities.Modules.Actions
{
    public class ModuleActionCollection
    {
    }
}

namespace DotNetNuke.Entities.Tabs
{
    public class TabController
    {
    }
}

namespace DotNetNuke.Entities.Host
{
    public static class Host
    {
        public static string GUID
        {
            get { throw new NotImplementedException(); }
        }
    }
}

namespace DotNetNuke.UI.Skins.Controls
{
    public class ModuleMessage
    {
        public enum ModuleMessageType
        {
            GreenSuccess,
            YellowWarning,
            RedError,
            BlueInfo
        }
    }
}

namespace DotNetNuke.UI.Skins
{
    using DotNetNuke.UI.Skins.Controls;

    public static class Skin
    {
        public static void AddModuleMessage(Control control, string message, ModuleMessage.ModuleMessageType moduleMessageType)
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.UI.UserControls
{
    public class LabelControl : Label
    {
    }
}

namespace DotNetNuke.UI.WebControls
{
    /// <summary>Only as far as the module's code must compile: nothing here calls it.</summary>
    public class CountryLookup
    {
        public CountryLookup(MemoryStream ms) { throw new NotImplementedException(); }
        public CountryLookup(string fileLocation) { throw new NotImplementedException(); }
        public static MemoryStream FileToMemory(string fileLocation) { throw new NotImplementedException(); }
        public string LookupCountryName(string ipAddress) { throw new NotImplementedException(); }
    }
}

namespace DotNetNuke.Services.Localization
{
    public static class Localization
    {
        public static string SystemLocale
        {
            get { return "en-US"; }
        }

        public static string GetString(string key, string resourceFileRoot)
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.Services.Exceptions
{
    public static class Exceptions
    {
        public static void LogException(Exception exc)
        {
            throw new NotImplementedException();
        }

        public static void ProcessModuleLoadException(Control ctrl, Exception exc)
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.Services.Personalization
{
    public class PersonalizationController
    {
        public void LoadProfile(HttpContext httpContext, int userId, int portalId)
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.Services.Mail
{
    public class Mail
    {
    }
}
