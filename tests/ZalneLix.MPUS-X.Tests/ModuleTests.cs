using System;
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
            for (int i = 0; i < 5 && browser.Location != null; i++)
                browser.Get(browser.Location);
        }

        static bool SignedIn(Browser browser, string alias)
        {
            return browser.Get(alias).Contains("Signed in as");
        }

        [Fact]
        public void SigningInOnOneAliasSignsInOnTheOthers()
        {
            var browser = new Browser("localhost:8080");
            SignIn(browser, A, "alice", "alicepass");

            Assert.Equal(new Uri(A), browser.Url);
            Assert.True(SignedIn(browser, A));
            Assert.True(SignedIn(browser, B));
        }

        [Fact]
        public void LoggingOffOnOneAliasSignsOutOnTheOthers()
        {
            var browser = new Browser("localhost:8080");
            SignIn(browser, A, "alice", "alicepass");
            Assert.True(SignedIn(browser, B));

            browser.Get(A + "Logoff.aspx");
            Assert.StartsWith(B, browser.Location);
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
