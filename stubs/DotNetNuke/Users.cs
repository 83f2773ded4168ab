// Stand-in for the DotNetNuke host (DNN cannot be had here): users, membership and profiles,
// read from and written to the host tables. A user belongs to the portals dbo.UserPortals links
// them to; a superuser belongs to every portal.
using System;
using System.Collections;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using DotNetNuke.Data;
using DotNetNuke.Entities.Portals;

namespace DotNetNuke.Entities.Users
{
    public enum UserLoginStatus
    {
        LOGIN_FAILURE = 0,
        LOGIN_SUCCESS = 1,
        LOGIN_SUPERUSER = 2
    }

    public enum UserValidStatus
    {
        VALID = 0,
        UPDATEPROFILE = 4
    }

    public interface IUserController
    {
        UserInfo GetCurrentUserInfo();
    }

    public class UserController : IUserController
    {
        private const string UserSql = "SELECT u.*, coalesce(up.Authorised, true) AS Authorised FROM dbo.Users u " +
            "LEFT JOIN dbo.UserPortals up ON up.UserId = u.UserID AND up.PortalId = @p0 WHERE (up.UserId IS NOT NULL OR u.IsSuperUser)";

        private static UserInfo FillUser(DataRow row, int portalId)
        {
            var user = new UserInfo
            {
                UserID = (int)row["UserID"],
                PortalID = portalId,
                Username = (string)row["Username"],
                FirstName = (string)row["FirstName"],
                LastName = (string)row["LastName"],
                DisplayName = (string)row["DisplayName"],
                Email = (string)row["Email"],
                IsSuperUser = (bool)row["IsSuperUser"]
            };
            user.Membership.Approved = (bool)row["Authorised"];
            user.Membership.UpdatePassword = (bool)row["UpdatePassword"];
            user.Membership.CreatedDate = (DateTime)row["CreatedDate"];
            return user;
        }

        internal static UserInfo FindUser(int portalId, string where, params object[] args)
        {
            ArrayList users = FindUsers(portalId, where, args);
            return users.Count == 0 ? null : (UserInfo)users[0];
        }

        internal static ArrayList FindUsers(int portalId, string where, params object[] args)
        {
            var users = new ArrayList();
            var values = new object[args.Length + 1];
            values[0] = portalId;
            args.CopyTo(values, 1);
            foreach (DataRow row in HostData.Table(UserSql + where + " ORDER BY u.UserID", values).Rows)
                users.Add(FillUser(row, portalId));
            return users;
        }

        /// <summary>The portal's own users (superusers are not listed).</summary>
        public static ArrayList GetUsers(int portalId)
        {
            return FindUsers(portalId, " AND up.UserId IS NOT NULL");
        }

        public static UserInfo GetUser(int portalId, int userId, bool isHydrated)
        {
            return FindUser(portalId, " AND u.UserID = @p1", userId);
        }

        public UserInfo GetUser(int portalId, int userId)
        {
            return GetUser(portalId, userId, false);
        }

        public UserInfo GetUserByUsername(int portalId, string username)
        {
            return GetUserByName(portalId, username);
        }

        public static UserInfo GetUserByName(int portalId, string username)
        {
            return FindUser(portalId, " AND u.Username = @p1", username);
        }

        /// <summary>
        /// The user the request runs as: the one put in the request's items, else the signed-in
        /// user of the current portal, else an anonymous user (UserID -1).
        /// </summary>
        public static UserInfo GetCurrentUserInfo()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return new UserInfo();
            var user = context.Items["UserInfo"] as UserInfo;
            if (user == null)
            {
                PortalSettings settings = new PortalController().GetCurrentPortalSettings();
                if (context.Request.IsAuthenticated && settings != null)
                    user = GetUserByName(settings.PortalId, context.User.Identity.Name);
                if (user == null)
                    return new UserInfo();
                context.Items["UserInfo"] = user;
            }
            return user;
        }

        UserInfo IUserController.GetCurrentUserInfo()
        {
            return GetCurrentUserInfo();
        }

        /// <summary>Signs the user in: the forms-authentication cookie of this host.</summary>
        public static void UserLogin(int portalId, UserInfo user, string portalName, string ip, bool createPersistentCookie)
        {
            FormsAuthentication.SetAuthCookie(user.Username, createPersistentCookie);
        }

        /// <summary>
        /// Every user comes back VALID in this stub, so UPDATEPROFILE is never returned; DNN's own
        /// check can also report a user who must change a password or update a profile.
        /// </summary>
        public static UserValidStatus ValidateUser(UserInfo objUser, int portalId, bool ignoreExpiring)
        {
            return UserValidStatus.VALID;
        }
    }

    public class UserInfo
    {
        public int UserID { get; set; } = -1;
        public int PortalID { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public int AffiliateID { get; set; } = -1;
        public bool IsSuperUser { get; set; }
        public UserMembership Membership { get; } = new UserMembership();
        public UserProfile Profile { get; } = new UserProfile();
    }

    public class UserMembership
    {
        public bool Approved { get; set; }
        public bool UpdatePassword { get; set; }
        public bool LockedOut { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastActivityDate { get; set; }
        public DateTime LastLockoutDate { get; set; }
        public DateTime LastLoginDate { get; set; }
        public DateTime LastPasswordChangeDate { get; set; }
        public string PasswordQuestion { get; set; }
    }

    public class UserProfile
    {
    }
}

namespace DotNetNuke.Entities.Profile
{
    using DotNetNuke.Entities.Users;

    public static class ProfileController
    {
        /// <summary>The host stand-in requires no profile property, so every profile is valid.</summary>
        public static bool ValidateProfile(int portalId, UserProfile objProfile)
        {
            return true;
        }
    }
}

namespace DotNetNuke.Security.Membership
{
    using DotNetNuke.Entities.Users;

    public class MembershipProvider
    {
        /// <summary>
        /// Returns a new provider on each call, whereas DNN returns its one configured provider;
        /// this stub keeps no state, so any instance serves.
        /// </summary>
        public static MembershipProvider Instance()
        {
            return new MembershipProvider();
        }

        public UserInfo GetUser(int portalId, int userId)
        {
            return UserController.GetUser(portalId, userId, false);
        }

        public UserInfo GetUser(int portalId, int userId, bool isHydrated)
        {
            return UserController.GetUser(portalId, userId, isHydrated);
        }

        public UserInfo GetUserByUserName(int portalId, string username)
        {
            return UserController.GetUserByName(portalId, username);
        }

        public UserInfo GetUserByUserName(int portalId, string username, bool isHydrated)
        {
            return UserController.GetUserByName(portalId, username);
        }

        /// <summary>
        /// Checks the password of a user of the portal (or a superuser): the user on success,
        /// else null with LOGIN_FAILURE.
        /// </summary>
        public UserInfo UserLogin(int portalId, string username, string password, string verificationCode, ref UserLoginStatus loginStatus)
        {
            loginStatus = UserLoginStatus.LOGIN_FAILURE;
            string hash;
            // The password is matched as the lower-case hex SHA-256 of its UTF-8 bytes against the
            // Password column, and neither verificationCode nor lock-out is looked at, whereas DNN
            // checks the password through its membership provider and can report a locked-out
            // user.
            using (var sha = SHA256.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", "").ToLowerInvariant();
            UserInfo user = UserController.FindUser(portalId, " AND u.Username = @p1 AND u.Password = @p2", username, hash);
            if (user == null || !user.Membership.Approved)
                return null;
            loginStatus = user.IsSuperUser ? UserLoginStatus.LOGIN_SUPERUSER : UserLoginStatus.LOGIN_SUCCESS;
            return user;
        }
    }
}

namespace DotNetNuke.Security.Membership.Data
{
    using DotNetNuke.Data;

    /// <summary>The host's own data calls the module makes.</summary>
    public class DataProvider
    {
        public static DataProvider Instance()
        {
            return new DataProvider();
        }

        /// <summary>Role group -1 is no group.</summary>
        private static object Group(int roleGroupId)
        {
            return roleGroupId == -1 ? null : (object)roleGroupId;
        }

        public int AddRole(int portalId, int roleGroupId, string roleName, string description, float serviceFee, string billingPeriod, string billingFrequency, float trialFee, int trialPeriod, string trialFrequency, bool isPublic, bool autoAssignment, string rsvpCode, string iconFile, int createdByUserID, int status, int securityMode)
        {
            return (int)HostData.Scalar("INSERT INTO dbo.Roles (PortalID, RoleGroupID, RoleName, Description, ServiceFee, BillingPeriod, BillingFrequency, TrialFee, TrialPeriod, TrialFrequency, " +
                "IsPublic, AutoAssignment, RSVPCode, IconFile, CreatedByUserID, Status, SecurityMode) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16) RETURNING RoleID",
                portalId, Group(roleGroupId), roleName, description ?? "", serviceFee, int.Parse(billingPeriod), billingFrequency ?? "N", trialFee, trialPeriod, trialFrequency ?? "N",
                isPublic, autoAssignment, rsvpCode ?? "", iconFile ?? "", createdByUserID, status, securityMode);
        }

        public void UpdateRole(int roleId, int roleGroupId, string description, float serviceFee, string billingPeriod, string billingFrequency, float trialFee, int trialPeriod, string trialFrequency, bool isPublic, bool autoAssignment, string rsvpCode, string iconFile, int lastModifiedByUserID, int status, int securityMode)
        {
            HostData.Scalar("UPDATE dbo.Roles SET RoleGroupID = @p1, Description = @p2, ServiceFee = @p3, BillingPeriod = @p4, BillingFrequency = @p5, TrialFee = @p6, TrialPeriod = @p7, " +
                "TrialFrequency = @p8, IsPublic = @p9, AutoAssignment = @p10, RSVPCode = @p11, IconFile = @p12, Status = @p13, SecurityMode = @p14 WHERE RoleID = @p0",
                roleId, Group(roleGroupId), description ?? "", serviceFee, int.Parse(billingPeriod), billingFrequency ?? "N", trialFee, trialPeriod, trialFrequency ?? "N",
                isPublic, autoAssignment, rsvpCode ?? "", iconFile ?? "", status, securityMode);
        }

        public int AddRoleGroup(int portalId, string groupName, string description, int createdByUserID)
        {
            return (int)HostData.Scalar("INSERT INTO dbo.RoleGroups (PortalID, RoleGroupName, Description) VALUES (@p0, @p1, @p2) RETURNING RoleGroupID", portalId, groupName, description ?? "");
        }

        public int GetUserCountByPortal(int portalId)
        {
            return Convert.ToInt32(HostData.Scalar("SELECT count(*) FROM dbo.UserPortals WHERE PortalId = @p0", portalId));
        }
    }
}
