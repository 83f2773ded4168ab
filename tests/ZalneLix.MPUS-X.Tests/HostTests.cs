using System.Net;
using Xunit;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>The host page of the started example: the portal of each alias, the sign-in box, log-off.</summary>
    [Collection("Site")]
    public class HostTests
    {
        static string SignIn(Browser browser, string user, string password)
        {
            browser.Get("/");
            browser.SignIn(user, password);
            return browser.Get("/");
        }

        [Theory]
        [InlineData("localhost:8080", "Alpha Portal")]
        [InlineData("127.0.0.1:8080", "Beta Portal")]
        public void EachAliasShowsItsPortal(string alias, string portalName)
        {
            var browser = new Browser(alias);
            string page = browser.Get("/");

            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Assert.Contains("<h1>" + portalName + "</h1>", page);
            Assert.Contains("id=\"Module__ctlHome", page);
            Assert.DoesNotContain("ModuleMessage RedError", page);
        }

        [Fact]
        public void AUserSignsInOnlyOnTheirOwnPortals()
        {
            Assert.Contains("Signed in as Alice Archer", SignIn(new Browser("localhost:8080"), "alice", "alicepass"));

            var beta = new Browser("127.0.0.1:8080");
            Assert.DoesNotContain("Signed in as", SignIn(beta, "alice", "alicepass"));
            Site.Sql("INSERT INTO dbo.UserPortals (UserId, PortalId) SELECT UserID, 1 FROM dbo.Users WHERE Username = @p0", "alice");
            try
            {
                Assert.Contains("Signed in as Alice Archer", SignIn(beta, "alice", "alicepass"));
            }
            finally
            {
                Site.Sql("DELETE FROM dbo.UserPortals WHERE PortalId = 1 AND UserId = (SELECT UserID FROM dbo.Users WHERE Username = @p0)", "alice");
            }
        }

        [Fact]
        public void LogOffSignsOut()
        {
            var browser = new Browser("localhost:8080");
            Assert.Contains("Signed in as", SignIn(browser, "bob", "bobpass"));

            browser.Get("/Logoff.aspx");

            Assert.DoesNotContain("Signed in as", browser.Get("/"));
        }
    }
}
