// Stand-in for the DotNetNuke host (DNN cannot be had here): module controls, skin messages,
// localization, exceptions, personalization.
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using DotNetNuke.Common;
using DotNetNuke.Entities.Portals;

namespace DotNetNuke.Entities.Modules
{
    public class ModuleInfo
    {
        public int ModuleID { get; set; }
    }

    public class PortalModuleBase : UserControl
    {
        public ModuleInfo ModuleConfiguration { get; set; }

        /// <summary>The current portal: the one whose alias the request came in on.</summary>
        public int PortalId
        {
            get { return new PortalController().GetCurrentPortalSettings().PortalId; }
        }

        /// <summary>The folder of the control's file, from the site's root, with a trailing '/'.</summary>
        public string ControlPath
        {
            get { return VirtualPathUtility.ToAbsolute(VirtualPathUtility.GetDirectory(AppRelativeVirtualPath)); }
        }

        /// <summary>The control's resources: App_LocalResources/&lt;file name&gt; in its folder (".resx" left off).</summary>
        public string LocalResourceFile
        {
            get { return ControlPath + "App_LocalResources/" + Path.GetFileName(AppRelativeVirtualPath); }
        }

        /// <summary>The host page showing the module's control that the manifest gives this key.</summary>
        public string EditUrl(string controlKey)
        {
            return ResolveUrl("~/Default.aspx") + "?ctl=" + controlKey;
        }

        public string EditUrl(string keyName, string keyValue, string controlKey)
        {
            return EditUrl(controlKey) + "&" + keyName + "=" + keyValue;
        }
    }

    public class UserModuleBase : PortalModuleBase
    {
        /// <summary>The host keeps no portal settings here: each setting has its default.</summary>
        private static readonly Hashtable DefaultSettings = new Hashtable { { "Security_RequireValidProfileAtLogin", false } };

        public static object GetSetting(int portalId, string settingKey)
        {
            return DefaultSettings[settingKey];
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
        /// <summary>Shows the message above the module: the host page's ModuleMessages placeholder.</summary>
        public static void AddModuleMessage(Control control, string message, ModuleMessage.ModuleMessageType moduleMessageType)
        {
            control.Page.FindControl("ModuleMessages").Controls.Add(new LiteralControl("<div class=\"ModuleMessage " + moduleMessageType + "\">" + message + "</div>"));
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

        /// <summary>
        /// The key's value in the resource file resourceFileRoot + ".resx" (a path from the site's
        /// root); a key with no '.' is read as key + ".Text". Null when the key is not there.
        /// </summary>
        public static string GetString(string key, string resourceFileRoot)
        {
            if (key.IndexOf('.') == -1)
                key += ".Text";
            var resx = new XmlDocument();
            resx.Load(Globals.ApplicationMapPath + resourceFileRoot + ".resx");
            XmlNode value = resx.SelectSingleNode("/root/data[@name='" + key + "']/value");
            return value == null ? null : value.InnerText;
        }
    }
}

namespace DotNetNuke.Services.Exceptions
{
    using DotNetNuke.UI.Skins;
    using DotNetNuke.UI.Skins.Controls;

    public static class Exceptions
    {
        /// <summary>Writes the exception to the server's error output.</summary>
        public static void LogException(Exception exc)
        {
            Console.Error.WriteLine(exc);
        }

        /// <summary>Shows the error above the module and logs it.</summary>
        public static void ProcessModuleLoadException(Control ctrl, Exception exc)
        {
            Skin.AddModuleMessage(ctrl, exc.Message, ModuleMessage.ModuleMessageType.RedError);
            LogException(exc);
        }
    }
}

namespace DotNetNuke.Services.Personalization
{
    public class PersonalizationController
    {
        /// <summary>The host keeps no personalization here, so there is nothing to load.</summary>
        public void LoadProfile(HttpContext httpContext, int userId, int portalId)
        {
        }
    }
}

namespace DotNetNuke.Services.Mail
{
    public class Mail
    {
    }
}
