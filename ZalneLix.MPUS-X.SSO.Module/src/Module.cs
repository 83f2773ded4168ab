/*
 * Runs a single-logout chain across a user's portal aliases from BeginRequest. A plain logoff on
 * one alias signs the user out, looks up the user's alias list, and posts the session id to the
 * next alias in that list with the chain's parameters in the query string. Each alias then signs
 * out and either posts on to the following alias or, once the next one would be the start again,
 * redirects back to the start alias with a local return path. RemotePost carries the hop as a
 * self-submitting form, and GetLocalReturnPath limits where the final redirect lands.
 */
using ZalneLix.MPUS.X.Engine.Licensing;

using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using DotNetNuke.Framework;
using DotNetNuke.Security.Membership;
using DotNetNuke.Services.Exceptions;

using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;

namespace ZalneLix.MPUS.X.HttpModule.SSO
{
    public class RemotePost
    {
        /// <summary>
        /// Values added under the same name are returned by the indexer joined with commas, so one
        /// hidden input then carries them all.
        /// </summary>
        private NameValueCollection Inputs = new NameValueCollection();
        public string Url = "";
        public string Method = "post";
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
            // CompleteRequest skips straight to EndRequest, so nothing the page would have
            // rendered follows the form.
            context.ApplicationInstance.CompleteRequest();
        }

    }

    public class Module : IHttpModule
    {
        #region IHttpModule Members

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(context_BeginRequest);
            // Handled after session state is released; only the lower-case handler is attached
            // here.
            context.PostReleaseRequestState += context_ReleaseRequestState;
        }

        #endregion

        void Context_ReleaseRequestState(object sender, EventArgs e)
        {
            // Checks the licence for every response, whatever its content type.
            var app = (HttpApplication)sender;
            var request = app.Request;
            LicenseUtilsConfig.FilterCheckLicenseIsValid(app, request);
        }

        void context_BeginRequest(object sender, EventArgs e)
        {
            string[] segment = HttpContext.Current.Request.Url.Segments;
            string query = HttpContext.Current.Request.Url.Query;
            bool IsVanilaLogout = false;

            // A case-sensitive substring test on the whole query, so for example
            // "?ctl=Logoff&returnurl=/" counts as a plain logoff as well.
            if (query.Contains("Logoff"))
            {
                IsVanilaLogout = true;
            }
            for (int i = 0; i < segment.Length; i++)
            {
                if (segment[i] == "Logoff.aspx")
                {
                    IsVanilaLogout = true;
                }
            }
            try
            {
                var app = (HttpApplication)sender;
                var context = app.Context;
                var request = context.Request;
                var response = context.Response;
                // Read before anything else in the try, so a failure to resolve the portal is
                // logged and the request continues unchanged.
                PortalSettings _portalSettings = ServiceLocator<IPortalController, PortalController>.Instance.GetCurrentPortalSettings();

                RemotePost myremotepost = new RemotePost();
                bool mpusEnd = false;
                // mpusEnd=1 turns the module off for this request; every hop it builds sends
                // mpusEnd=0.
                if (request.QueryString["mpusEnd"] != null && request.QueryString["mpusEnd"] == "1")
                    mpusEnd = true;
                if (!mpusEnd)
                {
                    // A chain hop is recognised only by these three parameters being present; the
                    // value of mpusLogout is not examined.
                    if (request.QueryString["mpusCurrentAliasID"] != null && request.QueryString["mpusStartAliasID"] != null && request.QueryString["mpusLogout"] != null)
                    {

                        // logout of first portal
                        FormsAuthentication.SignOut();

                        // destroy language cookie
                        HttpContext.Current.Response.Cookies["language"].Value = "";
                        // remove the portal cookie
                        HttpContext.Current.Response.Cookies["portalaliasid"].Value = null;
                        HttpContext.Current.Response.Cookies["portalaliasid"].Path = "/";
                        HttpContext.Current.Response.Cookies["portalaliasid"].Expires = DateTime.Now.AddYears(-30);

                        HttpContext.Current.Response.Cookies["portalroles"].Value = null;
                        HttpContext.Current.Response.Cookies["portalroles"].Path = "/";
                        HttpContext.Current.Response.Cookies["portalroles"].Expires = DateTime.Now.AddYears(-30);

                        //Test for last portal alias
                        bool IsSuperUser = bool.Parse(request.QueryString["IsSuperUser"]);
                        // These come from the hop's query string; a missing or non-numeric value
                        // makes the parse throw, which the catch logs before the request goes on
                        // normally.
                        int UserID = int.Parse(request.QueryString["UserID"]);
                        int CurrentAliasID = int.Parse(request.QueryString["mpusCurrentAliasID"]);
                        int StartAliasID = int.Parse(request.QueryString["mpusStartAliasID"]);
                        // The list is looked up from the start alias, so each hop works with the
                        // list for the same start.
                        var list=Engine.Engine.Instance().GetSSOAliasListEx(StartAliasID, UserID, IsSuperUser, _portalSettings.PortalId);
                        // With more than two aliases the chain walks the list. Example: AliasIDs
                        // [3, 5, 8], start 3, current 5: the next is 8, which is not the start, so
                        // the hop is posted to 8; there the current 8 is last, wraps to 3, equals
                        // the start and ends with a redirect.
                        if (list.Count > 2)
                        {
                            //redirect to next alias in chain
                            int nextAliasID = -1;
                            string nextAlias = "";
                            // Only a match breaks the loop; if the current id is not in the list,
                            // the values left are those of the last entry.
                            for (int i = 0; i < list.Count; i++)
                            {
                                Hashtable ht = (Hashtable)list[i];
                                nextAliasID = (int)ht["AliasID"];
                                nextAlias = ht["Alias"].ToString();
                                if (CurrentAliasID == nextAliasID)
                                {
                                    if (i == list.Count - 1)
                                    {
                                        Hashtable htNext = (Hashtable)list[0];
                                        nextAliasID = (int)htNext["AliasID"];
                                        nextAlias = htNext["Alias"].ToString();
                                        break;
                                    }
                                    else
                                    {
                                        Hashtable htNext = (Hashtable)list[i + 1];
                                        nextAliasID = (int)htNext["AliasID"];
                                        nextAlias = htNext["Alias"].ToString();
                                        break;
                                    }
                                }

                            }
                            // Coming back to the start alias means every alias has been visited,
                            // so the user is sent home instead of posted on.
                            if (nextAliasID == StartAliasID)
                            {
                                string redirectto = "default.aspx";
                                redirectto = "http://" + nextAlias;
                                redirectto = redirectto + GetLocalReturnPath(request.QueryString["mpusReturnurl"]);

                                // Passing false leaves the response running, so the code after
                                // this block still executes.
                                response.Redirect(redirectto, false);
                            }
                            else
                            {
                                string redirectto = string.Empty;
                                if (request.QueryString["mpusReturnurl"] != null)
                                {
                                    redirectto = request.Url.Scheme + "://" + nextAlias + "/";

                                }
                                else
                                {
                                    redirectto = request.Url.Scheme + "://" + nextAlias + "/";
                                }
                                // The start alias and its id are passed on unchanged, so every
                                // later hop compares with the same start; only the current alias
                                // moves forward.
                                redirectto = redirectto + "?mpusReturnurl=" + HttpUtility.UrlEncode(request.QueryString["mpusReturnurl"]) +
                                             "&mpusEnd=0&mpusLogout=Off" +
                                             "&UserID=" + UserID.ToString() + "&IsSuperUser=" + IsSuperUser.ToString() +
                                           "&mpusStartAlias=" + HttpUtility.UrlEncode(request.QueryString["mpusStartAlias"]) + "&mpusCurrentAlias=" + HttpUtility.UrlEncode(nextAlias) +
                                           "&mpusStartAliasID=" + request.QueryString["mpusStartAliasID"] + "&mpusCurrentAliasID=" + nextAliasID.ToString();
                                myremotepost.Url = redirectto;
                                // The session id received in this hop's form is handed on in the
                                // next form, so it travels along the whole chain.
                                myremotepost.Add("mpusSID", request.Form["mpusSID"]);
                                myremotepost.Post();
                            }
                        }
                        else
                        {
                            // Falls back to this portal's own alias when the start id is not in
                            // the list.
                            string startAlias = _portalSettings.PortalAlias.HTTPAlias;
                            for (int i = 0; i < list.Count; i++)
                            {
                                Hashtable ht = (Hashtable)list[i];
                                if ((int)ht["AliasID"] == StartAliasID)
                                {
                                    startAlias = ht["Alias"].ToString();
                                    break;
                                }
                            }
                            string redirectto = string.Empty;
                            redirectto = "http://" + startAlias;
                            redirectto = redirectto + GetLocalReturnPath(request.QueryString["mpusReturnurl"]);

                            response.Redirect(redirectto, false);

                        }





                    }
                    if (IsVanilaLogout)
                    {
                        // Get a FormsAuthenticationTicket out of the ticket.
                        FormsAuthenticationTicket myTicket = null;
                        string mysid = string.Empty;
                        // Read from the request before SignOut, whose cookie changes only touch
                        // the response.
                        if (request.Cookies["portalroles"] != null && request.Cookies["portalroles"].Value != null)
                        {
                            // The decrypted ticket supplies the user name; the raw cookie value
                            // itself becomes the session id sent along the chain.
                            myTicket = FormsAuthentication.Decrypt(request.Cookies["portalroles"].Value);
                            mysid = request.Cookies["portalroles"].Value;
                        }
                        FormsAuthentication.SignOut();

                        // destroy language cookie
                        HttpContext.Current.Response.Cookies["language"].Value = "";
                        // remove the portal cookie
                        HttpContext.Current.Response.Cookies["portalaliasid"].Value = null;
                        HttpContext.Current.Response.Cookies["portalaliasid"].Path = "/";
                        HttpContext.Current.Response.Cookies["portalaliasid"].Expires = DateTime.Now.AddYears(-30);

                        HttpContext.Current.Response.Cookies["portalroles"].Value = null;
                        HttpContext.Current.Response.Cookies["portalroles"].Path = "/";
                        HttpContext.Current.Response.Cookies["portalroles"].Expires = DateTime.Now.AddYears(-30);


                        if (myTicket != null)
                        {

                            // The user is found by the ticket's name within the current portal,
                            // and the current alias becomes the start of the list.
                            UserInfo user = MembershipProvider.Instance().GetUserByUserName(_portalSettings.PortalId, myTicket.Name);
                            var list=Engine.Engine.Instance().GetSSOAliasListEx(_portalSettings.PortalAlias.PortalAliasID, user.UserID, user.IsSuperUser, _portalSettings.PortalId);

                            // A chain starts with as few as two aliases: with [A, B] on A, the hop
                            // goes to B, whose list of two is not more than two, so B redirects
                            // back to A.
                            if (list.Count > 1)
                            {
                                string firstalias = "";
                                int firstaliasid = 0;
                                string nextalias = "";
                                int nextaliasid = 0;
                                for (int x = 0; x < list.Count; x++)
                                {
                                    Hashtable ht = (Hashtable)list[x];
                                    firstalias = ht["Alias"].ToString();
                                    firstaliasid = (int)ht["AliasID"];
                                    // Matched by alias text; the matching entry, the current
                                    // alias, is sent as the chain's start.
                                    if (firstalias == _portalSettings.PortalAlias.HTTPAlias)
                                    {
                                        if (list.Count - 1 == x)
                                        {
                                            Hashtable htNext = (Hashtable)list[0];
                                            nextalias = htNext["Alias"].ToString();
                                            nextaliasid = (int)htNext["AliasID"];
                                            break;
                                        }
                                        else
                                        {
                                            Hashtable htNext = (Hashtable)list[x + 1];
                                            nextalias = htNext["Alias"].ToString();
                                            nextaliasid = (int)htNext["AliasID"];
                                            break;
                                        }
                                    }

                                }
                                string redirectto = string.Empty;
                                if (request.QueryString["returnurl"] != null)
                                {
                                    redirectto = request.Url.Scheme + "://" + nextalias + "/";

                                }
                                else
                                {
                                    redirectto = request.Url.Scheme + "://" + nextalias + "/";
                                }
                                // The site's own returnurl is carried on as mpusReturnurl, which
                                // the last hop turns into a local path.
                                redirectto = redirectto + "?mpusReturnurl=" + HttpUtility.UrlEncode(request.QueryString["returnurl"]) +
                                             "&mpusEnd=0&mpusLogout=Off&UserID=" + user.UserID.ToString() + "&IsSuperUser=" + user.IsSuperUser.ToString() +
                                              "&mpusStartAlias=" + HttpUtility.UrlEncode(firstalias) + "&mpusCurrentAlias=" + HttpUtility.UrlEncode(nextalias) +
                                              "&mpusStartAliasID=" + firstaliasid.ToString() + "&mpusCurrentAliasID=" + nextaliasid.ToString();
                                myremotepost.Url = redirectto;
                                myremotepost.Add("mpusSID", mysid);
                                // The form answers the request; the sign-out below still runs
                                // because CompleteRequest does not stop this method.
                                myremotepost.Post();
                            }
                        }




                        // logout of first portal
                        FormsAuthentication.SignOut();

                        // destroy language cookie
                        HttpContext.Current.Response.Cookies["language"].Value = "";
                        // remove the portal cookie
                        HttpContext.Current.Response.Cookies["portalaliasid"].Value = null;
                        // Reached as well when no chain started, so a plain logoff on a single
                        // alias still clears these cookies.
                        HttpContext.Current.Response.Cookies["portalaliasid"].Path = "/";
                        HttpContext.Current.Response.Cookies["portalaliasid"].Expires = DateTime.Now.AddYears(-30);

                        HttpContext.Current.Response.Cookies["portalroles"].Value = null;
                        HttpContext.Current.Response.Cookies["portalroles"].Path = "/";
                        HttpContext.Current.Response.Cookies["portalroles"].Expires = DateTime.Now.AddYears(-30);





                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unparsable parameter or a user not found, is logged and
                // the request goes on as if the module were absent.
                Exceptions.LogException(ex);
            }



        }
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        private static string GetLocalReturnPath(string returnUrl)
        {
            if (string.IsNullOrEmpty(returnUrl))
                return string.Empty;
            if (returnUrl.StartsWith("/") && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\"))
                return returnUrl;
            return "/";
        }

        private void context_ReleaseRequestState(object sender, EventArgs e)
        {
            var app = (HttpApplication)sender;
            // An exact match, so licence checks run only on HTML pages; callback fragments sent as
            // text/plain are skipped.
            if (app.Response.ContentType == "text/html" )
            {
                LicenseUtilsConfig.FilterCheckLicenseIsValid(app, app.Request);
            }
        }
    }

}
