// Stand-in for the DotNetNuke host (DNN cannot be had here): users, membership and profiles.
using System;
using System.Collections;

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
        public static ArrayList GetUsers(int portalId)
        {
            throw new NotImplementedException();
        }

        public static UserInfo GetUser(int portalId, int userId, bool isHydrated)
        {
            throw new NotImplementedException();
        }

        public UserInfo GetUser(int portalId, int userId)
        {
            throw new NotImplementedException();
        }

        public UserInfo GetUserByUsername(int portalId, string username)
        {
            throw new NotImplementedException();
        }

        public static UserInfo GetUserByName(int portalId, string username)
        {
            throw new NotImplementedException();
        }

        public static UserInfo GetCurrentUserInfo()
        {
            throw new NotImplementedException();
        }

        UserInfo IUserController.GetCurrentUserInfo()
        {
            return GetCurrentUserInfo();
        }

        public static void UserLogin(int portalId, UserInfo user, string portalName, string ip, bool createPersistentCookie)
        {
            throw new NotImplementedException();
        }

        public static UserValidStatus ValidateUser(UserInfo objUser, int portalId, bool ignoreExpiring)
        {
            throw new NotImplementedException();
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
        public static bool ValidateProfile(int portalId, UserProfile objProfile)
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.Security.Membership
{
    using DotNetNuke.Entities.Users;

    public class MembershipProvider
    {
        public static MembershipProvider Instance()
        {
            return new MembershipProvider();
        }

        public UserInfo GetUser(int portalId, int userId)
        {
            throw new NotImplementedException();
        }

        public UserInfo GetUser(int portalId, int userId, bool isHydrated)
        {
            throw new NotImplementedException();
        }

        public UserInfo GetUserByUserName(int portalId, string username)
        {
            throw new NotImplementedException();
        }

        public UserInfo GetUserByUserName(int portalId, string username, bool isHydrated)
        {
            throw new NotImplementedException();
        }

        public UserInfo UserLogin(int portalId, string username, string password, string verificationCode, ref UserLoginStatus loginStatus)
        {
            throw new NotImplementedException();
        }
    }
}

namespace DotNetNuke.Security.Membership.Data
{
    public class DataProvider
    {
        public static DataProvider Instance()
        {
            return new DataProvider();
        }

        public int AddRole(int portalId, int roleGroupId, string roleName, string description, float serviceFee, string billingPeriod, string billingFrequency, float trialFee, int trialPeriod, string trialFrequency, bool isPublic, bool autoAssignment, string rsvpCode, string iconFile, int createdByUserID, int status, int securityMode)
        {
            throw new NotImplementedException();
        }

        public void UpdateRole(int roleId, int roleGroupId, string description, float serviceFee, string billingPeriod, string billingFrequency, float trialFee, int trialPeriod, string trialFrequency, bool isPublic, bool autoAssignment, string rsvpCode, string iconFile, int lastModifiedByUserID, int status, int securityMode)
        {
            throw new NotImplementedException();
        }

        public int AddRoleGroup(int portalId, string groupName, string description, int createdByUserID)
        {
            throw new NotImplementedException();
        }

        public int GetUserCountByPortal(int portalId)
        {
            throw new NotImplementedException();
        }
    }
}
