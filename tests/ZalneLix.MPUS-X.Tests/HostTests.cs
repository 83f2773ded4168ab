/*
 * Loads the root page under each of two host aliases and checks that each answers OK with its own
 * portal's heading, the home module's markup and no red error message.
 */
using System.Net;
using Xunit;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>The host page of the started example: the portal of each alias.</summary>
    [Collection("Site")]
    public class HostTests
    {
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
    }
}
