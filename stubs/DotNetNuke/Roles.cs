// Stand-in for the DotNetNuke host (DNN cannot be had here): roles, role groups, memberships.
using System;
using System.Collections;
using System.Collections.Generic;
using DotNetNuke.Entities.Users;

namespace DotNetNuke.Security.Roles
{
    public enum RoleStatus
    {
        Pending = -1,
        Disabled = 0,
        Approved = 1
    }

    public enum SecurityMode
    {
        SecurityRole = 0,
        SocialGroup = 1,
        Both = 2
    }

    public class RoleInfo
    {
        public int RoleID { get; set; } = -1;
        public int PortalID { get; set; }
        public int RoleGroupID { get; set; } = -1;
        public string RoleName { get; set; }
        public string Description { get; set; }
        public float ServiceFee { get; set; }
        public int BillingPeriod { get; set; }
        public string BillingFrequency { get; set; }
        public float TrialFee { get; set; }
        public int TrialPeriod { get; set; }
        public string TrialFrequency { get; set; }
        public bool IsPublic { get; set; }
        public bool AutoAssignment { get; set; }
        public string RSVPCode { get; set; }
        public string IconFile { get; set; }
        public RoleStatus Status { get; set; } = RoleStatus.Approved;
        public SecurityMode SecurityMode { get; set; }
    }

    public class RoleGroupInfo
    {
        public int RoleGroupID { get; set; } = -1;
        public int PortalID { get; set; }
        public string RoleGroupName { get; set; }
        public string Description { get; set; }
    }

    public class UserRoleInfo
    {
        public int UserRoleID { get; set; }
        public int UserID { get; set; }
        public int RoleID { get; set; }
        public int PortalID { get; set; }
        public string RoleName { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public RoleStatus Status { get; set; } = RoleStatus.Approved;
    }

    public class RoleProvider
    {
        public static RoleProvider Instance()
        {
            return new RoleProvider();
        }

        public RoleInfo GetRole(int portalId, int roleId) { throw new NotImplementedException(); }
        public RoleInfo GetRole(int portalId, string roleName) { throw new NotImplementedException(); }
        public ArrayList GetRoles(int portalId) { throw new NotImplementedException(); }
        public ArrayList GetRolesByGroup(int portalId, int roleGroupId) { throw new NotImplementedException(); }
        public void UpdateRole(RoleInfo role) { throw new NotImplementedException(); }
        public void DeleteRole(int portalId, ref RoleInfo role) { throw new NotImplementedException(); }
        public string[] GetRoleNames(int portalId, int userId) { throw new NotImplementedException(); }
        public ArrayList GetUsersByRoleName(int portalId, string roleName) { throw new NotImplementedException(); }
        public UserRoleInfo GetUserRole(int portalId, int userId, int roleId) { throw new NotImplementedException(); }
        public void AddUserToRole(int portalId, UserInfo user, UserRoleInfo userRole) { throw new NotImplementedException(); }
        public void UpdateUserRole(UserRoleInfo userRole) { throw new NotImplementedException(); }
        public void RemoveUserFromRole(int portalId, UserInfo user, UserRoleInfo userRole) { throw new NotImplementedException(); }
        public RoleGroupInfo GetRoleGroup(int portalId, int roleGroupId) { throw new NotImplementedException(); }
        public ArrayList GetRoleGroups(int portalId) { throw new NotImplementedException(); }
        public void DeleteRoleGroup(RoleGroupInfo roleGroup) { throw new NotImplementedException(); }
    }

    public class RoleController
    {
        public RoleInfo GetRoleById(int portalId, int roleId) { throw new NotImplementedException(); }
        public IList<RoleInfo> GetRoles(int portalId) { throw new NotImplementedException(); }
        public string[] GetRolesByUser(int userId, int portalId) { throw new NotImplementedException(); }
        public ArrayList GetUserRoles(int portalId, int userId) { throw new NotImplementedException(); }
        public static ArrayList GetRoleGroups(int portalId) { throw new NotImplementedException(); }
    }
}

namespace DotNetNuke.Security.Permissions
{
    public class ModulePermissionController
    {
    }
}
