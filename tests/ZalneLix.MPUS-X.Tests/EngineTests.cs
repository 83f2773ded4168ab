/*
 * Runs each of the Engine's sharing jobs against the database and checks the result directly in
 * the tables through the Database helpers, not through the Engine's own reports. Every test builds
 * fresh portals with Portal, and the assertions look for its seed data under each portal's tag:
 * users a and b, the roles Registered Users and t+"Editors", the group t+"Staff" and the property
 * t+"Phone". Areas are set up by assigning portals with two flags, SharePortalUser, which gives to
 * the area, and ShareSAUser, which takes from it. Some rows are inserted or deleted with plain SQL
 * so that a job meets data the Engine never saw.
 */
using System;
using System.Collections;
using System.Linq;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Roles;
using ZalneLix.MPUS.X.Engine;
using Xunit;
using static ZalneLix.MPUS.X.Tests.Database;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>The Engine's sharing jobs on the database, checked in the tables.</summary>
    [Collection("Database")]
    public class EngineTests
    {
        /// <summary>
        /// A portal joins an area whose first portal shares and takes everything (and gives it its
        /// Editors role) and whose second neither shares nor takes: SharePortalUser sends the
        /// joining portal's users, roles, memberships and profile list to the first (its users take
        /// only the auto-assigned roles whose names the joining portal has), ShareSAUser brings the
        /// first one's in.
        /// </summary>
        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 0)]
        [InlineData(0, 1)]
        [InlineData(1, 1)]
        public void AssignedSharedAreaSetSharesAsItsFlagsSay(int sharePortalUser, int shareSAUser)
        {
            string a = Tag(), b = Tag(), c = Tag();
            int pa = Portal(a), pb = Portal(b), pc = Portal(c), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 1, 1);
            // pa joins first with both flags; pc joins with neither and serves as a member of the
            // area that must stay untouched in every case.
            E.AssignedSharedAreaSet(area, pc, 0, 0);
            DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesAdd(pa, RoleId(pa, a + "Editors"), area);
            // Members is an auto-assigned role that only pa has, so b's users must not get it,
            // while Registered Users exists in both portals.
            Scalar("INSERT INTO dbo.Roles (PortalID, RoleName, AutoAssignment) VALUES (@p0, @p1, true)", pa, a + "Members");

            E.AssignedSharedAreaSet(area, pb, sharePortalUser, shareSAUser);

            // Each flag is checked on its own: push covers pb's users, memberships and profile
            // list arriving in pa, and pull covers pa's arriving in pb. For example, the case (1,
            // 0) expects b+"b" in pa but not a+"b" in pb.
            bool push = sharePortalUser == 1, pull = shareSAUser == 1;
            Assert.Equal(push, InPortal(b + "b", pa));
            Assert.Equal(push, InRole(b + "b", pa, "Registered Users"));
            Assert.False(InRole(b + "b", pa, a + "Members"));
            // b+"a" is the only seed user in b+"Editors", so its membership in pa shows that roles
            // and memberships crossed over, not only the user.
            Assert.Equal(push, InRole(b + "a", pa, b + "Editors"));
            Assert.Equal(push, HasProperty(pa, b + "Phone"));
            Assert.Equal(pull, InPortal(a + "b", pb));
            Assert.Equal(pull, InRole(a + "b", pb, "Registered Users"));
            Assert.Equal(pull, InRole(a + "a", pb, a + "Editors"));
            Assert.Equal(pull, HasProperty(pb, a + "Phone"));
            Assert.False(InPortal(b + "b", pc));
            Assert.False(InPortal(c + "b", pb));
        }

        [Fact]
        public void AssignedSharedAreaRemoveTakesBackWhatTheAreaBrought()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 1, 1);
            DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesAdd(pa, RoleId(pa, a + "Editors"), area);
            // pb both shares and takes, so the removal has to undo both directions.
            E.AssignedSharedAreaSet(area, pb, 1, 1);

            E.AssignedSharedAreaRemove(area, pb);

            Assert.False(InPortal(b + "a", pa));
            Assert.False(HasRole(pa, b + "Editors"));
            Assert.False(HasProperty(pa, b + "Phone"));
            Assert.False(InPortal(a + "a", pb));
            Assert.False(HasRole(pb, a + "Editors"));
            Assert.False(HasProperty(pb, a + "Phone"));
            // pb's own role, membership and property are kept; only the copies go.
            Assert.True(InRole(b + "a", pb, b + "Editors"));
            Assert.True(HasProperty(pb, b + "Phone"));
            Assert.Empty(E.SharedAreaList(pb));
            // With pb left in no area, the origin record of its users is dropped as well.
            Assert.Equal(-1, E.GetOryginalPortalID(b + "a"));
        }

        /// <summary>A portal still in another area keeps the users, roles and groups recorded as its own.</summary>
        [Fact]
        public void AssignedSharedAreaRemoveKeepsTheOriginalsOfAPortalStillInAnotherArea()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a), other = Area(b);
            // pb joins another area first, so it is still in an area after leaving this one.
            E.AssignedSharedAreaSet(other, pb, 0, 0);
            E.AssignedSharedAreaSet(area, pa, 1, 1);
            E.AssignedSharedAreaSet(area, pb, 1, 1);

            E.AssignedSharedAreaRemove(area, pb);

            // Here the origin record survives, unlike the single-area removal above.
            Assert.Equal(pb, E.GetOryginalPortalID(b + "a"));
            Assert.True(Has("dbo.ZalneLix_MPUS_X_RoleInSharedArea WHERE PortalId = @p0 AND RoleName = @p1", pb, b + "Editors"));
            Assert.True(Has("dbo.ZalneLix_MPUS_X_GroupInSharedArea WHERE PortalID = @p0 AND GroupName = @p1", pb, b + "Staff"));
        }

        /// <summary>
        /// A pull that fails part-way, on a shared role deleted from its portal, reaches the caller
        /// instead of passing for a whole copy.
        /// </summary>
        [Fact]
        public void AssignedSharedAreaSetReportsAFailedPullOfRoles()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            int role = RoleId(pa, a + "Editors");
            DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesAdd(pa, role, area);
            // The role is deleted with plain SQL after it was shared, so the area's shared-role
            // record points at a role that no longer exists.
            Scalar("DELETE FROM dbo.UserRoles WHERE RoleID = @p0; DELETE FROM dbo.Roles WHERE RoleID = @p0", role);

            // Any exception will do; the test only requires that the failure is not swallowed.
            Assert.ThrowsAny<Exception>(() => E.AssignedSharedAreaSet(area, pb, 0, 1));
        }

        [Fact]
        public void CreateUserReachesThePortalsTakingUsers()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            // User only inserts the rows, so it is CreateUser that carries the new user into pb
            // and records pa as its origin.
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            UserInfo user = User(pa, a + "c");

            E.CreateUser(user);

            Assert.True(InPortal(a + "c", pb));
            Assert.True(InRole(a + "c", pb, "Registered Users"));
            Assert.Equal(pa, E.GetOryginalPortalID(user.UserID));
        }

        /// <summary>Only the user's record goes; its copies stay.</summary>
        [Fact]
        public void DeleteUserForgetsWhereTheUserComesFrom()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            // The copy of a+"a" in pb comes from pa joining with SharePortalUser 1 while pb
            // already takes users.
            E.AssignedSharedAreaSet(area, pa, 1, 0);

            E.DeleteUser(UserController.GetUser(pa, UserId(a + "a"), false));

            Assert.Equal(-1, E.GetOryginalPortalID(a + "a"));
            Assert.True(InPortal(a + "a", pb));
        }

        [Fact]
        public void ShareRoleCopiesTheRoleAndShareRoleRemoveDeletesTheCopy()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            E.AssignedSharedAreaSet(area, pa, 0, 0);
            // The role is inserted with plain SQL after the assignments, so pb has no copy until
            // ShareRole runs, even though pa's flags are 0, 0.
            int role = (int)Scalar("INSERT INTO dbo.Roles (PortalID, RoleName) VALUES (@p0, @p1) RETURNING RoleID", pa, a + "New");

            E.ShareRole(pa, role, a + "New");
            Assert.True(HasRole(pb, a + "New"));

            E.ShareRoleRemove(pa, role, a + "New");
            Assert.False(HasRole(pb, a + "New"));
        }

        /// <summary>The copies go from every other portal, though the role itself is gone from its own.</summary>
        [Fact]
        public void ShareGlobalRoleRemoveDeletesTheCopiesOfARoleDeletedFromItsPortal()
        {
            string a = Tag(), b = Tag(), c = Tag();
            int pa = Portal(a), pb = Portal(b), pc = Portal(c), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            E.AssignedSharedAreaSet(area, pc, 0, 1);
            // The first assertion confirms both copies exist before the source role is deleted.
            E.ShareGlobalRole(pa);
            Assert.True(HasRole(pb, a + "Editors") && HasRole(pc, a + "Editors"));
            int role = RoleId(pa, a + "Editors");
            // The source role is gone before ShareGlobalRoleRemove runs, yet both copies still
            // have to go.
            Scalar("DELETE FROM dbo.UserRoles WHERE RoleID = @p0; DELETE FROM dbo.Roles WHERE RoleID = @p0", role);

            E.ShareGlobalRoleRemove(pa);

            Assert.False(HasRole(pb, a + "Editors"));
            Assert.False(HasRole(pc, a + "Editors"));
        }

        /// <summary>A portal taking users that has no role of that name is passed over; the next one gets the user in it.</summary>
        [Fact]
        public void ShareSelectedUserInRoleSkipsAPortalWithoutTheRole()
        {
            string a = Tag(), b = Tag(), c = Tag();
            int pa = Portal(a), pb = Portal(b), pc = Portal(c), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 0, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            E.AssignedSharedAreaSet(area, pc, 0, 1);
            // Only pc has a role named a+"Editors"; pb has none.
            Scalar("INSERT INTO dbo.Roles (PortalID, RoleName) VALUES (@p0, @p1)", pc, a + "Editors");
            // This marks pa's Editors record in the module's table as sharing its users.
            Scalar("UPDATE dbo.ZalneLix_MPUS_X_RoleInSharedArea SET SharedUsersRole = 1 WHERE PortalId = @p0 AND RoleName = @p1", pa, a + "Editors");

            E.ShareSelectedUserInRole(RoleProvider.Instance().GetRole(pa, RoleId(pa, a + "Editors")), UserController.GetUser(pa, UserId(a + "a"), false), pa);

            // pb is passed over entirely: the user is not even added to that portal.
            Assert.False(InPortal(a + "a", pb));
            Assert.True(InRole(a + "a", pc, a + "Editors"));
        }

        [Fact]
        public void ShareUsersInRoleGivesTheMembersToTheOtherPortals()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            // pa's settings are set before it joins, yet joining alone does not put a+"a" into
            // pb's Editors, as the next assertion shows.
            DataProvider.Instance().PortalSettingsSet(pa, 1, 1, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            Assert.False(InRole(a + "a", pb, a + "Editors"));

            E.ShareUsersInRole(new ArrayList { RoleId(pa, a + "Editors") }, pa);

            Assert.True(InRole(a + "a", pb, a + "Editors"));
        }

        [Fact]
        public void ShareRoleGroupGivesTheGroupWithItsRoles()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            E.AssignedSharedAreaSet(area, pa, 0, 0);
            int group = (int)Scalar("SELECT RoleGroupID FROM dbo.RoleGroups WHERE PortalID = @p0", pa);

            E.ShareRoleGroup(new ArrayList { group }, pa, area);

            // The join checks that the role arrived in pb inside a group of the same name, not as
            // a role standing alone.
            Assert.True(Has("dbo.Roles r JOIN dbo.RoleGroups g ON g.RoleGroupID = r.RoleGroupID WHERE r.PortalID = @p0 AND r.RoleName = @p1 AND g.RoleGroupName = @p2",
                pb, a + "Editors", a + "Staff"));
        }

        [Fact]
        public void GetAllUserRolesAddsTheRolesOfPortalsSharingUsersInRoles()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 0, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 0);
            // Both portals share and take nothing by their flags; only pb's last settings
            // argument, 1, differs from the DataTests case that returned no roles.
            DataProvider.Instance().PortalSettingsSet(pb, 1, 1, 1);

            string[] roles = E.getAllUserRoles(UserId(b + "a"), pa);

            // An ordinal sort puts "Registered Users" first, because 'R' comes before the
            // lower-case 't' that every tag starts with.
            Array.Sort(roles, StringComparer.Ordinal);
            Assert.Equal(new[] { "Registered Users", b + "Editors" }, roles);
        }

        /// <summary>A second alias of the first portal has no sharing record, so it is left out.</summary>
        [Fact]
        public void AliasListsGiveTheSharedAliasesOfTheUsersPortalsStartFirst()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            // Portal gives each portal one alias, so these scalars are unambiguous; the second
            // alias for pa is added only after them.
            int aliasA = (int)Scalar("SELECT PortalAliasID FROM dbo.PortalAlias WHERE PortalID = @p0", pa);
            int aliasB = (int)Scalar("SELECT PortalAliasID FROM dbo.PortalAlias WHERE PortalID = @p0", pb);
            Scalar("INSERT INTO dbo.PortalAlias (PortalID, HTTPAlias) VALUES (@p0, @p1 || '.other')", pa, a);
            var aliases = new ZalneLix_MPUS_X_PortalAliasController();
            // Only these two aliases get a sharing record; the .other alias gets none.
            aliases.Add(new ZalneLix_MPUS_X_PortalAliasInfo { PortalId = pa, PortalAliasID = aliasA, IsAliasShared = true });
            aliases.Add(new ZalneLix_MPUS_X_PortalAliasInfo { PortalId = pb, PortalAliasID = aliasB, IsAliasShared = true });
            int user = UserId(a + "a");

            // GetAliasList starts with the alias of pa, the portal of the user, while both SSO
            // lists start with the alias passed in, aliasB.
            Assert.Equal(new[] { aliasA, aliasB }, Ids(E.GetAliasList(user, false)));
            Assert.Equal(new[] { aliasB, aliasA }, Ids(E.GetSSOAliasList(aliasB, user, false)));
            Assert.Equal(new[] { aliasB, aliasA }, Ids(E.GetSSOAliasListEx(aliasB, user, false, pb)));
        }

        static int[] Ids(ArrayList aliases)
        {
            // Each entry is a Hashtable whose "AliasID" holds the alias ID as a boxed int.
            return aliases.Cast<Hashtable>().Select(alias => (int)alias["AliasID"]).ToArray();
        }

        [Fact]
        public void ShareListProfilesGivesAndTakesBackProfileLists()
        {
            string a = Tag(), b = Tag();
            int pa = Portal(a), pb = Portal(b), area = Area(a);
            E.AssignedSharedAreaSet(area, pa, 1, 0);
            E.AssignedSharedAreaSet(area, pb, 0, 1);
            // pb takes but does not share, so joining gives pa nothing of pb's list.
            Assert.False(HasProperty(pa, b + "Phone"));

            // The steps toggle pa's list in pb from each side in turn: removing it from the
            // portal's side, pulling and removing it from the area's side, then pushing it from
            // the portal again.
            E.ShareListProfilesRemoveFromPortal(pa);
            Assert.False(HasProperty(pb, a + "Phone"));
            E.ShareListProfiles_FromSA(pb);
            Assert.True(HasProperty(pb, a + "Phone"));
            E.ShareListProfiles_RemoveFromSA(pb);
            Assert.False(HasProperty(pb, a + "Phone"));
            E.ShareListProfilesFromPortal(pa);
            Assert.True(HasProperty(pb, a + "Phone"));
        }
    }
}
