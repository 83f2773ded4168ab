/*
 * Checks the licence side of the module in the running site. While MPUS is on, an HTML page gets
 * the evaluation banner right after its body tag, and a text/plain page comes back byte for byte.
 * On the licence screen, each step of key entry is refused: an empty key, an unregistered key, and
 * the offline path without its offline key, without its verify key, and with a bad verify key.
 * After all of that, no licence domain is stored.
 */
using System.IO;
using Xunit;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>The licence check in the started example: the evaluation banner and the licence screen.</summary>
    [Collection("Site")]
    public class LicenseTests
    {
        /// <summary>
        /// Prefix of the licence screen's field names; for example, L + "_txtLicenseKey" gives
        /// "Module$_txtLicenseKey".
        /// </summary>
        const string L = "Module$";

        [Fact]
        public void WhileMPUSRunsHtmlPagesCarryTheBannerAfterTheBodyTagAndOtherContentPassesUntouched()
        {
            var b = new Browser("localhost:8080");
            string probe = Path.Combine(Site.Root, "example/site/probe.aspx");
            // A throwaway page whose content type is text/plain even though its body looks like
            // HTML, so the check below can show that only real HTML pages are altered.
            File.WriteAllText(probe, "<%@ Page ContentType=\"text/plain\" %><html><body>probe</body></html>");
            try
            {
                // Turns MPUS on in standard mode and waits out the restart that the change to
                // web.config starts.
                ScreenTests.EnableMPUS(b);

                Assert.Matches("<body[^>]*><table[^>]*>\\s*<tr>\\s*<td[^>]*><h1>ZalneLix MPUS-Xtreme is running in evaluation mode", b.Get("/"));
                Assert.Equal("<html><body>probe</body></html>", b.Get("/probe.aspx"));
            }
            finally
            {
                // The probe and the web.config change are undone even when an assertion fails, so
                // later tests see the site as it started.
                File.Delete(probe);
                ScreenTests.RestoreWebConfig(b);
            }
        }

        [Fact]
        public void TheLicenceScreenRefusesEveryKey()
        {
            var b = new Browser("localhost:8080");
            // Opening the licence control directly by its ctl name shows the expired state for
            // this alias.
            Assert.Contains("Evaluation has expired for domain: localhost:8080", b.Get("/Default.aspx?ctl=MPUSLicense"));

            Assert.Contains("Please Enter License Key", b.Post((L + "_txtLicenseKey", ""), (L + "_btnCheck", "Check")));
            // Each post below adds one more field than the one before it, so each answer names the
            // next missing piece.
            b.Post((L + "_txtLicenseKey", "K-1"), (L + "_btnCheck", "Check"));
            Assert.Contains("This licence key is not registered for the domain localhost:8080</span>", b.Page);
            Assert.Contains("\">Register it</a>", b.Page);
            Assert.Contains("<div class=\"ModuleMessage YellowWarning\">Enter the offline key.</div>",
                b.Post((L + "_txtLicenseKey", "K-1"), (L + "_chkOffline", "on"), (L + "_btnCheck", "Check")));
            Assert.Contains("<div class=\"ModuleMessage YellowWarning\">Enter the verify key.</div>",
                b.Post((L + "_txtLicenseKey", "K-1"), (L + "_chkOffline", "on"), (L + "_txtLicenseOfflineKey", "O-1"), (L + "_btnCheck", "Check")));
            Assert.Contains("Your verification code is invalid! Offline license registration process incomplete",
                b.Post((L + "_txtLicenseKey", "K-1"), (L + "_chkOffline", "on"), (L + "_txtLicenseOfflineKey", "O-1"), (L + "_txtEnterVerifyKey", "V-1"), (L + "_btnCheck", "Check")));
            // The refused keys must leave the licence domain table empty.
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM dbo.ZalneLix_MPUS_X_LicenseDomains"));
        }
    }
}
