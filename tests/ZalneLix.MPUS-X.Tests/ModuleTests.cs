using System;
using System.IO;
using Xunit;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>
    /// The module's HTTP modules in the started example, turned on through the Globals screen:
    /// the sign-out module (standard mode), and single sign-on and sign-out across the aliases of
    /// the two seeded portals (SSO mode).
    /// </summary>
    [Collection("Site")]
    public class ModuleTests : IClassFixture<ModuleTests.SharedPortals>
    {
        const string A = "http://localhost:8080/", B = "http://127.0.0.1:8080/";

        /// <summary>
        /// Both seeded portals in one area, each sharing its users and taking the other's, their
        /// aliases shared (the SA Portal Alias tree records them), MPUS on in SSO mode; afterwards
        /// the portals leave the area through Portal Sharing and web.config is put back.
        /// </summary>
        public class SharedPortals : IDisposable
        {
            readonly Browser admin = new Browser("localhost:8080");
            readonly int area = ScreenTests.Area("sso-area");

            public SharedPortals()
            {
                ScreenTests.Assign(admin, area, 0, true, true);
                ScreenTests.Assign(admin, area, 1, true, true);
                admin.Get("/");
                ScreenTests.EnableMPUS(admin, "SSO");
            }

            public void Dispose()
            {
                foreach (int portal in new[] { 1, 0 })
                {
                    ScreenTests.Callback(admin, "Module$_ctlPortalSharing$_psCallback", "PID" + portal);
                    ScreenTests.Callback(admin, "Module$_ctlPortalSharing$_psCallback", "DELETE" + area);
                }
                Site.Sql("DELETE FROM dbo.ZalneLix_MPUS_X_PortalAlias; DELETE FROM dbo.ZalneLix_MPUS_X_SharedAreas WHERE SharedAreaId = @p0", area);
                ScreenTests.RestoreWebConfig(admin);
            }
        }

        /// <summary>Signs in through the host's sign-in box of the alias; follows the redirects the modules answer with.</summary>
        static void SignIn(Browser browser, string alias, string user, string password)
        {
            browser.Get(alias);
            browser.SignIn(user, password);
            Follow(browser);
        }

        static void Follow(Browser browser)
        {
            for (int i = 0; i < 5; i++)
            {
                if (browser.Location != null)
                    browser.Get(browser.Location);
                else if (browser.Page.Contains("<body onload=\"document."))
                    browser.Submit();
                else
                    break;
            }
        }

        /// <summary>The hand-off to the next alias: a form posting the ticket in its body, not in its address.</summary>
        static void AssertHandOffTo(string alias, Browser browser)
        {
            Assert.Null(browser.Location);
            Assert.Contains("action=\"" + alias + "?", browser.Page);
            Assert.Contains("<input type=\"hidden\" name=\"mpusSID\"", browser.Page);
            Assert.DoesNotContain("mpusSID=", browser.Page);
        }

        static bool SignedIn(Browser browser, string alias)
        {
            return browser.Get(alias).Contains("Signed in as");
        }

        [Fact]
        public void SigningInOnOneAliasSignsInOnTheOthers()
        {
            var browser = new Browser("localhost:8080");
            browser.Get(A);
            browser.SignIn("alice", "alicepass");
            AssertHandOffTo(B, browser);
            Follow(browser);

            Assert.Equal(new Uri(A), browser.Url);
            Assert.True(SignedIn(browser, A));
            Assert.True(SignedIn(browser, B));
        }

        /// <summary>A hand-off replayed once its ticket has expired signs in nowhere.</summary>
        [Fact]
        public void AnExpiredHandOffSignsInNowhere()
        {
            string minter = Path.Combine(Site.Root, "example/site/ticket.aspx");
            File.WriteAllText(minter, "<%@ Page ContentType=\"text/plain\" %><%= System.Web.Security.FormsAuthentication.Encrypt(" +
                "new System.Web.Security.FormsAuthenticationTicket(1, \"alice\", DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1), false, \"\")) %>");
            try
            {
                var browser = new Browser("127.0.0.1:8080");
                string ticket = browser.Get("/ticket.aspx");
                string alias = "SELECT PortalAliasID FROM dbo.PortalAlias WHERE HTTPAlias = @p0";
                browser.Post(new Uri(B + "?mpusEnd=0&mpusStartAliasID=" + Site.Sql(alias, "localhost:8080") + "&mpusCurrentAliasID=" + Site.Sql(alias, "127.0.0.1:8080")), ("mpusSID", ticket));

                Assert.False(SignedIn(browser, B));
            }
            finally
            {
                File.Delete(minter);
            }
        }

        [Fact]
        public void LoggingOffOnOneAliasSignsOutOnTheOthers()
        {
            var browser = new Browser("localhost:8080");
            SignIn(browser, A, "alice", "alicepass");
            Assert.True(SignedIn(browser, B));

            browser.Get(A + "Logoff.aspx");
            AssertHandOffTo(B, browser);
            Follow(browser);

            Assert.Equal(new Uri(A), browser.Url);
            Assert.False(SignedIn(browser, A));
            Assert.False(SignedIn(browser, B));
        }

        [Fact]
        public void AWrongPasswordSignsInNowhere()
        {
            var browser = new Browser("localhost:8080");
            SignIn(browser, A, "alice", "wrong");

            Assert.False(SignedIn(browser, A));
            Assert.False(SignedIn(browser, B));
        }
    }

    /// <summary>The sign-out module of standard mode.</summary>
    [Collection("Site")]
    public class SignOutModuleTests
    {
        [Fact]
        public void ALogoffSegmentSignsOutAndExpiresTheRoleCookiesWhileMpusNamesTheApplication()
        {
            var browser = new Browser("localhost:8080");
            try
            {
                ScreenTests.EnableMPUS(browser);
                Assert.Contains("mpus=/;", browser.Headers["Set-Cookie"]);
                browser.SignIn("bob", "bobpass");
                Assert.Contains("Signed in as", browser.Get("/"));

                // No host page answers this path: the module alone signs out.
                browser.Get("/Default.aspx/Logoff.aspx");

                Assert.Contains("portalroles=; path=/; expires=", browser.Headers["Set-Cookie"]);
                Assert.Contains("portalaliasid=; path=/; expires=", browser.Headers["Set-Cookie"]);
                Assert.DoesNotContain("Signed in as", browser.Get("/"));
            }
            finally
            {
                ScreenTests.RestoreWebConfig(browser);
            }
        }
    }
}
