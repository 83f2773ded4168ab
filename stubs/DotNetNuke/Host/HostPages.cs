// Stand-in for the DotNetNuke host (DNN cannot be had here): the code of its pages (their markup
// is in example/): Default.aspx shows the current portal with the module, Logoff.aspx signs out.
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Membership;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.UI.Skins;
using DotNetNuke.UI.Skins.Controls;

namespace DotNetNuke.Framework
{
    /// <summary>A panel that is a naming container: the names of the fields in it carry its id.</summary>
    public class NamingPanel : Panel, INamingContainer
    {
    }

    /// <summary>
    /// Default.aspx: the current portal's name, the sign-in box or who is signed in, the module
    /// messages and the module's control that the manifest gives the "ctl" query key (none: the default).
    /// </summary>
    public class DefaultPage : Page
    {
        protected Literal PortalName;
        protected Panel SignIn, SignedIn;
        protected TextBox txtUsername, txtPassword;
        protected Literal UserName;
        protected PlaceHolder ModuleControl;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            PortalName.Text = new PortalController().GetCurrentPortalSettings().PortalName;
            UserInfo user = UserController.GetCurrentUserInfo();
            SignIn.Visible = user.UserID == -1;
            SignedIn.Visible = !SignIn.Visible;
            UserName.Text = user.DisplayName;
            try
            {
                var manifest = new XmlDocument();
                manifest.Load(Server.MapPath("~/DesktopModules/ZalneLix.MPUS-Xtreme/ZalneLix.MPUS-Xtreme.dnn"));
                string key = Request.QueryString["ctl"] ?? "";
                XmlNode src = manifest.SelectSingleNode("//moduleControl[controlKey='" + key + "']/controlSrc");
                if (src == null)
                    throw new ArgumentException("The module has no control with the key '" + key + "'.");
                var control = (PortalModuleBase)LoadControl("~/" + src.InnerText);
                control.ID = "Module";
                control.ModuleConfiguration = new ModuleInfo();
                ModuleControl.Controls.Add(control);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>Signs the user in, unless a module has already done so and redirected the request.</summary>
        protected void cmdLogin_Click(object sender, EventArgs e)
        {
            if (Response.RedirectLocation != null)
                return;
            PortalSettings portal = new PortalController().GetCurrentPortalSettings();
            UserLoginStatus status = UserLoginStatus.LOGIN_FAILURE;
            UserInfo user = MembershipProvider.Instance().UserLogin(portal.PortalId, txtUsername.Text, txtPassword.Text, "", ref status);
            if (user == null)
            {
                Skin.AddModuleMessage(this, "Sign-in failed: wrong user name or password, or not a user of this portal.", ModuleMessage.ModuleMessageType.RedError);
                return;
            }
            UserController.UserLogin(portal.PortalId, user, portal.PortalName, Request.UserHostAddress, false);
            Response.Redirect(Request.RawUrl);
        }
    }

    /// <summary>Logoff.aspx: signs out and goes back to the portal's home, unless a module has already redirected.</summary>
    public class LogoffPage : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            FormsAuthentication.SignOut();
            if (Response.RedirectLocation == null)
                Response.Redirect("~/");
        }
    }
}
