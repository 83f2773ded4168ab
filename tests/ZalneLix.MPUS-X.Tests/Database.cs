using System;
using System.Diagnostics;
using System.IO;
using DotNetNuke.Common;
using DotNetNuke.Entities.Users;
using Xunit;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>
    /// A fresh database for the run (example/db.sh: the host's and the module's schemas and the
    /// example's seed), reached through the web.config of a temp folder set as the site's root;
    /// and the data the tests make and check, each test on portals of its own.
    /// </summary>
    public class Database
    {
        const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=mpusx_test;Username=mpusx;Password=mpusx";
        static int _tags;

        public Database()
        {
            using (Process db = Process.Start(new ProcessStartInfo("bash", "example/db.sh mpusx_test") { WorkingDirectory = Site.Root, UseShellExecute = false }))
            {
                db.WaitForExit();
                Assert.Equal(0, db.ExitCode);
            }
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "web.config"), @"<configuration>
  <connectionStrings><add name=""SiteSqlServer"" connectionString=""" + ConnectionString + @""" /></connectionStrings>
  <dotnetnuke>
    <data defaultProvider=""SqlDataProvider""><providers><add name=""SqlDataProvider"" type=""DotNetNuke.Data.SqlDataProvider, DotNetNuke.SqlDataProvider""
      connectionStringName=""SiteSqlServer"" providerPath="""" objectQualifier="""" databaseOwner=""dbo"" /></providers></data>
  </dotnetnuke>
</configuration>");
            Globals.ApplicationMapPath = dir;
        }

        /// <summary>The Engine, as the module reaches it.</summary>
        public static Engine.Engine E
        {
            get { return Engine.Engine.Instance(); }
        }

        /// <summary>A name no other test uses.</summary>
        public static string Tag()
        {
            return "t" + ++_tags;
        }

        public static object Scalar(string sql, params object[] args)
        {
            return Site.Sql("mpusx_test", sql, args);
        }

        public static bool Has(string from, params object[] args)
        {
            return Convert.ToInt32(Scalar("SELECT count(*) FROM " + from, args)) > 0;
        }

        /// <summary>
        /// A portal with the alias t.example, the users t+"a" and t+"b" (both in the auto-assigned
        /// role Registered Users, t+"a" also in t+"Editors" of the group t+"Staff") and the profile
        /// property t+"Phone".
        /// </summary>
        public static int Portal(string t)
        {
            int portal = (int)Scalar("INSERT INTO dbo.Portals (PortalName) VALUES (@p0) RETURNING PortalID", t);
            Scalar(@"INSERT INTO dbo.PortalAlias (PortalID, HTTPAlias) VALUES (@p1, @p0 || '.example');
                INSERT INTO dbo.Users (Username, Password) VALUES (@p0 || 'a', ''), (@p0 || 'b', '');
                INSERT INTO dbo.UserPortals (UserId, PortalId) SELECT UserID, @p1 FROM dbo.Users WHERE Username LIKE @p0 || '_';
                INSERT INTO dbo.RoleGroups (PortalID, RoleGroupName) VALUES (@p1, @p0 || 'Staff');
                INSERT INTO dbo.Roles (PortalID, RoleName, AutoAssignment, RoleGroupID) VALUES (@p1, 'Registered Users', true, NULL),
                    (@p1, @p0 || 'Editors', false, (SELECT RoleGroupID FROM dbo.RoleGroups WHERE PortalID = @p1));
                INSERT INTO dbo.UserRoles (UserID, RoleID) SELECT u.UserID, r.RoleID FROM dbo.Users u JOIN dbo.Roles r ON r.PortalID = @p1
                    WHERE u.Username = @p0 || 'a' OR u.Username LIKE @p0 || '_' AND r.AutoAssignment;
                INSERT INTO dbo.ProfilePropertyDefinition (PortalID, PropertyName) VALUES (@p1, @p0 || 'Phone');", t, portal);
            return portal;
        }

        /// <summary>A new user of the portal, as the host hands it on.</summary>
        public static UserInfo User(int portal, string name)
        {
            int user = (int)Scalar("INSERT INTO dbo.Users (Username, Password) VALUES (@p0, '') RETURNING UserID", name);
            Scalar("INSERT INTO dbo.UserPortals (UserId, PortalId) VALUES (@p0, @p1)", user, portal);
            return UserController.GetUser(portal, user, false);
        }

        /// <summary>A new shared area, made through the Engine.</summary>
        public static int Area(string name)
        {
            Engine.Engine.Instance().SharedAreaAdd(name, "");
            return (int)Scalar("SELECT SharedAreaId FROM dbo.ZalneLix_MPUS_X_SharedAreas WHERE Name = @p0", name);
        }

        public static int UserId(string name)
        {
            return (int)Scalar("SELECT UserID FROM dbo.Users WHERE Username = @p0", name);
        }

        public static int RoleId(int portal, string name)
        {
            return (int)Scalar("SELECT RoleID FROM dbo.Roles WHERE PortalID = @p0 AND RoleName = @p1", portal, name);
        }

        public static bool InPortal(string user, int portal)
        {
            return Has("dbo.UserPortals up JOIN dbo.Users u ON u.UserID = up.UserId WHERE u.Username = @p0 AND up.PortalId = @p1", user, portal);
        }

        public static bool InRole(string user, int portal, string role)
        {
            return Has("dbo.UserRoles ur JOIN dbo.Users u ON u.UserID = ur.UserID JOIN dbo.Roles r ON r.RoleID = ur.RoleID WHERE u.Username = @p0 AND r.PortalID = @p1 AND r.RoleName = @p2", user, portal, role);
        }

        public static bool HasRole(int portal, string role)
        {
            return Has("dbo.Roles WHERE PortalID = @p0 AND RoleName = @p1", portal, role);
        }

        public static bool HasProperty(int portal, string name)
        {
            return Has("dbo.ProfilePropertyDefinition WHERE PortalID = @p0 AND PropertyName = @p1", portal, name);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<Database>
    {
    }
}
