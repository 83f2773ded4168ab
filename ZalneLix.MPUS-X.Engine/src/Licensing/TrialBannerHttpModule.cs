using System;
using System.Web;
using DotNetNuke.Common.Utilities;


namespace ZalneLix.MPUS.X.Engine.Licensing
{
    /// <summary>
    /// Adds the evaluation filter to responses when no domain is registered and the evaluation for
    /// the request host has expired. The existing filter is wrapped, so earlier filters still run.
    /// </summary>
    public class TrialBannerHttpModule : IHttpModule
    {
        #region IHttpModule Members

        public void Init(HttpApplication context)
        {
            // Runs at PostReleaseRequestState so the filter is attached before the response body
            // is sent.
            context.PostReleaseRequestState += new EventHandler(context_ReleaseRequestState);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// This methods fires after the HTML has been generated and IIS has handed off the results to ASP.NET, but now its
        /// hangin off to IIS. This is the last chance to filter the http data stream and perform other operations.
        /// In this event we'll add in the funky banner works in our filter.        
        /// </summary>        
        private void context_ReleaseRequestState(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;

            // check license key
            if (!LicenseTools.IsAnyDomainRegistered())
                if (LicenseTools.IsEvaluationExpired(app.Request.Url.Host))
                    app.Response.Filter = new EvaluationFilterInfo(app.Response.Filter);
        }

        #endregion
    }
}
