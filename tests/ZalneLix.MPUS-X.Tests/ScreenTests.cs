/*
 * Drives the module's admin screens (Shared Areas, Portal Sharing with its wizard, the portal and
 * alias trees, and Globals) through the site at localhost:8080, and checks both the HTML returned
 * and the rows left in the database. Each test instance takes a fresh name tag and builds the
 * portals, users, roles and areas it needs under that tag with direct SQL; Dispose then deletes
 * everything carrying the tag. Postbacks name their control through __EVENTTARGET or a button
 * field, while callbacks go through Callback, which reloads the page before posting. Area,
 * Callback, Assign, EnableMPUS and RestoreWebConfig are internal and are reused by the other test
 * classes. Turning MPUS on rewrites web.config and restarts the application, so tests that do it
 * wait for the restart and restore the file in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>
    /// The module's screens in the started example: postbacks with their hidden fields, callbacks
    /// with their parameter, on portals and areas each test makes and takes away again.
    /// </summary>
    [Collection("Site")]
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// Name prefixes of the Shared Areas, Portal Sharing and Globals controls on the module
        /// page; a field name is the prefix plus the control id, for example G + "_cmdEnableMPUS".
        /// </summary>
        const string SA = "Module$_ctlSharedAreas$", PS = "Module$_ctlPortalSharing$", G = "Module$_ctlGlobals$";
        /// <summary>
        /// The live site's web.config, which the Globals screen rewrites and RestoreWebConfig
        /// overwrites from the copy in example/web.config.
        /// </summary>
        static readonly string SiteConfig = Path.Combine(Site.Root, "example/site/web.config");
        /// <summary>
        /// Shared across instances; xUnit creates a new instance for every test, so each test gets
        /// the next number.
        /// </summary>
        static int _tags;
        /// <summary>
        /// A tag such as "screen3-" that prefixes every portal, user and area the test makes, so
        /// Dispose can find them with LIKE and leave the seeded data alone.
        /// </summary>
        readonly string t = "screen" + ++_tags + "-";
        readonly Browser b = new Browser("localhost:8080");

        /// <summary>Takes away the portals, users and areas whose names start with the test's tag, and what the module keeps of them.</summary>
        public void Dispose()
        {
            // Every portal-keyed delete draws on p, the tagged portals, so the module rows that
            // point at them go in the same statement. Areas and users are matched on the tag
            // directly, and the portals themselves are deleted by the final statement.
            Site.Sql(@"WITH p AS (SELECT PortalID FROM dbo.Portals WHERE PortalName LIKE @p0 || '%'),
                a AS (DELETE FROM dbo.ZalneLix_MPUS_X_PortalAssigned WHERE PortalId IN (SELECT * FROM p)),
                b AS (DELETE FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE PortalID IN (SELECT * FROM p)),
                c AS (DELETE FROM dbo.ZalneLix_MPUS_X_PortalSettings WHERE PortalID IN (SELECT * FROM p)),
                d AS (DELETE FROM dbo.ZalneLix_MPUS_X_RoleInSharedArea WHERE PortalId IN (SELECT * FROM p)),
                e AS (DELETE FROM dbo.ZalneLix_MPUS_X_GroupInSharedArea WHERE PortalID IN (SELECT * FROM p)),
                f AS (DELETE FROM dbo.ZalneLix_MPUS_X_SharedRoles WHERE PortalId IN (SELECT * FROM p)),
                g AS (DELETE FROM dbo.ZalneLix_MPUS_X_SharedGroups WHERE PortalId IN (SELECT * FROM p)),
                h AS (DELETE FROM dbo.ZalneLix_MPUS_X_PortalAlias WHERE PortalId IN (SELECT * FROM p)),
                i AS (DELETE FROM dbo.ZalneLix_MPUS_X_SharedAreas WHERE Name LIKE @p0 || '%'),
                j AS (DELETE FROM dbo.Users WHERE Username LIKE @p0 || '%')
                DELETE FROM dbo.Portals WHERE PortalID IN (SELECT * FROM p)", t);
        }

        /// <summary>A portal named name, with the alias name.example, the user name+"u" and the role name+"Editors".</summary>
        static int Portal(string name)
        {
            // RETURNING hands back the new PortalID, which the other inserts need as @p1.
            int portal = (int)Site.Sql("INSERT INTO dbo.Portals (PortalName) VALUES (@p0) RETURNING PortalID", name);
            // @p0 is the name and @p1 the new id. For "screen3-p" this adds the alias
            // screen3-p.example, the user screen3-pu with an empty password linked to the portal,
            // and the role screen3-pEditors.
            Site.Sql(@"INSERT INTO dbo.PortalAlias (PortalID, HTTPAlias) VALUES (@p1, @p0 || '.example');
                INSERT INTO dbo.Users (Username, Password) VALUES (@p0 || 'u', '');
                INSERT INTO dbo.UserPortals (UserId, PortalId) SELECT UserID, @p1 FROM dbo.Users WHERE Username = @p0 || 'u';
                INSERT INTO dbo.Roles (PortalID, RoleName) VALUES (@p1, @p0 || 'Editors')", name, portal);
            return portal;
        }

        /// <summary>
        /// Inserts a shared area with an empty comment and returns its new SharedAreaId;
        /// ModuleTests uses it as well.
        /// </summary>
        internal static int Area(string name)
        {
            return (int)Site.Sql("INSERT INTO dbo.ZalneLix_MPUS_X_SharedAreas (Name, Comment) VALUES (@p0, '') RETURNING SharedAreaId", name);
        }

        static bool Has(string from, params object[] values)
        {
            return Convert.ToInt32(Site.Sql("SELECT count(*) FROM " + from, values)) > 0;
        }

        /// <summary>A click that runs the callback: the form of the module's page posted back with the callback's id and parameter.</summary>
        internal static string Callback(Browser browser, string callback, string parameter)
        {
            // Loads the page first, so the post sends back the form of a fresh page rather than
            // whatever the browser held last.
            browser.Get("/");
            return browser.Post(("CallBackId", callback), ("CallBackParam", parameter));
        }

        /// <summary>Portal Sharing: the portal clicked in the tree, Add shared area, the wizard (ends on it).</summary>
        static string Wizard(Browser browser, int portal)
        {
            // Selecting the portal in the tree by callback sets which portal the Add shared area
            // button and the wizard then work on.
            Callback(browser, PS + "_psCallback", "PID" + portal);
            browser.Get("/");
            // The Add shared area postback answers with a redirect to the wizard; the next line
            // follows it and hands the wizard page back for tests to inspect.
            browser.Post(("__EVENTTARGET", PS + "cmdAddSharedArea"));
            return browser.Get(browser.Location);
        }

        internal static void Assign(Browser browser, int area, int portal, bool sharePortalUser, bool shareSAUser)
        {
            Wizard(browser, portal);
            // The area goes into the drop-down and Finish is the event target.
            var fields = new List<(string, string)> { ("Module$_ddlSharedAreas", area.ToString()), ("__EVENTTARGET", "Module$_cmdFinish") };
            // The checkboxes are added only when set, because a browser leaves an unchecked box
            // out of the post entirely.
            if (sharePortalUser)
                fields.Add(("Module$_chkSharePortalUser", "on"));
            if (shareSAUser)
                fields.Add(("Module$_chkShareSAUser", "on"));
            browser.Post(fields.ToArray());
        }

        /// <summary>The first answer of the application that a change of web.config restarted.</summary>
        internal static string Restarted(Browser browser)
        {
            // Polls every 2 seconds, up to 30 times (about a minute), and stops at the first OK.
            // If no attempt answers OK, the last page is returned anyway.
            for (int i = 0; i < 30; i++)
            {
                Thread.Sleep(2000);
                browser.Get("/");
                if (browser.Status == HttpStatusCode.OK)
                    break;
            }
            return browser.Page;
        }

        /// <summary>
        /// MPUS turned on through the Globals screen, standard mode unless said, web.config backed
        /// up. The restart the change of web.config starts may end the request that made it early.
        /// </summary>
        internal static void EnableMPUS(Browser browser, string mode = "Standard")
        {
            browser.Get("/");
            // mode is the radio value, "Standard" by default or "SSO". The backup box makes the
            // screen write web.config.resx, which RestoreWebConfig later deletes.
            browser.Post((G + "_rblConfiguration", mode), (G + "_chkWebconfigBackup", "on"), (G + "_cmdEnableMPUS", "x"));
            // The post's own answer is not read, since the restart may cut it short; what counts
            // is the first page after the restart.
            Restarted(browser);
        }

        /// <summary>The site's web.config as the start left it, and no backup of it.</summary>
        internal static void RestoreWebConfig(Browser browser)
        {
            // Removes the backup the Globals screen wrote, so no backup outlives the test.
            File.Delete(Path.Combine(Site.Root, "example/site/DesktopModules/ZalneLix.MPUS-Xtreme/Config/web.config.resx"));
            // Overwrites the live config with the copy in example/web.config. The file change
            // restarts the application, hence the wait that follows.
            File.Copy(Path.Combine(Site.Root, "example/web.config"), SiteConfig, true);
            Restarted(browser);
        }

        /// <summary>Area 20, whose node id is -200, shows under the root of both trees as any other area.</summary>
        [Fact]
        public void SharedAreasCreateShowEditAndDeleteAnArea()
        {
            int portal = Portal(t + "p");
            // An area with the fixed id 20. Its node id is 20 × -10 = -200, the same area * -10
            // rule the callbacks below use.
            Site.Sql("INSERT INTO dbo.ZalneLix_MPUS_X_SharedAreas (SharedAreaId, Name, Comment) VALUES (20, @p0, '')", t + "20");
            b.Get("/");
            // Creates area "…a" through the form; the answer redraws the trees with the new area
            // under root node -2.
            b.Post((SA + "_txtSAName", t + "a"), (SA + "_txtSADescription", "first"), ("__EVENTTARGET", SA + "_cmdCreate"));
            Assert.Contains("data-parent=\"-2\">" + t + "a</span>", b.Page);
            // Splitting on the node's markup and subtracting one counts its occurrences; 2 means
            // it shows once in each tree.
            Assert.Equal(2, b.Page.Split(new[] { "data-value=\"-200\" data-parent=\"-2\">" + t + "20</span>" }, StringSplitOptions.None).Length - 1);
            int area = (int)Site.Sql("SELECT SharedAreaId FROM dbo.ZalneLix_MPUS_X_SharedAreas WHERE Name = @p0", t + "a");
            // The values are taken in column order: SharedAreaId, PortalId, SharePortalUser = 1,
            // ShareSAUser = 0. The detail table below shows these flags as True and False.
            Site.Sql("INSERT INTO dbo.ZalneLix_MPUS_X_PortalAssigned VALUES (@p0, @p1, 1, 0)", area, portal);

            // Selects the area's node; for area 7 the parameter is "SA_ID-70;PARENT-2". The answer
            // carries the edit form with the portal list.
            string part = Callback(b, SA + "_saCallback", "SA_ID" + area * -10 + ";PARENT-2");
            Assert.Contains("value=\"" + t + "a\"", part);
            Assert.Contains("value=\"first\"", part);
            Assert.Contains("<tr><td>" + t + "p</td><td>True</td><td>False</td></tr>", part);

            b.Get("/");
            // Save acts on the area the callback selected, renaming it and changing its comment.
            b.Post((SA + "_txtSAName", t + "b"), (SA + "_txtSADescription", "second"), ("__EVENTTARGET", SA + "_cmdSave"));
            Assert.True(Has("dbo.ZalneLix_MPUS_X_SharedAreas WHERE SharedAreaId = @p0 AND Name = @p1 AND Comment = 'second'", area, t + "b"));

            // The assignment must go first, because Delete is refused while the area holds
            // portals, as the next test shows.
            Site.Sql("DELETE FROM dbo.ZalneLix_MPUS_X_PortalAssigned WHERE SharedAreaId = @p0", area);
            // Posted straight from the page that Save answered, without reloading it first.
            b.Post(("__EVENTTARGET", SA + "_cmdDelete"));
            Assert.False(Has("dbo.ZalneLix_MPUS_X_SharedAreas WHERE SharedAreaId = @p0", area));
        }

        [Fact]
        public void SharedAreasRefuseADuplicateNameAndDeletingAnAreaThatHoldsPortals()
        {
            int area = Area(t + "a");
            Site.Sql("INSERT INTO dbo.ZalneLix_MPUS_X_PortalAssigned VALUES (@p0, @p1, 1, 0)", area, Portal(t + "p"));
            b.Get("/");

            // Uses the same name as the existing tagged area, so creation is refused with a
            // message.
            b.Post((SA + "_txtSAName", t + "a"), ("__EVENTTARGET", SA + "_cmdCreate"));
            Assert.Contains("A shared area with this name already exists.", b.Page);

            // The area has to be selected by callback before Delete has something to act on.
            // Because it holds the portal, the delete is refused and the row stays.
            Callback(b, SA + "_saCallback", "SA_ID" + area * -10 + ";PARENT-2");
            b.Get("/");
            b.Post(("__EVENTTARGET", SA + "_cmdDelete"));
            Assert.Contains("This shared area holds portals: remove them from it first.", b.Page);
            Assert.True(Has("dbo.ZalneLix_MPUS_X_SharedAreas WHERE SharedAreaId = @p0", area));
        }

        [Fact]
        public void PortalSharingWizardAssignsAPortalToAnArea()
        {
            // The giver will share its users into the area, and the taker will receive the area's
            // users.
            int area = Area(t + "a"), giver = Portal(t + "g"), taker = Portal(t + "t");

            // Another administrator opens the wizard for another portal meanwhile.
            Wizard(b, giver);
            // A second browser opens the wizard for the taker between b's wizard and b's Finish.
            // That Finish must still assign the giver, as the checks below require.
            Wizard(new Browser("localhost:8080"), taker);
            b.Post(("Module$_ddlSharedAreas", area.ToString()), ("Module$_chkSharePortalUser", "on"), ("__EVENTTARGET", "Module$_cmdFinish"));
            // Finish answers with a redirect back to /Default.aspx.
            Assert.Equal("/Default.aspx", b.Location);
            Assign(b, area, taker, false, true);

            Assert.True(Has("dbo.ZalneLix_MPUS_X_PortalAssigned WHERE SharedAreaId = @p0 AND PortalId = @p1 AND SharePortalUser = 1 AND ShareSAUser = 0", area, giver));
            Assert.True(Has("dbo.ZalneLix_MPUS_X_PortalAssigned WHERE SharedAreaId = @p0 AND PortalId = @p1 AND SharePortalUser = 0 AND ShareSAUser = 1", area, taker));
            // The giver shares its users and the taker takes the area's users, so the giver's user
            // "…gu" now also belongs to the taker portal.
            Assert.True(Has("dbo.UserPortals up JOIN dbo.Users u ON u.UserID = up.UserId WHERE u.Username = @p0 AND up.PortalId = @p1", t + "gu", taker));
        }

        [Fact]
        public void PortalSharingWizardOffersOnlyTheOtherAreasAndCancelChangesNothing()
        {
            int portal = Portal(t + "p"), inArea = Area(t + "in"), other = Area(t + "out");
            Site.Sql("INSERT INTO dbo.ZalneLix_MPUS_X_PortalAssigned VALUES (@p0, @p1, 1, 0)", inArea, portal);

            string page = Wizard(b, portal);
            // The wizard's drop-down offers the area the portal is not in and leaves out the one
            // it already belongs to.
            Assert.Contains("<option value=\"" + other + "\">", page);
            Assert.DoesNotContain("<option value=\"" + inArea + "\">", page);

            // Cancel, even with an area chosen, redirects and writes no assignment.
            b.Post(("Module$_ddlSharedAreas", other.ToString()), ("__EVENTTARGET", "Module$_cmdCancel"));
            Assert.Equal("/Default.aspx", b.Location);
            Assert.False(Has("dbo.ZalneLix_MPUS_X_PortalAssigned WHERE SharedAreaId = @p0", other));
        }

        [Fact]
        public void PortalSharingShowsAPortalAndRemovesItsAreas()
        {
            int area = Area(t + "a"), giver = Portal(t + "g"), taker = Portal(t + "t");
            Assign(b, area, giver, true, false);
            Assign(b, area, taker, false, true);

            // Selecting the taker shows its details. Its user count is 2: its own user plus the
            // giver's shared one.
            string part = Callback(b, PS + "_psCallback", "PID" + taker);
            Assert.Contains("lbPortalID\">" + taker + "</span>", part);
            Assert.Contains("lbPortalName\">" + t + "t</span>", part);
            Assert.Contains("lbPortalUsers\">2</span>", part);
            // For the taker the flags read 0 and 1: it does not share its users, but it does get
            // the area's users.
            Assert.Contains(t + "a (shares its users: 0, gets the area's users: 1)", part);

            b.Get("/");
            // The delete button on the row of the taker's only listed area. Removing the area also
            // takes the giver's user away from the taker.
            b.Post(("__EVENTTARGET", PS + "dlSAlist$ctl01$btnSharedAreaDelete"));
            Assert.False(Has("dbo.ZalneLix_MPUS_X_PortalAssigned WHERE PortalId = @p0", taker));
            Assert.False(Has("dbo.UserPortals WHERE PortalId = @p0 AND UserId = (SELECT UserID FROM dbo.Users WHERE Username = @p1)", taker, t + "gu"));

            // The tree route: select the giver, then send the DELETE callback with the area id to
            // take the giver out of that area.
            Callback(b, PS + "_psCallback", "PID" + giver);
            Callback(b, PS + "_psCallback", "DELETE" + area);
            Assert.False(Has("dbo.ZalneLix_MPUS_X_PortalAssigned WHERE PortalId = @p0", giver));
        }

        [Fact]
        public void SAPortalEditShowsAPortalsRolesAsTheyAreShared()
        {
            int area = Area(t + "a"), portal = Portal(t + "p");
            // The role that Portal created for this portal, named "…pEditors".
            int role = (int)Site.Sql("SELECT RoleID FROM dbo.Roles WHERE RoleName = @p0", t + "pEditors");
            Assign(b, area, portal, true, false);
            // The role checkbox's markup from its onclick onward; the attributes before it show
            // whether the role is shared.
            string box = " onclick=\"caCallBack('Module__ctlSharedAreas__ctlSAPortalEdit__psCallbackCheckboxes', 'ROLE" + role + "')\"";

            // Selects the portal's node under the area node (area * -10). With no SharedRoles row
            // yet, the box is disabled and unchecked.
            Assert.Contains("<input type=\"checkbox\" disabled=\"disabled\"" + box, Callback(b, SA + "_saCallback", "SA_ID" + portal + ";PARENT" + area * -10));
            Site.Sql("INSERT INTO dbo.ZalneLix_MPUS_X_SharedRoles (PortalId, RoleId, SharedAreaId) VALUES (@p0, @p1, @p2)", portal, role, area);
            // Once the SharedRoles row exists, the same node shows the box checked.
            Assert.Contains("<input type=\"checkbox\" checked=\"checked\" disabled=\"disabled\"" + box, Callback(b, SA + "_saCallback", "SA_ID" + portal + ";PARENT" + area * -10));

            // Running the checkbox's own callback answers with an empty body and status OK.
            Assert.Equal("", Callback(b, SA + "_ctlSAPortalEdit$_psCallbackCheckboxes", "ROLE" + role));
            Assert.Equal(HttpStatusCode.OK, b.Status);
        }

        [Fact]
        public void SAPortalAliasFlipsWhetherAnAliasIsShared()
        {
            int area = Area(t + "a"), portal = Portal(t + "p");
            Site.Sql("INSERT INTO dbo.ZalneLix_MPUS_X_PortalAssigned VALUES (@p0, @p1, 1, 0)", area, portal);
            // Portal created exactly one alias for this portal, so this query finds it.
            int alias = (int)Site.Sql("SELECT PortalAliasID FROM dbo.PortalAlias WHERE PortalID = @p0", portal);
            // Alias nodes use the id alias * -700 with the portal as parent; alias 12, for
            // example, gives -8400.
            string node = "data-value=\"" + alias * -700 + "\" data-parent=\"" + portal + "\"><input type=\"checkbox\"";

            // With no module row for the alias yet, the page shows it as shared (checked).
            Assert.Contains(node + " checked=\"checked\" /> " + t + "p.example", b.Get("/"));
            // The tree callback flips the alias: the answer shows it unchecked, and the module
            // stores it as not shared.
            Assert.Contains(node + " /> " + t + "p.example", Callback(b, "Module$_ctlSAPortalAlias$_pagesCallback", "TREENODE_ID" + alias * -700));
            Assert.True(Has("dbo.ZalneLix_MPUS_X_PortalAlias WHERE PortalAliasID = @p0 AND NOT IsAliasShared", alias));
        }

        [Fact]
        public void GlobalsTurnMPUSOnInEitherModeAndOff()
        {
            try
            {
                EnableMPUS(b);
                string config = File.ReadAllText(SiteConfig);
                // Standard mode puts the MPUSX module into web.config and takes out DNNMembership,
                // and the backup box leaves web.config.resx behind.
                Assert.Contains("<add name=\"MPUSX\" type=\"ZalneLix.MPUS.X.HttpModule.Module,ZalneLix.MPUS-X.HttpModule\"", config);
                Assert.DoesNotContain("name=\"DNNMembership\"", config);
                Assert.True(File.Exists(Path.Combine(Site.Root, "example/site/DesktopModules/ZalneLix.MPUS-Xtreme/Config/web.config.resx")));
                Assert.Contains("value=\"MPUS is on: turn it off\"", b.Page);

                // Posted from the restarted page that EnableMPUS left in the browser; the switch
                // rewrites the module type to the SSO one.
                b.Post((G + "_btnSwitchSSOStandard", "x"));
                Assert.Contains("<add name=\"MPUSX\" type=\"ZalneLix.MPUS.X.HttpModule.SSO.Module", File.ReadAllText(SiteConfig));
                Assert.Contains("value=\"SSO mode: switch to Standard\"", Restarted(b));

                // A second press of the enable button turns MPUS off and removes the module entry.
                b.Post((G + "_cmdEnableMPUS", "x"));
                Assert.DoesNotContain("name=\"MPUSX\"", File.ReadAllText(SiteConfig));
                Assert.Contains("value=\"MPUS is off: turn it on\"", Restarted(b));
            }
            finally
            {
                // Runs even after a failed assertion, so later tests start from the original
                // config.
                RestoreWebConfig(b);
            }
        }

        [Fact]
        public void GlobalsSwitchTheLinkClickHandlerAndProfileListSharingOnlyWhileMPUSIsOn()
        {
            string before = File.ReadAllText(SiteConfig);
            b.Get("/");
            // While MPUS is off, both buttons only answer with a warning.
            b.Post((G + "_btnEnableDisableLinkClickHandler", "x"));
            Assert.Contains("lblEnableDisableLinkClickWarning\">Enable MPUS first.", b.Page);
            b.Post((G + "_btnEnableDisableProfileListSharing", "x"));
            Assert.Contains("lblEnableDisableProfileListSharingWarning\">Enable MPUS first.", b.Page);
            // The refused clicks leave web.config unchanged and the profile triggers enabled.
            Assert.Equal(before, File.ReadAllText(SiteConfig));
            Assert.False((bool)Site.Sql("SELECT dbo.ZalneLix_MPUS_X_Profiles_Triggers_Disabled()"));

            try
            {
                EnableMPUS(b);
                // With MPUS on, the first click disables the profile triggers and the second
                // enables them again.
                b.Post((G + "_btnEnableDisableProfileListSharing", "x"));
                Assert.Contains("value=\"Profile list sharing is off: turn it on\"", b.Page);
                Assert.True((bool)Site.Sql("SELECT dbo.ZalneLix_MPUS_X_Profiles_Triggers_Disabled()"));
                b.Post((G + "_btnEnableDisableProfileListSharing", "x"));
                Assert.False((bool)Site.Sql("SELECT dbo.ZalneLix_MPUS_X_Profiles_Triggers_Disabled()"));

                // Turning the link-click handler on adds a LinkClick.aspx handler to web.config,
                // which restarts the site.
                b.Post((G + "_btnEnableDisableLinkClickHandler", "x"));
                Assert.Contains("path=\"LinkClick.aspx\" type=\"ZalneLix.MPUS.X.ProfileProvider.FileServerHandler", File.ReadAllText(SiteConfig));
                Assert.Contains("value=\"The MPUS link-click handler is on: turn it off\"", Restarted(b));
            }
            finally
            {
                // Calls the DisableEnable function only while the triggers still report disabled,
                // as they would after a failure between the two clicks above.
                if ((bool)Site.Sql("SELECT dbo.ZalneLix_MPUS_X_Profiles_Triggers_Disabled()"))
                    Site.Sql("SELECT dbo.ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable()");
                RestoreWebConfig(b);
            }
        }
    }
}
