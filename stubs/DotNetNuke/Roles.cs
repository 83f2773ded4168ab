// Stand-in for the DotNetNuke host (DNN cannot be had here): roles, role groups and memberships,
// read from and written to the host tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Data;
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
        private const string UserRoleSql = "SELECT ur.*, r.PortalID, r.RoleName FROM dbo.UserRoles ur JOIN dbo.Roles r ON r.RoleID = ur.RoleID WHERE r.PortalID = @p0";

        /// <summary>
        /// Returns a new provider on each call, whereas DNN returns its one configured provider;
        /// this stub keeps no state between calls, so callers see no difference.
        /// </summary>
        public static RoleProvider Instance()
        {
            return new RoleProvider();
        }

        private static ArrayList Roles(string where, params object[] args)
        {
            var roles = new ArrayList();
            foreach (DataRow row in HostData.Table("SELECT * FROM dbo.Roles WHERE " + where + " ORDER BY RoleID", args).Rows)
            {
                roles.Add(new RoleInfo
                {
                    RoleID = (int)row["RoleID"],
                    PortalID = (int)row["PortalID"],
                    RoleGroupID = row["RoleGroupID"] == DBNull.Value ? -1 : (int)row["RoleGroupID"],
                    RoleName = (string)row["RoleName"],
                    Description = (string)row["Description"],
                    ServiceFee = (float)row["ServiceFee"],
                    BillingPeriod = (int)row["BillingPeriod"],
                    BillingFrequency = (string)row["BillingFrequency"],
                    TrialFee = (float)row["TrialFee"],
                    TrialPeriod = (int)row["TrialPeriod"],
                    TrialFrequency = (string)row["TrialFrequency"],
                    IsPublic = (bool)row["IsPublic"],
                    AutoAssignment = (bool)row["AutoAssignment"],
                    RSVPCode = (string)row["RSVPCode"],
                    IconFile = (string)row["IconFile"],
                    Status = (RoleStatus)(int)row["Status"],
                    SecurityMode = (SecurityMode)(int)row["SecurityMode"]
                });
            }
            return roles;
        }

        private static RoleInfo Role(string where, params object[] args)
        {
            ArrayList roles = Roles(where, args);
            return roles.Count == 0 ? null : (RoleInfo)roles[0];
        }

        private static ArrayList Groups(string where, params object[] args)
        {
            var groups = new ArrayList();
            foreach (DataRow row in HostData.Table("SELECT * FROM dbo.RoleGroups WHERE " + where + " ORDER BY RoleGroupID", args).Rows)
                groups.Add(new RoleGroupInfo { RoleGroupID = (int)row["RoleGroupID"], PortalID = (int)row["PortalID"], RoleGroupName = (string)row["RoleGroupName"], Description = (string)row["Description"] });
            return groups;
        }

        internal static ArrayList UserRoles(string where, params object[] args)
        {
            var userRoles = new ArrayList();
            foreach (DataRow row in HostData.Table(UserRoleSql + where + " ORDER BY ur.UserRoleID", args).Rows)
            {
                userRoles.Add(new UserRoleInfo
                {
                    UserRoleID = (int)row["UserRoleID"],
                    UserID = (int)row["UserID"],
                    RoleID = (int)row["RoleID"],
                    PortalID = (int)row["PortalID"],
                    RoleName = (string)row["RoleName"],
                    EffectiveDate = row["EffectiveDate"] == DBNull.Value ? Null.NullDate : (DateTime)row["EffectiveDate"],
                    ExpiryDate = row["ExpiryDate"] == DBNull.Value ? Null.NullDate : (DateTime)row["ExpiryDate"],
                    Status = (RoleStatus)(int)row["Status"]
                });
            }
            return userRoles;
        }

        public RoleInfo GetRole(int portalId, int roleId)
        {
            return Role("PortalID = @p0 AND RoleID = @p1", portalId, roleId);
        }

        public RoleInfo GetRole(int portalId, string roleName)
        {
            return Role("PortalID = @p0 AND RoleName = @p1", portalId, roleName);
        }

        public ArrayList GetRoles(int portalId)
        {
            return Roles("PortalID = @p0", portalId);
        }

        /// <summary>Group -1 gives the roles in no group.</summary>
        public ArrayList GetRolesByGroup(int portalId, int roleGroupId)
        {
            return Roles("PortalID = @p0 AND coalesce(RoleGroupID, -1) = @p1", portalId, roleGroupId);
        }

        public void UpdateRole(RoleInfo role)
        {
            Membership.Data.DataProvider.Instance().UpdateRole(role.RoleID, role.RoleGroupID, role.Description, role.ServiceFee, role.BillingPeriod.ToString(), role.BillingFrequency,
                role.TrialFee, role.TrialPeriod, role.TrialFrequency, role.IsPublic, role.AutoAssignment, role.RSVPCode, role.IconFile, -1, (int)role.Status, (int)role.SecurityMode);
        }

        /// <summary>The role goes with its memberships.</summary>
        public void DeleteRole(int portalId, ref RoleInfo role)
        {
            HostData.Scalar("DELETE FROM dbo.Roles WHERE PortalID = @p0 AND RoleID = @p1", portalId, role.RoleID);
        }

        public string[] GetRoleNames(int portalId, int userId)
        {
            ArrayList userRoles = UserRoles(" AND ur.UserID = @p1", portalId, userId);
            var names = new string[userRoles.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = ((UserRoleInfo)userRoles[i]).RoleName;
            return names;
        }

        public ArrayList GetUsersByRoleName(int portalId, string roleName)
        {
            return UserController.FindUsers(portalId, " AND u.UserID IN (SELECT ur.UserID FROM dbo.UserRoles ur JOIN dbo.Roles r ON r.RoleID = ur.RoleID WHERE r.PortalID = @p0 AND r.RoleName = @p1)", roleName);
        }

        public UserRoleInfo GetUserRole(int portalId, int userId, int roleId)
        {
            ArrayList userRoles = UserRoles(" AND ur.UserID = @p1 AND ur.RoleID = @p2", portalId, userId, roleId);
            return userRoles.Count == 0 ? null : (UserRoleInfo)userRoles[0];
        }

        public void AddUserToRole(int portalId, UserInfo user, UserRoleInfo userRole)
        {
            HostData.Scalar("INSERT INTO dbo.UserRoles (UserID, RoleID, EffectiveDate, ExpiryDate, Status) VALUES (@p0, @p1, @p2, @p3, @p4) " +
                "ON CONFLICT (UserID, RoleID) DO UPDATE SET EffectiveDate = @p2, ExpiryDate = @p3, Status = @p4",
                user.UserID, userRole.RoleID, HostData.Value(userRole.EffectiveDate), HostData.Value(userRole.ExpiryDate), (int)userRole.Status);
        }

        public void UpdateUserRole(UserRoleInfo userRole)
        {
            HostData.Scalar("UPDATE dbo.UserRoles SET EffectiveDate = @p2, ExpiryDate = @p3, Status = @p4 WHERE UserID = @p0 AND RoleID = @p1",
                userRole.UserID, userRole.RoleID, HostData.Value(userRole.EffectiveDate), HostData.Value(userRole.ExpiryDate), (int)userRole.Status);
        }

        public void RemoveUserFromRole(int portalId, UserInfo user, UserRoleInfo userRole)
        {
            HostData.Scalar("DELETE FROM dbo.UserRoles WHERE UserID = @p0 AND RoleID = @p1", user.UserID, userRole.RoleID);
        }

        public RoleGroupInfo GetRoleGroup(int portalId, int roleGroupId)
        {
            ArrayList groups = Groups("PortalID = @p0 AND RoleGroupID = @p1", portalId, roleGroupId);
            return groups.Count == 0 ? null : (RoleGroupInfo)groups[0];
        }

        public ArrayList GetRoleGroups(int portalId)
        {
            return Groups("PortalID = @p0", portalId);
        }

        /// <summary>Its roles stay, in no group.</summary>
        public void DeleteRoleGroup(RoleGroupInfo roleGroup)
        {
            HostData.Scalar("DELETE FROM dbo.RoleGroups WHERE RoleGroupID = @p0", roleGroup.RoleGroupID);
        }
    }

    public class RoleController
    {
        public RoleInfo GetRoleById(int portalId, int roleId)
        {
            return RoleProvider.Instance().GetRole(portalId, roleId);
        }

        public IList<RoleInfo> GetRoles(int portalId)
        {
            var roles = new List<RoleInfo>();
            foreach (RoleInfo role in RoleProvider.Instance().GetRoles(portalId))
                roles.Add(role);
            return roles;
        }

        public string[] GetRolesByUser(int userId, int portalId)
        {
            return RoleProvider.Instance().GetRoleNames(portalId, userId);
        }

        public ArrayList GetUserRoles(int portalId, int userId)
        {
            return RoleProvider.UserRoles(" AND ur.UserID = @p1", portalId, userId);
        }

        public static ArrayList GetRoleGroups(int portalId)
        {
            return RoleProvider.Instance().GetRoleGroups(portalId);
        }
    }
}

namespace DotNetNuke.Security.Permissions
{
    public class ModulePermissionController
    {
    }
}
