/*
 * An ASP.NET HTTP module that acts at two points in each request. At the start it signs the user
 * out when a URL segment is "Logoff.aspx", and it keeps an "mpus" cookie holding the application
 * name, dropping the request's "portalroles" cookie when the incoming "mpus" names another
 * application. After request state is released it runs the license check for HTML responses. The
 * module keeps no state of its own.
 */
using ZalneLix.MPUS.X.Engine.Licensing;
using DotNetNuke.Common;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;

namespace ZalneLix.MPUS.X.HttpModule
{
    public class Module: IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.BeginRequest += context_BeginRequest;
            context.PostReleaseRequestState += context_ReleaseRequestState;
        }

        private void Context_ReleaseRequestState(object sender, EventArgs e)
        {

            HttpApplication application = sender as HttpApplication;
            HttpRequest request = application.Request;
            
            LicenseUtilsConfig.FilterCheckLicenseIsValid(application, request);


        }

        private void context_BeginRequest(object sender, EventArgs e)
        {
            string[] segments = HttpContext.Current.Request.Url.Segments;
            var islogoff = false;
            // Segments must match exactly and case-sensitively: "/Portal/Logoff.aspx" yields "/",
            // "Portal/" and "Logoff.aspx", which matches, but "logoff.aspx" would not.
            for (var i = 0; i < segments.Length; i++)
            {
                if (segments[i] == "Logoff.aspx")
                {
                    islogoff = true;
                }
            }

            if (islogoff)
            {
                FormsAuthentication.SignOut();

                // Indexing Response.Cookies by name adds the cookie if it is missing, so these
                // cookies are always sent; the expiry thirty years back makes the browser delete
                // them.
                HttpContext.Current.Response.Cookies["language"].Value = "";
                HttpContext.Current.Response.Cookies["portalaliasid"].Value = null;
                HttpContext.Current.Response.Cookies["portalaliasid"].Path = "/";
                HttpContext.Current.Response.Cookies["portalaliasid"].Expires = DateTime.Now.AddYears(-30);
                HttpContext.Current.Response.Cookies["portalroles"].Value = null;
                HttpContext.Current.Response.Cookies["portalroles"].Path = "/";
                HttpContext.Current.Response.Cookies["portalroles"].Expires = DateTime.Now.AddYears(-30);
            }


            HttpCookie cookieMPUS = HttpContext.Current.Request.Cookies["mpus"];
            // A newly made cookie carries the current name, so the comparison below differs only
            // when the browser sent an "mpus" value from another application.
            if (cookieMPUS == null)
            {
                cookieMPUS = new HttpCookie("mpus", "");
                cookieMPUS.Value = Globals.GetApplicationName();
                cookieMPUS.Path = "/";
                cookieMPUS.Expires = DateTime.MaxValue;
                HttpContext.Current.Response.Cookies.Add(cookieMPUS);
            }
			
			if (cookieMPUS.Value != Globals.GetApplicationName()) {
				if (HttpContext.Current.Request.Cookies["portalroles"] != null) {
					HttpContext.Current.Request.Cookies["portalroles"].Value = null;
					HttpContext.Current.Request.Cookies["portalroles"].Path = "/";
					HttpContext.Current.Request.Cookies["portalroles"].Expires = DateTime.Now.AddYears(-30);
					// Removing it from Request.Cookies hides it only from later code in this
					// request.
					HttpContext.Current.Request.Cookies.Remove("portalroles");
				}
			}

            HttpContext.Current.Response.Cookies["mpus"].Value = Globals.GetApplicationName();
            HttpContext.Current.Response.Cookies["mpus"].Path = "/";
            HttpContext.Current.Response.Cookies["mpus"].Expires = DateTime.MaxValue;
        }

        public void Dispose()
        {
        }

        private void context_ReleaseRequestState(object sender, EventArgs e)
        {
           
                HttpApplication app = sender as HttpApplication;

                // The content type is compared exactly, so other types skip the license check.
                if (app.Response.ContentType == "text/html")
                {
                    LicenseUtilsConfig.FilterCheckLicenseIsValid(app, app.Request);
                    
                }
            
        }

        
    }
}
