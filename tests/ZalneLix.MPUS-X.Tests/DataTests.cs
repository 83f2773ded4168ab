/*
 * Checks the data provider's setup and the rules of the module's tables that the sharing jobs rely
 * on. Each test builds its own portals and areas with the Database helpers and reads the tables
 * back through Has, Scalar and the Engine. The Database collection gives all these tests one
 * fixture, so xUnit runs them one at a time on one database, and unique tags keep their rows
 * apart. The profile and licence tests change shared state (the triggers, HttpContext.Current) and
 * put it back in finally blocks, so later tests start as before.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Web;
using ZalneLix.Fusion.LS.Client;
using ZalneLix.MPUS.X.Engine.Licensing;
using ZalneLix.MPUS.X.Engine;
using Xunit;
using static ZalneLix.MPUS.X.Tests.Database;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>The data provider, and the rules of the module's data the sharing jobs rest on.</summary>
    [Collection("Database")]
    public class DataTests
    {
        [Fact]
        public void InstanceIsTheSqlDataProviderOfTheDataSection()
        {
            var provider = Assert.IsType<SqlDataProvider>(DataProvider.Instance());
            // The fixture's web.config sets databaseOwner to "dbo", and the provider is expected
            // to hand it back with a trailing dot, ready to prefix table names.
            Assert.Equal("dbo.", provider.DatabaseOwner);
        }

        [Fact]
        public void AnAreaHoldingAPortalIsNotEmptyAndStays()
        {
            string a = Tag();
            int pa = Portal(a), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 0, 0);

            Assert.Equal(new ArrayList { pa }, E.PortalInSAList(area));
            // ThrowsAny accepts any exception type, so the check holds whether the refusal comes
            // as a PostgresException or as the SqlException that SqlHelper raises for a unique-key
            // violation.
            Assert.ThrowsAny<Exception>(() => E.SharedAreaDelete(area));

            E.AssignedSharedAreaRemove(area, pa);
            Assert.Empty(E.PortalInSAList(area));
            E.SharedAreaDelete(area);
            Assert.False(Has("dbo.ZalneLix_MPUS_X_SharedAreas WHERE SharedAreaId = @p0", area));
        }

        [Fact]
        public void MinusOneStandsForAnyArea()
        {
            string a = Tag();
            int pa = Portal(a), area = Area(a), other = Area(Tag());
            // Before any assignment the portal is in no area, so even the -1 wildcard finds
            // nothing.
            Assert.False(E.PortalInSharedArea(pa, -1));

            E.AssignedSharedAreaSet(area, pa, 0, 0);

            Assert.True(E.PortalInSharedArea(pa, -1));
            Assert.True(E.PortalInSharedArea(pa, area));
            Assert.False(E.PortalInSharedArea(pa, other));
        }

        /// <summary>Assigning it again changes the flags; the users it had are not recorded again.</summary>
        [Fact]
        public void APortalAlreadyInTheAreaKeepsItsRecords()
        {
            string a = Tag();
            int pa = Portal(a), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 0, 0);
            // User inserts the rows directly instead of going through CreateUser, so nothing
            // records this user's original portal.
            int user = User(pa, a + "c").UserID;

            // Assigning the same portal again with SharePortalUser now 1 updates the flag row, but
            // the user added between the two calls stays at -1 while a+"a" maps to pa.
            E.AssignedSharedAreaSet(area, pa, 1, 0);

            Assert.True(Has("dbo.ZalneLix_MPUS_X_PortalAssigned WHERE PortalId = @p0 AND SharePortalUser = 1", pa));
            Assert.Equal(pa, E.GetOryginalPortalID(a + "a"));
            Assert.Equal(-1, E.GetOryginalPortalID(user));
        }

        [Fact]
        public void AUserOfAPortalInNoAreaStaysUnrecordedAndUnshared()
        {
            string a = Tag();
            int pa = Portal(a), pb = Portal(Tag()), area = Area(a);
            // Only pb is in the area and it takes users (ShareSAUser 1); pa is in no area at all.
            E.AssignedSharedAreaSet(area, pb, 0, 1);

            E.CreateUser(User(pa, a + "c"));

            Assert.Equal(-1, E.GetOryginalPortalID(a + "c"));
            Assert.False(InPortal(a + "c", pb));
        }

        /// <summary>With shared roles the roles' user sharing carries new users, not CreateUser.</summary>
        [Fact]
        public void CreateUserLeavesAPortalWithSharedRolesToItsRoles()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            // Sharing pa's Editors role is the only difference from
            // CreateUserReachesThePortalsTakingUsers, which uses the same flags and order; here
            // the user is recorded but not copied.
            DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesAdd(pa, RoleId(pa, a + "Editors"), area);

            E.CreateUser(User(pa, a + "c"));

            Assert.Equal(pa, E.GetOryginalPortalID(a + "c"));
            Assert.False(InPortal(a + "c", pb));
        }

        [Fact]
        public void APortalNotSharingUsersInRolesKeepsItsRolesToItself()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 0, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 0);
            // The last PortalSettingsSet argument is 0;
            // GetAllUserRolesAddsTheRolesOfPortalsSharingUsersInRoles passes 1 and gets pb's roles
            // for pa.
            DataProvider.Instance().PortalSettingsSet(pb, 1, 1, 0);

            Assert.Empty(E.getAllUserRoles(UserId(b + "a"), pa));
            Assert.Equal(2, E.getAllUserRoles(UserId(b + "a"), pb).Length);
        }

        /// <summary>Profile list sharing: the triggers carry a portal's new and deleted properties to the portals taking them, and a portal joining an area takes the others' lists, until switched off.</summary>
        [Fact]
        public void ProfileTriggersShareChangesUntilSwitchedOff()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            DataProvider data = DataProvider.Instance();

            // Rows are written with plain SQL rather than through the Engine, so only the database
            // triggers can carry them to pb.
            Scalar("INSERT INTO dbo.ProfilePropertyDefinition (PortalID, PropertyName) VALUES (@p0, @p1)", pa, a + "Fax");
            Assert.True(HasProperty(pb, a + "Fax"));
            Scalar("DELETE FROM dbo.ProfilePropertyDefinition WHERE PortalID = @p0 AND PropertyName = @p1", pa, a + "Fax");
            Assert.False(HasProperty(pb, a + "Fax"));

            Assert.False(data.ZalneLix_MPUS_X_Profiles_Triggers_Disabled());
            // DisableEnable toggles the state, so the second call in finally turns the triggers
            // back on for the tests sharing this database, even if an assertion fails.
            data.ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable();
            try
            {
                Assert.True(data.ZalneLix_MPUS_X_Profiles_Triggers_Disabled());
                Scalar("INSERT INTO dbo.ProfilePropertyDefinition (PortalID, PropertyName) VALUES (@p0, @p1)", pa, a + "Web");
                Assert.False(HasProperty(pb, a + "Web"));
                int pc = Portal(Tag());
                // A portal joining while the triggers are off does not take pa's existing list
                // either: the a+"Phone" property that Portal made stays out of pc.
                E.AssignedSharedAreaSet(area, pc, 0, 1);
                Assert.False(HasProperty(pc, a + "Phone"));
            }
            finally
            {
                data.ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable();
            }
        }

        /// <summary>
        /// Licence domains are kept encrypted; the licence monitor checks again a domain last
        /// checked over seven days ago, and the licence server's refusal is what it keeps.
        /// </summary>
        [Fact]
        public void LicenceDomainsAreKeptEncryptedAndCheckedAgainAfterAWeek()
        {
            string domain = Tag() + ".example";
            var controller = new ZalneLix_MPUSX_LicenseDomainsController();
            // LastCheck is stored as text in en-US form, eight days back, which is past the
            // seven-day limit, so the monitor has to check the domain again.
            int id = controller.Add(new ZalneLix_MPUSX_LicenseDomainsInfo { EncryptInput = true, Domain = domain, DomainStatus = "Registered",
                LastCheck = DateTime.Now.AddDays(-8).ToString(new CultureInfo("en-US")) });
            // With EncryptInput set, the stored column differs from the plain domain, while
            // DecryptedDomain gives the plain domain back.
            Assert.NotEqual(domain, Scalar("SELECT Domain FROM dbo.ZalneLix_MPUS_X_LicenseDomains WHERE DomainLicId = @p0", id));
            Assert.Equal(domain, controller.GetItem(id).DecryptedDomain);

            // A request to the domain is set as HttpContext.Current while the monitor runs, and
            // set back to null in finally so no other test runs under it.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://" + domain + "/", ""), new HttpResponse(TextWriter.Null));
            try
            {
                // LicenseUtility.GetInstallationStatus returns notfound for every installation, so
                // that is the status the monitor keeps for the domain, saved as the enum member's
                // name.
                Assert.Equal(LicService.InstallationStatus.notfound, new RegisteredLicenseMonitorEx().RegisteredDomainsPairs[domain]);
            }
            finally
            {
                HttpContext.Current = null;
            }
            Assert.Equal("notfound", controller.GetItem(id).DecryptedDomainDomainStatus);
        }
    }
}
