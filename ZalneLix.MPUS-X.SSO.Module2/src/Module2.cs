/*
 * Signs a user in across several portal aliases by handing an encrypted forms ticket from host to
 * host. On each authentication step the handler either continues a hop already in progress, or
 * detects a posted login form or an OpenId success flag. In the second case it logs the user in,
 * sets two short-lived ticket cookies and starts the hop. A hop posts the ticket through
 * RemotePost to the next alias in the engine's alias list, and the receiving host logs the same
 * user in and passes the ticket on. When the next alias is the start one, the browser gets a plain
 * redirect instead. Query parameters carry the start and current alias IDs between hosts.
 */
using ZalneLix.MPUS.X.Engine;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Users;
using DotNetNuke.Framework;
using DotNetNuke.Security.Membership;
using DotNetNuke.Security.Roles;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Personalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.Security;

namespace ZalneLix.MPUS.X.HttpModule.SSO
{
    /// <summary>
    /// Collects named values and sends them to another URL as a POST that the browser submits
    /// itself.
    /// </summary>
    public class RemotePost
    {
        /// <summary>
        /// A NameValueCollection keeps repeated names, so a name added twice is written once by
        /// Post, with its values joined by commas.
        /// </summary>
        private NameValueCollection Inputs = new NameValueCollection();

        /// <summary>
        /// Target of the form; it is attribute-encoded when written.
        /// </summary>
        public string Url = "";
        public string Method = "post";
        /// <summary>
        /// Used both as the form's name and in the onload script that submits it.
        /// </summary>
        public string FormName = "form1";

        public void Add(string name, string value)
        {
            Inputs.Add(name, value);
        }

        /// <summary>
        /// Answers with a page whose form posts the inputs to Url as it loads, so that they travel
        /// in the body of the request and not in its address; the request ends there.
        /// </summary>
        public void Post()
        {
            HttpContext context = HttpContext.Current;
            context.Response.Write("<html><body onload=\"document." + FormName + ".submit()\"><form name=\"" + FormName + "\" method=\"" + Method + "\" action=\"" + HttpUtility.HtmlAttributeEncode(Url) + "\">");
            foreach (string name in Inputs.AllKeys)
            {
                context.Response.Write("<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(name) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Inputs[name]) + "\" />");
            }
            context.Response.Write("</form></body></html>");
            // CompleteRequest skips the remaining pipeline events, so no page content follows the
            // form. The caller's code still runs after Post returns.
            context.ApplicationInstance.CompleteRequest();
        }
    }

    /// <summary>
    /// HTTP module that carries a sign-in across the aliases returned by the engine.
    /// </summary>
    public class Module2 : IHttpModule
    {
        /// <summary>
        /// Handles one request in one of three ways: hop mode, login-form mode, or doing nothing
        /// when mpusEnd is 1.
        /// </summary>
        private void context_AuthenticateRequest(object sender, EventArgs e)
        {
            try
            {

                HttpApplication app = sender as HttpApplication;
                HttpContext context = app.Context;
                HttpRequest oRequest = context.Request;

                HttpResponse Response = context.Response;
                // Settings for the alias this request arrived on. Every user lookup, login and
                // ticket below is scoped to its portal.
                PortalSettings objPortalSettings = ServiceLocator<IPortalController, PortalController>.Instance.GetCurrentPortalSettings();

                // Shared by the hop and login branches, each of which adds only mpusSID before
                // posting.
                RemotePost myremotepost = new RemotePost();
                bool mpusEnd = false;
                // mpusEnd=1 turns the module off for this request. A missing value, or any other
                // value, leaves it on.
                if (oRequest.QueryString["mpusEnd"] != null)
                {
                    if (oRequest.QueryString["mpusEnd"] == "1")
                    {
                        mpusEnd = true;
                    }
                }
                if (!mpusEnd)
                {
                    // A hop request is recognised by both alias IDs in the query and no
                    // mpusLogout. The ticket arrives in the form body as mpusSID, where RemotePost
                    // on the previous host put it.
                    if (oRequest.QueryString["mpusCurrentAliasID"] != null && oRequest.QueryString["mpusStartAliasID"] != null && oRequest.QueryString["mpusLogout"] == null)
                    {
                        {
                            DateTime dtAuthenticated = DateTime.Now;
                            // The posted ticket carries the username as its Name, so the Name
                            // alone is used to find the user on this portal.
                            FormsAuthenticationTicket tktAuthentication = FormsAuthentication.Decrypt(oRequest.Form["mpusSID"]);
                            // An expired ticket stops the hop on this host, with no login and no
                            // redirect.
                            if (tktAuthentication.Expired)
                            {
                                return;
                            }
                            UserInfo uiUser = MembershipProvider.Instance().GetUserByUserName(objPortalSettings.PortalId, tktAuthentication.Name);
                            FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, uiUser.Username, dtAuthenticated, dtAuthenticated.AddHours(1), false, objPortalSettings.PortalAlias.PortalAliasID.ToString()));


                            // Items behaves as a hashtable, so Remove comes first to avoid the
                            // duplicate-key error that Add would throw. Later code in this request
                            // then sees this user.
                            context.Items.Remove("UserInfo");
                            context.Items.Add("UserInfo", uiUser);
                            UserController.UserLogin(objPortalSettings.PortalId, uiUser, objPortalSettings.PortalName, objPortalSettings.PortalAlias.HTTPAlias, true);

                            // Profile loading is best-effort: any failure is swallowed so the hop
                            // still continues.
                            try
                            {
                                PersonalizationController pers = new PersonalizationController();
                                pers.LoadProfile(context, uiUser.UserID, uiUser.PortalID);
                            }
                            catch
                            {
                            }

                            //Now they need to go in circles
                            var currentAliasID = int.Parse(oRequest.QueryString["mpusCurrentAliasID"]);
                            // int.Parse throws on a non-numeric ID; the outer catch logs the error
                            // and ends this handler.
                            int startAliasID = int.Parse(oRequest.QueryString["mpusStartAliasID"]);

                            ArrayList aliases;
                            // The list is fetched with the start alias ID, the same first argument
                            // the login branch used when it started the ring.
                            aliases = Engine.Engine.Instance().GetSSOAliasListEx(startAliasID, uiUser.UserID, uiUser.IsSuperUser, objPortalSettings.PortalId);

                            if (aliases.Count > 2)
                            {
                                // Worked example: aliases A(10), B(20), C(30), with start 10. On
                                // B, current 20 matches at m=1, so the next alias is C(30). On C,
                                // 30 is the last entry, so the loop wraps to A(10), which equals
                                // the start and ends the ring below. If the current ID is not in
                                // the list, the loop runs out and leaves the last entry as the
                                // next alias.
                                int intNextAlias = -1;
                                string NextAlias = "";
                                //If exists then set that to the next alias 
                                for (int m = 0; m < aliases.Count; m++)
                                {
                                    Hashtable hAlias = (Hashtable)aliases[m];
                                    intNextAlias = (int)hAlias["AliasID"];
                                    NextAlias = hAlias["Alias"].ToString();
                                    if (currentAliasID == intNextAlias)
                                    {
                                        //must be the last one so set it to the beginning
                                        if (m == aliases.Count - 1)
                                        {
                                            var hAliasZero = (Hashtable)aliases[0];
                                            intNextAlias = (int)hAliasZero["AliasID"];
                                            NextAlias = hAliasZero["Alias"].ToString();
                                            break;
                                        }

                                        var hAliasNext = (Hashtable)aliases[m + 1];
                                        intNextAlias = (int)hAliasNext["AliasID"];
                                        NextAlias = hAliasNext["Alias"].ToString();
                                        break;
                                    }
                                }
                                // Back at the start alias the ring is complete, so the browser is
                                // sent home instead of being posted onward.
                                if (intNextAlias == startAliasID)
                                {


                                    string strRedirect = "default.aspx";
                                    // The host comes from the alias list (matched to
                                    // mpusStartAlias ignoring case) or falls back to the current
                                    // host. The path comes only from LocalReturnPath, so the
                                    // redirect target stays within those hosts.
                                    strRedirect = "http://" + ResolveSSOAlias(aliases, oRequest.QueryString["mpusStartAlias"], objPortalSettings.PortalAlias.HTTPAlias);
                                    if (oRequest.QueryString["mpusReturnurl"] != null)
                                    {
                                        strRedirect += LocalReturnPath(oRequest.QueryString["mpusReturnurl"]);

                                    }
                                    // Passing false does not end the request. This method goes on
                                    // to the form scan below, which finds no username key in a hop
                                    // post, so only the OpenId flag can start a login there.
                                    Response.Redirect(strRedirect, false);


                                }
                                else
                                {
                                    string nextauth;

                                    if (oRequest.QueryString["mpusReturnurl"] != null)
                                    {
                                        nextauth = oRequest.Url.Scheme + "://" + NextAlias + "/";

                                    }
                                    else
                                    {
                                        nextauth = oRequest.Url.Scheme + "://" + NextAlias + "/";
                                    }
                                    // The same query names are rebuilt for the next host.
                                    // mpusCurrentAlias and mpusCurrentAliasID advance, while the
                                    // start values and the return URL pass through unchanged;
                                    // mpusEnd=0 keeps the next host in hop mode.
                                    nextauth = nextauth + "?mpusReturnurl=" + HttpUtility.UrlEncode(oRequest.QueryString["mpusReturnurl"]) + "&mpusEnd=0&mpusStartAlias=" + HttpUtility.UrlEncode(oRequest.QueryString["mpusStartAlias"]) + "&mpusCurrentAlias=" + HttpUtility.UrlEncode(NextAlias) + "&mpusStartAliasID=" + oRequest.QueryString["mpusStartAliasID"] + "&mpusCurrentAliasID=" + intNextAlias;
                                    myremotepost.Url = nextauth;
                                    // The ticket is forwarded exactly as received, so its one-hour
                                    // expiry, checked on every host, bounds the whole ring.
                                    myremotepost.Add("mpusSID", oRequest.Form["mpusSID"]);
                                    myremotepost.Post();
                                }
                            }

                            else
                            {
                                string strRedirect = string.Empty;
                                // With one or two aliases the ring is at most one hop long, so
                                // this host sends the browser straight back. Example: with list A,
                                // B, a login on A posts to B, and B, seeing only two entries,
                                // redirects to A.
                                strRedirect = "http://" + ResolveSSOAlias(aliases, oRequest.QueryString["mpusStartAlias"], objPortalSettings.PortalAlias.HTTPAlias);
                                strRedirect = strRedirect + LocalReturnPath(oRequest.QueryString["mpusReturnurl"]);

                                Response.Redirect(strRedirect, false);
                            }
                        }
                    }






                    // Form keys are matched by fragment because full names carry naming-container
                    // prefixes. Only a username key marks a login attempt; the password and
                    // verification keys just record their names.
                    string passwordField = "";
                    string loginField = "";
                    string verificationField = "";
                    bool found = false;

                    foreach (string k in oRequest.Form.AllKeys)
                    {
                        if (!string.IsNullOrEmpty(k))
                        {
                            if (k.Contains("$Login_DNN$txtUsername") || k.Contains("$Signin$txtUsername") || k.Contains("txtUsername_"))
                            {
                                found = true;
                                loginField = k;
                            }
                            else if (k.Contains("$Login_DNN$txtPassword") || k.Contains("$Signin$txtPassword") || k.Contains("txtPassword_"))
                            {
                                passwordField = k;
                            }
                            else if (k.Contains("$Login_DNN$txtVerification") || k.Contains("$Signin$txtVerification"))
                            {
                                verificationField = k;
                            }
                        }
                    }

                    if (found == false)
                    {
                        // Without a login form, an OpenId success flagged by the engine still
                        // starts the hop. The flag is static, so it is shared by all requests
                        // until it is cleared below.
                        found = Engine.Engine.IsOpenIdLoginSuccess;
                    }

                    if (found)
                    {
                        var sUserName = oRequest.Form[loginField];
                        var spassword = oRequest.Form[passwordField];
                        var sVerification = oRequest.Form[verificationField];
                        // A null verification code is replaced with an empty string before the
                        // membership call.
                        if (string.IsNullOrEmpty(sVerification))
                        {
                            sVerification = string.Empty;
                        }

                        //Check if user is Active
                        UserInfo uiUser = UserController.GetUserByName(objPortalSettings.PortalId, sUserName);
                        // Users who need a profile update, or who fail the portal's
                        // required-profile check, are left to the normal login flow: the handler
                        // returns before any sign-in of its own.
                        if (uiUser != null)
                        {
                            UserValidStatus validStatus = UserController.ValidateUser(uiUser, objPortalSettings.PortalId, false);
                            if (validStatus == UserValidStatus.UPDATEPROFILE)
                            {
                                return;
                            }
                            if (validStatus == UserValidStatus.VALID && Convert.ToBoolean(UserModuleBase.GetSetting(objPortalSettings.PortalId, "Security_RequireValidProfileAtLogin")) && !ProfileController.ValidateProfile(objPortalSettings.PortalId, uiUser.Profile))
                            {
                                validStatus = UserValidStatus.UPDATEPROFILE;
                                return;
                            }
                        }

                        UserLoginStatus loginStatus = UserLoginStatus.LOGIN_FAILURE;
                        // The provider checks the password and reports the outcome through
                        // loginStatus, which starts as failure.
                        UserInfo objUserInfo = MembershipProvider.Instance().UserLogin(objPortalSettings.PortalId, sUserName, spassword, sVerification, ref loginStatus);
                        // On an OpenId success the password result is replaced. The current user
                        // is used if the portal already knows one (UserID other than -1);
                        // otherwise the engine's OpenId user is used. Either way the status
                        // becomes success and the flag is reset.
                        if (Engine.Engine.IsOpenIdLoginSuccess)
                        {
                            objUserInfo = ServiceLocator<IUserController, UserController>.Instance.GetCurrentUserInfo();
                            if (objUserInfo.UserID != -1)
                            {
                                sUserName = objUserInfo != null ? objUserInfo.Username : "";
                                loginStatus = UserLoginStatus.LOGIN_SUCCESS;
                                Engine.Engine.IsOpenIdLoginSuccess = false;
                            }
                            else
                            {
                                sUserName = Engine.Engine.OpenIdUserInfo.Username;
                                objUserInfo = Engine.Engine.OpenIdUserInfo;
                                loginStatus = UserLoginStatus.LOGIN_SUCCESS;
                                Engine.Engine.IsOpenIdLoginSuccess = false;
                            }
                        }

                        // Both regular and superuser logins continue; any other status leaves the
                        // request untouched.
                        if (loginStatus == UserLoginStatus.LOGIN_SUCCESS | loginStatus == UserLoginStatus.LOGIN_SUPERUSER)
                        {
                            {
                                DateTime dtAuthenticated = DateTime.Now;
                                UserInfo uiLoggedInUser = MembershipProvider.Instance().GetUserByUserName(objPortalSettings.PortalId, sUserName);
                                // This ticket's user data holds this alias's ID. Both tickets are
                                // valid for an hour, but their cookies expire a minute after
                                // login.
                                string encryptedTicket = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, sUserName, dtAuthenticated, dtAuthenticated.AddHours(1), false, objPortalSettings.PortalAlias.PortalAliasID.ToString()));
                                Response.Cookies["portalaliasid"].Value = encryptedTicket;
                                Response.Cookies["portalaliasid"].Path = @"/";
                                Response.Cookies["portalaliasid"].Expires = dtAuthenticated.AddMinutes(1);

                                string[] strRoles = Engine.Engine.Instance().getAllUserRoles(uiLoggedInUser.UserID, objPortalSettings.PortalId);
                                // Roles from the engine are joined with ';' into the user data.
                                // This ticket, with the username as its Name, is the one that
                                // travels to the other hosts as mpusSID.
                                string encryptedTicketRoles = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, uiLoggedInUser.Username, dtAuthenticated, dtAuthenticated.AddHours(1), false, string.Join(";", strRoles)));
                                Response.Cookies["portalroles"].Value = encryptedTicketRoles;
                                Response.Cookies["portalroles"].Path = @"/";
                                Response.Cookies["portalroles"].Expires = dtAuthenticated.AddMinutes(1);





                                context.Items.Remove("UserInfo");
                                context.Items.Add("UserInfo", uiLoggedInUser);
                                // Signs the user in on this host before the hop starts, so the
                                // originating alias is logged in even if the ring stops early.
                                UserController.UserLogin(objPortalSettings.PortalId, uiLoggedInUser, objPortalSettings.PortalName, objPortalSettings.PortalAlias.HTTPAlias, true);

                                PersonalizationController pers = new PersonalizationController();
                                pers.LoadProfile(context, uiLoggedInUser.UserID, uiLoggedInUser.PortalID);

                                ArrayList aliases;
                                // Uses this alias's ID; the hosts that follow pass
                                // mpusStartAliasID to the same method.
                                aliases = Engine.Engine.Instance().GetSSOAliasListEx(objPortalSettings.PortalAlias.PortalAliasID, uiLoggedInUser.UserID, uiLoggedInUser.IsSuperUser, objPortalSettings.PortalId);

                                // The hop starts only when there is another alias to visit. With
                                // one entry, the login simply completes here.
                                if (aliases.Count > 1)
                                {
                                    //Find current alias
                                    var strCurrentAlias = "";
                                    // strCurrentAlias ends as the matching alias, or as the last
                                    // entry when this host is not listed. It is sent on as
                                    // mpusStartAlias.
                                    for (var m = 0; m < aliases.Count; m++)
                                    {
                                        strCurrentAlias = ((Hashtable)aliases[m])["Alias"].ToString();
                                        if (strCurrentAlias == objPortalSettings.PortalAlias.HTTPAlias)
                                        {
                                            break;
                                        }

                                    }

                                    // The hop goes to the second entry and records the first
                                    // entry's ID as the start. Progress around the ring is
                                    // therefore judged by list position, not by this host's own
                                    // alias ID.
                                    var hAlias = (Hashtable)aliases[1];
                                    int intNextAlias = (int)hAlias["AliasID"];
                                    var strNextAlias = hAlias["Alias"].ToString();

                                    var hAliasCurrent = (Hashtable)aliases[0];
                                    int intCurrentAlias = (int)hAliasCurrent["AliasID"];
                                    hAliasCurrent["Alias"].ToString();

                                    string next;

                                    if (oRequest.QueryString["returnurl"] != null)
                                    {
                                        next = oRequest.Url.Scheme + "://" + strNextAlias + "/";

                                    }
                                    else
                                    {
                                        next = oRequest.Url.Scheme + "://" + strNextAlias + "/";
                                    }
                                    // The portal's own returnurl parameter becomes mpusReturnurl,
                                    // which LocalReturnPath applies when the ring ends.
                                    next = next + "?mpusReturnurl=" + HttpUtility.UrlEncode(oRequest.QueryString["returnurl"]) + "&mpusEnd=0&mpusStartAlias=" + HttpUtility.UrlEncode(strCurrentAlias) + "&mpusCurrentAlias=" + HttpUtility.UrlEncode(strNextAlias) + "&mpusStartAliasID=" + intCurrentAlias.ToString() + "&mpusCurrentAliasID=" + intNextAlias.ToString();
                                    myremotepost.Url = next;
                                    // The roles ticket goes in the POST body, not the address, and
                                    // the request completes after the auto-submit page.
                                    myremotepost.Add("mpusSID", encryptedTicketRoles);
                                    myremotepost.Post();
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing or undecryptable ticket, is logged and
                // swallowed so the request goes on.
                Exceptions.LogException(ex);
            }
        }



        /// <summary>
        /// Returns the list's own spelling of requestedAlias when an entry matches it ignoring
        /// case, otherwise fallbackAlias. A null list or an empty request goes straight to the
        /// fallback. Example: "ALIAS2" against an entry "alias2" returns "alias2".
        /// </summary>
        private static string ResolveSSOAlias(ArrayList aliases, string requestedAlias, string fallbackAlias)
        {
            if (aliases != null && !string.IsNullOrEmpty(requestedAlias))
            {
                for (int m = 0; m < aliases.Count; m++)
                {
                    string alias = ((Hashtable)aliases[m])["Alias"].ToString();
                    if (string.Equals(alias, requestedAlias, StringComparison.OrdinalIgnoreCase))
                    {
                        return alias;
                    }
                }
            }
            return fallbackAlias;
        }

        private static string LocalReturnPath(string returnUrl)
        {
            if (string.IsNullOrEmpty(returnUrl))
            {
                return string.Empty;
            }
            // Keeps a return URL only when it is a path on the current host. It must start with
            // one '/' and not with '//' or '/\', which browsers may read as another host. Example:
            // "/home" is kept, while "//other" or an absolute URL gives an empty string.
            if (returnUrl.StartsWith("/") && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\"))
            {
                return returnUrl;
            }
            return string.Empty;
        }

        /// <summary>
        /// Nothing to release: the module holds no fields.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Runs the handler on every AuthenticateRequest of the application, before any page
        /// handler.
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += context_AuthenticateRequest;
        }


    }

}
