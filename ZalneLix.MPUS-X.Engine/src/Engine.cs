/*
 * Coordinates how portals joined into shared areas exchange users, roles, role groups, role
 * memberships and aliases, on top of the platform's portal, user and role APIs and a module
 * DataProvider that stores per-portal records. Before a portal is written into an area,
 * AssignedSharedAreaSet records the portal's own users, roles and groups as "Oryginal" records.
 * Later steps compare against these records by name to tell a portal's native items from copies
 * received from other portals, so removal can delete copies and keep native items. Each assignment
 * has two flags: SharePortalUser pushes this portal's items out to the area, and ShareSAUser pulls
 * the other portals' items in. AssignedSharedAreaRemove undoes both directions, and Instance()
 * hands out the single object.
 */
namespace ZalneLix.MPUS.X.Engine
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Runtime.CompilerServices;
    using DotNetNuke;
    using DotNetNuke.Common;
    using DotNetNuke.Common.Utilities;
    using DotNetNuke.Entities.Portals;
    using DotNetNuke.Entities.Users;
    using DotNetNuke.Framework.Providers;
    using DotNetNuke.Security.Membership;
    using DotNetNuke.Security.Membership.Data;
    using DotNetNuke.Security.Roles;
    using ZalneLix.MPUS.X.MPUSObject;


    public class Engine
    {

        /// <summary>
        /// Created once by the static constructor and returned by Instance(); the class declares no
        /// instance fields, so this one object carries no state of its own between calls.
        /// </summary>
        private static Engine _engine = null;
        /// <summary>
        /// These two are static, so each holds a single value per application domain that every
        /// caller of the class sees, not one value per request or per user.
        /// </summary>
        public static bool IsOpenIdLoginSuccess = false;
        public static UserInfo OpenIdUserInfo = null;

        /// <summary>
        /// The runtime runs a static constructor once, before the class is first used, so _engine
        /// is already set by the time any caller can reach Instance().
        /// </summary>
        static Engine()
        {
            _engine = new Engine();
        }

        public static Engine Instance()
        {
            return _engine;
        }

        /// <summary>
        /// Returns the provider's reader still open; the caller reads it and must close it, as
        /// CheckExistRole does after its scan.
        /// </summary>
        public IDataReader PortalList(string CultureCode)
        {

            return DataProvider.Instance().PortalList(CultureCode);
        }

        /// <summary>
        /// The remove call runs before the set call, so the portal's ShareRole, ShareGroup and
        /// ShareUserInRole values are written after whatever the provider held for PortalID has
        /// been removed.
        /// </summary>
        public void ChangePortalSetting(XPortalSettings xPortalSettings)
        {
            DataProvider.Instance().PortalSettingsRemove(xPortalSettings.PortalID);
            DataProvider.Instance().PortalSettingsSet(xPortalSettings.PortalID, xPortalSettings.ShareRole, xPortalSettings.ShareGroup, xPortalSettings.ShareUserInRole);
        }

        /// <summary>
        /// Loads every area assignment of the portal into a DataTable and answers from it. With
        /// sharedAreaId -1 the answer is whether the portal has any assignment at all; otherwise a
        /// row with that SharedAreaID must exist. Example: a portal assigned to areas 3 and 5 gives
        /// true for 5, false for 4 and true for -1.
        /// </summary>
        public bool PortalInSharedArea(int PortalID, int sharedAreaId)
        {
            IDataReader reader = this.AssignedSharedAreaGet(PortalID);
            DataTable ds = Globals.ConvertDataReaderToDataTable(reader);

            // -1 is the "any area" value; CreateUser and the final checks in
            // AssignedSharedAreaRemove pass it on purpose.
            if (sharedAreaId != -1)
            {
                foreach (DataRow row in ds.Rows)
                {
                    if (Convert.ToInt32(row["SharedAreaID"]) == sharedAreaId)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return ds.Rows.Count > 0;
            }

            
        }

        /// <summary>
        /// Looks up the portal stored for the user when their portal's users were recorded as
        /// originals. The first row's PortalID is returned, or -1 when no record exists;
        /// getAllUserRoles, getAllUserRolesArray and AutoAssignmentRole treat -1 as "no home portal
        /// recorded".
        /// </summary>
        public int GetOryginalPortalID(int UserID)
        {
            IDataReader reader = DataProvider.Instance().GetOryginalUserDataByID(UserID);
            if (reader.Read())
            {
                // Parsing the text form accepts any integer column type, where an unboxing cast
                // would need the column to be exactly Int32. The reader is closed on both branches
                // before returning.
                int orgPortalId = int.Parse(reader["PortalID"].ToString());
                reader.Close();
                return orgPortalId;
            }
            else
            {
                reader.Close();
                return -1;
            }
        }

        /// <summary>
        /// Same lookup as the overload above, keyed by user name instead of user ID, with the same
        /// -1 result when nothing is stored.
        /// </summary>
        public int GetOryginalPortalID(string userName)
        {
            IDataReader reader = DataProvider.Instance().GetOryginalUserData(userName);
            if (reader.Read())
            {
                int orgPortalId = int.Parse(reader["PortalID"].ToString());
                reader.Close();
                return orgPortalId;
            }
            else
            {
                reader.Close();
                return -1;
            }
        }

        /// <summary>
        /// Returns an open reader over the portal's sharing settings; getAllUserRoles and
        /// getAllUserRolesArray read one row from it and close it themselves.
        /// </summary>
        public IDataReader GetPortalSettings(int PortalID)
        {
            return DataProvider.Instance().PortalSettingsGet(PortalID);
        }

        /// <summary>
        /// Builds the shared aliases a user may move between. Super users get every portal from the
        /// platform's portal search; others get the portals the provider lists for their UserID.
        /// For each portal, only aliases whose extension record has IsAliasShared set are returned,
        /// in portal order and then alias order.
        /// </summary>
        public ArrayList GetAliasList(int UserID, bool SuperUser)
        {
            ArrayList PortalList = new ArrayList();

            if (SuperUser)
            {
                int total = 0;
                // "%" matches every portal name; page 0 with a page size of 100 returns at most
                // the first hundred portals, and total receives the full count.
                ArrayList portals  = PortalController.GetPortalsByName("%", 0, 100, ref total);

                foreach (PortalInfo portal in portals)
                {
                    PortalList.Add(portal.PortalID);
                }
            }
            else
            {
                // The reader is drained into PortalList and closed before any alias reader is
                // opened below.
                IDataReader reader = DataProvider.Instance().PortalListByUserID(UserID);
                while (reader.Read())
                {
                    int PortalID = int.Parse(reader["PortalID"].ToString());
                    PortalList.Add(PortalID);
                }
                reader.Close();
            }

            ZalneLix_MPUS_X_PortalAliasController controller = new ZalneLix_MPUS_X_PortalAliasController();
            ArrayList aliasList = new ArrayList();
            for (int i = 0; i < PortalList.Count; i++)
            {
                // Each portal's aliases get their own reader, closed at the end of that portal's
                // pass before the next one is opened.
                IDataReader dr = DataProvider.Instance().PoralAliasList((int)PortalList[i]);
                while (dr.Read())
                {
                    int AliasID = int.Parse(dr["PortalAliasID"].ToString());
                    int PortalID = int.Parse(dr["PortalID"].ToString());
                    string Alias = dr["HTTPAlias"].ToString();

                    bool IsShared = false;
                    // An alias with no extension record keeps IsShared false and is left out of
                    // the result.
                    ZalneLix_MPUS_X_PortalAliasInfo aliasInfo = controller.GetItem_ByPortalAliasID(AliasID);
                    if (aliasInfo != null)
                    {
                        IsShared = aliasInfo.IsAliasShared;
                    }

                    // Each result entry is a Hashtable with the keys AliasID, PortalID and Alias,
                    // which callers read by name.
                    if (IsShared)
                    {
                        Hashtable ht = new Hashtable();
                        ht["AliasID"] = AliasID;
                        ht["PortalID"] = PortalID;
                        ht["Alias"] = Alias;
                        aliasList.Add(ht);
                    }

                }
                dr.Close();
            }
            return aliasList;
        }

        /// <summary>
        /// Like GetSSOAliasList, but the portals come from the provider's list for pPortalId rather
        /// than from the user's portal memberships, and the requested start alias is placed first
        /// in the result.
        /// </summary>
        public ArrayList GetSSOAliasListEx(int startAliasID, int UserID, bool SuperUser, int pPortalId)
        {
            ArrayList PortalList = new ArrayList();

          
            var userController = new UserController();
      

          
            // A portal from this list is kept when the user has an account in it, or for any
            // listed portal when SuperUser is set.
            IDataReader reader = DataProvider.Instance().ZalneLix_MPUS_X_PortalListInSAByPortalID(pPortalId);
            while (reader.Read())
            {
                int PortalID = int.Parse(reader["PortalID"].ToString());
                if(userController.GetUser(PortalID, UserID) != null | SuperUser)
                    PortalList.Add(PortalID);
                
            }
            reader.Close();
           

            ZalneLix_MPUS_X_PortalAliasController controller = new ZalneLix_MPUS_X_PortalAliasController();
            ArrayList aliasList = new ArrayList();
            // Shared aliases other than startAliasID collect here and are appended after the start
            // alias once every portal has been read.
            ArrayList otherAliases = new ArrayList();
            for (int i = 0; i < PortalList.Count; i++)
            {
                IDataReader dr = DataProvider.Instance().PoralAliasList((int)PortalList[i]);
                while (dr.Read())
                {
                    int AliasID = int.Parse(dr["PortalAliasID"].ToString());
                    int PortalID = int.Parse(dr["PortalID"].ToString());
                    string Alias = dr["HTTPAlias"].ToString();

                    bool IsShared = false;
                    ZalneLix_MPUS_X_PortalAliasInfo aliasInfo = controller.GetItem_ByPortalAliasID(AliasID);
                    if (aliasInfo != null)
                    {
                        IsShared = aliasInfo.IsAliasShared;
                    }

                    if (IsShared)
                    {
                        if (AliasID != startAliasID)
                        {
                            Hashtable ht = new Hashtable();
                            ht["AliasID"] = AliasID;
                            ht["PortalID"] = PortalID;
                            ht["Alias"] = Alias;

                            otherAliases.Add(ht);
                        }
                        else
                        {
                            Hashtable ht = new Hashtable();
                            ht["AliasID"] = AliasID;
                            ht["PortalID"] = PortalID;
                            ht["Alias"] = Alias;
                          
                            aliasList.Add(ht);
                        }
                    }

                }
                dr.Close();
            }
            // Puts the start alias first. Example: shared aliases 4, 7 and 9 read in that order
            // with startAliasID 7 give 7, 4, 9; when no shared alias matches startAliasID, only
            // the others are returned, in read order.
            aliasList.AddRange(otherAliases);
            return aliasList;
        }


        /// <summary>
        /// Combines GetAliasList's choice of portals (every portal for super users, the user's own
        /// portals otherwise) with the start-alias-first ordering of GetSSOAliasListEx.
        /// </summary>
        public ArrayList GetSSOAliasList(int startAliasID, int UserID, bool SuperUser)
        {
            ArrayList PortalList = new ArrayList();

            var portalAliasController = new PortalAliasController();
           

            if (SuperUser)
            {
                int total = 0;
                ArrayList portals = PortalController.GetPortalsByName("%", 0, 100, ref total);

                foreach (PortalInfo portal in portals)
                    PortalList.Add(portal.PortalID);
               
            }
            else
            {
                IDataReader reader = DataProvider.Instance().PortalListByUserID(UserID);
                while (reader.Read())
                {
                    int PortalID = int.Parse(reader["PortalID"].ToString());
                    PortalList.Add(PortalID);
                }
                reader.Close();
            }


            ZalneLix_MPUS_X_PortalAliasController controller = new ZalneLix_MPUS_X_PortalAliasController();
            ArrayList aliasList = new ArrayList();
            ArrayList otherAliases = new ArrayList();
            for (int i = 0; i < PortalList.Count; i++)
            {
                IDataReader dr = DataProvider.Instance().PoralAliasList((int)PortalList[i]);
                while (dr.Read())
                {
                    int AliasID = int.Parse(dr["PortalAliasID"].ToString());
                    int PortalID = int.Parse(dr["PortalID"].ToString());
                    string Alias = dr["HTTPAlias"].ToString();

                    bool IsShared = false;
                    ZalneLix_MPUS_X_PortalAliasInfo aliasInfo = controller.GetItem_ByPortalAliasID(AliasID);
                    if (aliasInfo != null)
                    {
                        IsShared = aliasInfo.IsAliasShared;
                    }

                    if (IsShared)
                    {
                        if (AliasID != startAliasID)
                        {
                            Hashtable ht = new Hashtable();
                            ht["AliasID"] = AliasID;
                            ht["PortalID"] = PortalID;
                            ht["Alias"] = Alias;

                            otherAliases.Add(ht);
                        }
                        else
                        {
                            Hashtable ht = new Hashtable();
                            ht["AliasID"] = AliasID;
                            ht["PortalID"] = PortalID;
                            ht["Alias"] = Alias;

                            aliasList.Add(ht);
                        }
                    }

                }
                dr.Close();
            }
            aliasList.AddRange(otherAliases);
            return aliasList;
        }

        /// <summary>
        /// Collects the PortalID of every row the provider returns for the area, in read order; an
        /// area with no rows gives an empty list.
        /// </summary>
        public ArrayList PortalInSAList(int SharedAreaID)
        {
            ArrayList PortalList = new ArrayList();
            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea(SharedAreaID);
            while (reader.Read())
            {
                int PortalID = int.Parse(reader["PortalID"].ToString());
                PortalList.Add(PortalID);
            }
            reader.Close();
            return PortalList;
        }

        /// <summary>
        /// Stores each current user of PortalID as an original, one provider call per user, but
        /// only while the portal is not in sharedAreaId (or, with -1, in no area), so a portal
        /// already in the area keeps the records it had.
        /// </summary>
        public void SaveOryginalUserData(int PortalID, int sharedAreaId)
        {
            if (!this.PortalInSharedArea(PortalID, sharedAreaId))
            {
                System.Collections.ArrayList usersList = DotNetNuke.Entities.Users.UserController.GetUsers(PortalID);
           

                foreach (UserInfo user in usersList)
                {
                    SaveOryginalUserData(user.UserID, user.Username, user.PortalID);
                }
            }
        }

        /// <summary>
        /// Set-based form of the method above: one provider call stores the portal's users for the
        /// area, under the same membership check. AssignedSharedAreaSet calls it before the
        /// assignment row is written, which is what lets the check pass for a joining portal.
        /// </summary>
        public void SaveOryginalUserDataBulk(int PortalID, int sharedAreaId)
        {
            if (!this.PortalInSharedArea(PortalID, sharedAreaId))
            {
                DataProvider.Instance().ZalneLix_MPUS_X_UserInSharedAreaBulkAdd(PortalID, sharedAreaId);
            }
        }

        /// <summary>
        /// Runs only when the portal is no longer in sharedAreaId (or, with -1, in any area). For
        /// each stored original user it clears and then removes the record; afterwards every stored
        /// role record of the portal is removed by its RoleId.
        /// </summary>
        public void RemoveOryginalUserData(int PortalID, int sharedAreaId)
        {
            if (!this.PortalInSharedArea(PortalID, sharedAreaId))
            {
                IDataReader reader = this.GetOryginalUserData(PortalID);
                while (reader.Read())
                {
                    int UserID = int.Parse(reader["UserID"].ToString());
                    string UserName = reader["UserName"].ToString();
                    this.ClearOryginalUserData(UserID, PortalID);
                    this.RemoveOryginalUserData(UserID, UserName, PortalID);
                }
                reader.Close();
                // A second reader over the portal's role records, opened only after the user
                // reader is closed; each row removes one role record by RoleId.
                IDataReader reader2 = DataProvider.Instance().RoleInSharedAreaGet(PortalID);

                while (reader2.Read())
                {
                    string RoleName = reader2["RoleName"].ToString();
                    int PortalId = int.Parse(reader2["PortalId"].ToString());
                    int SharedRole = int.Parse(reader2["SharedRole"].ToString());
                    int RoleId = int.Parse(reader2["RoleId"].ToString());
                    int SharedUsersRole = int.Parse(reader2["SharedUsersRole"].ToString());
                    DataProvider.Instance().RoleInSharedAreaRemove(RoleId);
                }
                reader2.Close();
            }
        }


        #region DataReader
        /// <summary>
        /// Clears one user's stored data for one portal; DeleteUser and RemoveOryginalUserData call
        /// it just before removing the user's original record.
        /// </summary>
        private void ClearOryginalUserData(int UserID, int PortalID)
        {
            DataProvider.Instance().ClearOryginalUserData(UserID, PortalID);
        }

        public void RemoveOryginalUserData(int UserID, string UserName, int PortalId)
        {
            DataProvider.Instance().RemoveOryginalUserData(UserID, UserName, PortalId);
        }

        /// <summary>
        /// Both overloads return an open reader over stored original users, selected by user name
        /// or by portal; the caller must close it.
        /// </summary>
        public IDataReader GetOryginalUserData(string UserName)
        {
            return DataProvider.Instance().GetOryginalUserData(UserName);
        }

        public IDataReader GetOryginalUserData(int PortalID)
        {
            return DataProvider.Instance().GetOryginalUserData(PortalID);
        }
        #endregion


        /// <summary>
        /// Pushes users out: for each other portal that GetPortalsInSharedArea_WithSA lists for the
        /// area, PortalID's users are bulk-added to that portal and its auto-assigned roles
        /// applied. ShareSAUsers runs the opposite direction.
        /// </summary>
        public void SharePortalUsers(int PortalID, int SharedAreaID, int ShareSAUser)
        {
            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea_WithSA(SharedAreaID);
            while (reader.Read())
            {
                int pid = int.Parse(reader["PortalID"].ToString());
                if (pid != PortalID)
                {
                    this.UsersToPortalBulkAdd(PortalID, pid, SharedAreaID);
                }
            }
            reader.Close();
        }
        /// <summary>
        /// Pulls users in, only when ShareSAUser is 1: each other portal that
        /// GetPortalsInSharedArea_WithPortal lists has its users bulk-added into PortalID.
        /// UsersToPortalBulkAdd takes (source, target), so the argument order here is the reverse
        /// of SharePortalUsers.
        /// </summary>
        public void ShareSAUsers(int PortalID, int SharedAreaID, int ShareSAUser)
        {
            if (ShareSAUser == 1)
            {
                IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea_WithPortal(SharedAreaID);
                while (reader.Read())
                {
                    int pid = int.Parse(reader["PortalID"].ToString());
                    if (pid != PortalID)
                    {
                        this.UsersToPortalBulkAdd(pid, PortalID, SharedAreaID);
                    }
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Hooks a newly created user into the areas of their portal. The user is first recorded as
        /// an original of userInfo.PortalID; then, for each assigned area whose assignment has
        /// SharePortalUser 1, the user is added to every portal listed for the area and given that
        /// portal's auto-assigned roles. A portal in no area does nothing.
        /// </summary>
        public void CreateUser(UserInfo userInfo)
        {
            // Counted once, before any area is read, so one answer applies to every area: with any
            // shared role recorded for the portal, no area copies the new user.
            int cnt = DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesCountByPortalId(userInfo.PortalID);   

            if (this.PortalInSharedArea(userInfo.PortalID, -1))
            {
                this.SaveOryginalUserData(userInfo.UserID, userInfo.Username, userInfo.PortalID);
                IDataReader reader = this.AssignedSharedAreaGet(userInfo.PortalID);
                while (reader.Read())
                {
                    int SharedAreaID = int.Parse(reader["SharedAreaID"].ToString());
                    IDataReader sharedReader = DataProvider.Instance().AssignedSharedAreaCheck(SharedAreaID, userInfo.PortalID);
                    // The reader is closed as soon as ShareInfo has been built from it, before the
                    // next provider call opens another reader.
                    ShareInfo xShareInfo = new ShareInfo(sharedReader);
                    sharedReader.Close();
                    // & on two bools evaluates both sides and yields logical AND, so the branch
                    // needs SharePortalUser 1 and a zero shared-role count together.
                    if (xShareInfo.SharePortalUser == 1 & cnt == 0)
                    {
                        IDataReader reader2 = DataProvider.Instance().GetPortalsInSharedArea_WithSA(SharedAreaID);
                        while (reader2.Read())
                        {
                            int portalId = int.Parse(reader2["PortalId"].ToString());
                            // Membership.Approved carries the user's approval into each portal's
                            // membership row, so an unapproved user stays unapproved in every
                            // copy.
                            this.UserToPortalAdd(userInfo.UserID, portalId, userInfo.Membership.Approved);
                            this.AutoAssignmentRole(userInfo, portalId);
                        }
                        reader2.Close();
                    }
                }
                reader.Close();
            }

            
        }

        /// <summary>
        /// Clears and then removes the user's stored original data for their own portal;
        /// memberships the user holds in other portals are not touched here.
        /// </summary>
        public void DeleteUser(UserInfo userInfo)
        {
            this.ClearOryginalUserData(userInfo.UserID, userInfo.PortalID);
            this.RemoveOryginalUserData(userInfo.UserID, userInfo.Username, userInfo.PortalID);
        }

        /// <summary>
        /// True only when a stored record exists for the user and its PortalID equals portalId; no
        /// record gives false. Example: the record says 3, so portalId 3 gives true and portalId 5
        /// gives false.
        /// </summary>
        public bool IsUserPortalOryginal(int portalId, int userID)
        {
            IDataReader reader = DataProvider.Instance().GetOryginalUserDataByID(userID);
            if (reader.Read())
            {
                int orginalPortalId = int.Parse(reader["PortalID"].ToString());
                if (portalId == orginalPortalId)
                {
                    reader.Close();
                    return true;
                }
                else
                {
                    reader.Close();
                    return false;
                }
            }
            else
            {
                reader.Close();
                return false;
            }
        }

        public void SaveOryginalUserData(int UserID, string UserName, int PortalID)
        {
            DataProvider.Instance().SaveOryginalUserData(UserID, UserName, PortalID);
        }

        /// <summary>
        /// Returns the provider's reader open; the caller reads and closes it.
        /// </summary>
        public IDataReader CheckDuplicatedUser()
        {
            return DataProvider.Instance().CheckDuplicatedUser();
        }

        /// <summary>
        /// Copies the portal's recorded roles to other portals of each area it belongs to. The
        /// source must appear in the area's GetPortalsInSharedArea_WithPortal list and each target
        /// in its GetPortalsInSharedArea_WithSA list; only role names the target lacks are created.
        /// Example: area 3 holds portals 1, 2 and 4, and only 2 is listed as receiving, so portal
        /// 1's roles reach portal 2 only.
        /// </summary>
        public void ShareGlobalRole(int PortalID)
        {
            ArrayList roleList = GetRoleOryginalList(PortalID);

            ArrayList roleInfoList = new ArrayList();
            for (int i = 0; i < roleList.Count; i++)
            {
                // Role objects are fetched by name from PortalID itself, so every copy below takes
                // its settings from the source portal.
                roleInfoList.Add(RoleProvider.Instance().GetRole(PortalID, roleList[i].ToString()));
            }

            ArrayList areaList = this.SharedAreaList(PortalID);

            for (int i = 0; i < areaList.Count; i++)
            {
                // Checks that PortalID is listed as sharing in this area before any target is
                // looked at; a portal not listed skips the area entirely.
                if (IsPortalSharingItems((int)areaList[i], PortalID))
                {
                    ArrayList portalList = PortalInSAList((int)areaList[i]);
                    for (int j = 0; j < portalList.Count; j++)
                    {
                        int portalId = ((int)portalList[j]);
                        if (portalId != PortalID)
                        {
                            if (IsPortalGettingItems((int)areaList[i], portalId))
                            {
                                // Compares by name against the target's current roles, so a role
                                // that already exists there under the same name is left as it is.
                                ArrayList rolesToAdd = this.RoleToAddList(roleInfoList, (int)portalList[j]);
                                foreach (RoleInfo role in rolesToAdd)
                                {
                                    // A copy keeps name, description, billing and trial periods,
                                    // visibility, RSVP code and auto-assignment, but fees are set
                                    // to 0 and the group to -1. RoleAdd receives portalId, the
                                    // target, and role2.PortalID is not passed to it.
                                    RoleInfo role2 = new RoleInfo();
                                    role2.AutoAssignment = role.AutoAssignment;
                                    role2.BillingFrequency = role.BillingFrequency;
                                    role2.BillingPeriod = role.BillingPeriod;
                                    role2.Description = role.Description;
                                    role2.IconFile = role.IconFile;
                                    role2.IsPublic = role.IsPublic;
                                    role2.PortalID = role.PortalID;
                                    role2.RoleName = role.RoleName;
                                    role2.RSVPCode = role.RSVPCode;
                                    role2.ServiceFee = 0f;
                                    role2.TrialFee = 0f;
                                    role2.TrialFrequency = role.TrialFrequency;
                                    role2.TrialPeriod = role.TrialPeriod;
                                    role2.RoleGroupID = -1;
                                    DataProvider.Instance().RoleAdd(portalId, role2.RoleGroupID, role2.RoleName, role2.Description, role2.ServiceFee, role2.BillingPeriod.ToString(), role2.BillingFrequency, role2.TrialFee, role2.TrialPeriod, role2.TrialFrequency, role2.IsPublic, role2.AutoAssignment, role2.RSVPCode, role2.IconFile);
                                    // Marks the source role's record with SharedRole 1 and
                                    // SharedUsersRole 0; the record is keyed on the source portal
                                    // and the source RoleID, not on the new copy.
                                    DataProvider.Instance().RoleInSharedAreaUpdate(role.RoleName, role.PortalID, 1, role.RoleID, 0);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Undoes ShareGlobalRole for each role the portal marks SharedRole 1. In every other
        /// portal of each area a role with the same name is deleted, unless that portal holds its
        /// own record for the name, and the source record is reset to SharedRole 0.
        /// </summary>
        public void ShareGlobalRoleRemove(int PortalID)
        {
            ArrayList roleList = GetSharedRoleList(PortalID);

            ArrayList areaList = this.SharedAreaList(PortalID);

            for (int i = 0; i < areaList.Count; i++)
            {
                ArrayList portalList = PortalInSAList((int)areaList[i]);
                for (int j = 0; j < portalList.Count; j++)
                {

                    if ((int)portalList[j] != PortalID)
                    {
                        for (int k = 0; k < roleList.Count; k++)
                        {
                            RoleInfo roleInfo = RoleProvider.Instance().GetRole((int)portalList[j], roleList[k].ToString());
                            if (roleInfo != null)
                            {
                                // A stored record for the name in the target portal means the role
                                // is native there, so it is kept and only the source record is
                                // updated.
                                if (!OryginalRoleExist((int)portalList[j], roleInfo.RoleName))
                                {
                                    RoleProvider.Instance().DeleteRole(roleInfo.PortalID, ref roleInfo);
                                }
                                // GetRole on the source portal returns null if the role was
                                // deleted there; it then has no record to update.
                                RoleInfo roleInfo2 = RoleProvider.Instance().GetRole(PortalID, roleInfo.RoleName);
                                if (roleInfo2 != null)
                                    DataProvider.Instance().RoleInSharedAreaUpdate(roleInfo2.RoleName, roleInfo2.PortalID, 0, roleInfo2.RoleID, 0);
                            }

                        }

                    }

                }
            }
        }

        /// <summary>
        /// Decides whether members of a role are shared across the area. Auto-assigned roles always
        /// give false. Otherwise the portal's own record for the role name is asked first; a
        /// SharedUsersRole of "1" there gives true.
        /// </summary>
        public bool CheckRoleShared(int roleID, int portalId)
        {
            RoleInfo roleInfo = RoleProvider.Instance().GetRole(portalId, roleID);
            if (!roleInfo.AutoAssignment)
            {

                bool roleShared = false;
                IDataReader reader = this.RoleInSharedAreaGet(portalId);

                while (reader.Read())
                {
                    // Records match on role name; a matching record whose SharedUsersRole is
                    // DBNull is passed over and the scan goes on to the next row.
                    if (reader["RoleName"].ToString() == roleInfo.RoleName)                    
                    {
                        if (reader["SharedUsersRole"] != DBNull.Value)
                        {
                            if (reader["SharedUsersRole"].ToString() == "1")
                            {
                                reader.Close();
                                roleShared = true;
                                break;
                            }
                            else
                            {
                                reader.Close();
                                roleShared = false;
                                break;
                            }
                        }
                    }

                }
                reader.Close();
                // When the own record did not say 1, other listed portals of each area are asked
                // in turn, and the first matching record with a value decides. Example: portals 2
                // and 4 are listed and portal 2's record says 0, so the answer is false even if
                // portal 4's says 1.
                if (!roleShared)
                {
                    ArrayList areaList = this.SharedAreaList(portalId);

                    for (int i = 0; i < areaList.Count; i++)
                    {
                        ArrayList portalList = GetPortalsWithSA((int)areaList[i]);
                        for (int j = 0; j < portalList.Count; j++)
                        {
                            int pId = int.Parse(portalList[j].ToString());
                            if (pId != portalId)
                            {
                                IDataReader rdr = this.RoleInSharedAreaGet(pId);
                                while (rdr.Read())
                                {
                                    if (rdr["RoleName"].ToString() == roleInfo.RoleName)
                                    {
                                        if (rdr["SharedUsersRole"] != DBNull.Value)
                                        {
                                            if (rdr["SharedUsersRole"].ToString() == "1")
                                            {
                                                rdr.Close();
                                                return true;
                                            }
                                            else
                                            {
                                                rdr.Close();
                                                return false;
                                            }
                                        }
                                    }
                                }
                                rdr.Close();
                            }
                        }

                    }

                }
                else
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns 0 when any portal other than PortalID, from the portal list for the system
        /// locale, has a role named RoleName, else 1. ShareRoles stores the result as the
        /// SharedRole flag, so a name already used elsewhere is not marked shared.
        /// </summary>
        public int CheckExistRole(string RoleName, int PortalID)
        {
            string Locale = DotNetNuke.Services.Localization.Localization.SystemLocale;

            IDataReader dr = this.PortalList(Locale);
            while (dr.Read())
            {
                int pid = int.Parse(dr["PortalID"].ToString());
                if (pid != PortalID)
                {
                    RoleInfo roleInfo = RoleProvider.Instance().GetRole(pid, RoleName);
                    if (roleInfo != null)
                    {
                        dr.Close();
                        return 0;
                    }
                }
            }
            dr.Close();

            return 1;
        }

        /// <summary>
        /// Same steps as the three-argument overload below; the loop assigns sharedAreaID from each
        /// row it reads, so every area of PortalID is handled in turn.
        /// </summary>
        public void ShareRole(int PortalID, int RoleID, string RoleName, int sharedAreaID)
        {
            IDataReader reader = this.AssignedSharedAreaGet(PortalID);
            while (reader.Read())
            {
                sharedAreaID = int.Parse(reader["SharedAreaID"].ToString());
                this.AddRoleToPortals(RoleID, sharedAreaID, PortalID);
                RoleProvider prov = RoleProvider.Instance();
                RoleInfo info = prov.GetRole(PortalID, RoleID);
                this.ShareGroup(PortalID, info.RoleGroupID, RoleName, sharedAreaID, true);
            }
            reader.Close();
        }

        /// <summary>
        /// For every area PortalID belongs to, copies the role to the area's other portals that
        /// lack its name, then moves each copy into a group with the same name as the source role's
        /// group. ShareGroup does nothing when PortalID has no group with that RoleGroupID.
        /// </summary>
        public void ShareRole(int PortalID, int RoleID, string RoleName)
        {
            IDataReader reader = this.AssignedSharedAreaGet(PortalID);
            while (reader.Read())
            {
                int SharedAreaID = int.Parse(reader["SharedAreaID"].ToString());
                this.AddRoleToPortals(RoleID, SharedAreaID, PortalID);
                RoleProvider prov = RoleProvider.Instance();
                RoleInfo info = prov.GetRole(PortalID, RoleID);
                this.ShareGroup(PortalID, info.RoleGroupID, RoleName, SharedAreaID, true);
            }
            reader.Close();
        }

        /// <summary>
        /// For every area of PortalID, deletes same-named roles from the area's other listed
        /// portals, except in portals holding their own stored record for that name.
        /// </summary>
        public void ShareRoleRemove(int PortalID, int RoleID, string RoleName)
        {
            IDataReader reader = this.AssignedSharedAreaGet(PortalID);
            while (reader.Read())
            {
                int SharedAreaID = int.Parse(reader["SharedAreaID"].ToString());
                this.RemoveRoleFromPortals(RoleID, SharedAreaID, PortalID, RoleName);
            }
            reader.Close();
        }
        /// <summary>
        /// Records each role PortalID has now as native, with both flags 0, but only while the
        /// portal is not in sharedAreaId. Names already recorded are skipped, so a portal that
        /// rejoins gets no duplicate records and keeps its existing flags.
        /// </summary>
        public void SaveOryginalRoleData(int PortalID, int sharedAreaId)
        {
            if (!this.PortalInSharedArea(PortalID, sharedAreaId))
            {
                ArrayList roleList = RoleProvider.Instance().GetRoles(PortalID);
                foreach (RoleInfo roleInfo in roleList)
                {
                    if (!this.OryginalRoleExist(PortalID, roleInfo.RoleName))
                        DataProvider.Instance().RoleInSharedAreaSet(roleInfo.RoleName, roleInfo.PortalID, 0, roleInfo.RoleID, 0);
                }
            }
        }

        /// <summary>
        /// True when the portal's stored role records hold the exact name; string == compares
        /// ordinally, so "Editors" and "editors" differ. Throughout the class such a record marks a
        /// role as the portal's own rather than a copy.
        /// </summary>
        public bool OryginalRoleExist(int portalId, string roleName)
        {
            IDataReader reader = DataProvider.Instance().RoleInSharedAreaGet(portalId);
            while (reader.Read())
            {
                if (reader["RoleName"].ToString() == roleName)
                {
                    reader.Close();
                    return true;
                }
            }
            reader.Close();
            return false;
        }

        /// <summary>
        /// Scans the role records of every area; true when a portal other than portalID has a
        /// record with exactly this name. Records belonging to portalID itself never count.
        /// </summary>
        public bool CheckRoleNameDuplication(int portalID, string roleName)
        {
           
            IDataReader reader = DataProvider.Instance().RoleInAllSharedAreaGet();
            while (reader.Read())
            {

                int pId = int.Parse(reader["PortalID"].ToString());
         
                if(pId != portalID)
                {
                if (reader["RoleName"].ToString() == roleName)
                   {
                        reader.Close();
                        return true;
                    }
                }
            }
            reader.Close();
            return false;
        }

        /// <summary>
        /// The first record with the name decides: SharedRole "1" gives true and any other value
        /// false; a name with no record gives false.
        /// </summary>
        public bool OryginalRoleShared(int portalId, string roleName)
        {
            IDataReader reader = DataProvider.Instance().RoleInSharedAreaGet(portalId);
            while (reader.Read())
            {
                if (reader["RoleName"].ToString() == roleName)
                {
                    if (reader["SharedRole"].ToString() == "1")
                    {
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        reader.Close();
                        return false;
                    }
                }
            }
            reader.Close();
            return false;
        }

        /// <summary>
        /// Argument order for both wrappers: role name, portal, SharedRole flag, role ID,
        /// SharedUsersRole flag.
        /// </summary>
        public void RoleInSharedAreaSet(string RoleName, int PortalId, int SharedRole, int RoleId, int SharedUsersRole)
        {
            DataProvider.Instance().RoleInSharedAreaSet(RoleName, PortalId, SharedRole, RoleId, SharedUsersRole);
        }

        public void RoleInSharedAreaUpdate(string RoleName, int PortalId, int SharedRole, int RoleId, int SharedUsersRole)
        {
            DataProvider.Instance().RoleInSharedAreaUpdate(RoleName, PortalId, SharedRole, RoleId, SharedUsersRole);
        }

        /// <summary>
        /// Returns an open reader over the portal's role records; every caller here closes it after
        /// scanning.
        /// </summary>
        public IDataReader RoleInSharedAreaGet(int PortalId)
        {
            return DataProvider.Instance().RoleInSharedAreaGet(PortalId);
        }

        /// <summary>
        /// Gives a user a role in PortalID. A new membership gets the dates and status passed in;
        /// an existing one only has its dates replaced and keeps its current status.
        /// </summary>
        public void AddUserRole(int PortalID, int UserId, int RoleId, DateTime EffectiveDate, DateTime ExpiryDate, RoleStatus rlStatus)
        {
            UserInfo miUserInfo = UserController.GetUser(PortalID, UserId, false);
            UserRoleInfo info = RoleProvider.Instance().GetUserRole(PortalID, UserId, RoleId);
            if (info == null)
            {
                info = new UserRoleInfo();
                info.UserID = UserId;
                info.RoleID = RoleId;
                info.PortalID = PortalID;
                info.EffectiveDate = EffectiveDate;
                info.ExpiryDate = ExpiryDate;
                info.Status = rlStatus;
                RoleProvider.Instance().AddUserToRole(PortalID, miUserInfo, info);

            }
            else
            {
                info.EffectiveDate = EffectiveDate;
                info.ExpiryDate = ExpiryDate;
                RoleProvider.Instance().UpdateUserRole(info);
            }
        }

        /// <summary>
        /// Looks up the user and any existing membership in mainPortalID but adds a new membership
        /// in PortalID. When mainPortalID already has the membership, that record's dates are
        /// updated and nothing is added to PortalID. A new membership gets no status here.
        /// </summary>
        public void AddUserRole2(int PortalID, int mainPortalID, int UserId, int RoleId, DateTime EffectiveDate, DateTime ExpiryDate)
        {
            UserInfo miUserInfo = UserController.GetUser(mainPortalID, UserId, false);
            UserRoleInfo info = RoleProvider.Instance().GetUserRole(mainPortalID, UserId, RoleId);
            if (info == null)
            {
                info = new UserRoleInfo();
                info.UserID = UserId;
                info.RoleID = RoleId;
                info.PortalID = PortalID;
                info.EffectiveDate = EffectiveDate;
                info.ExpiryDate = ExpiryDate;
                RoleProvider.Instance().AddUserToRole(PortalID, miUserInfo, info);

            }
            else
            {
                info.EffectiveDate = EffectiveDate;
                info.ExpiryDate = ExpiryDate;
                RoleProvider.Instance().UpdateUserRole(info);
            }
        }

        /// <summary>
        /// Collects role names across the user's area. The home portal is the stored original, or
        /// portalId when none is stored; the portals of that portal's first area are read, and a
        /// portal contributes when its ShareUserInRole setting is 1 or it is the requested portal.
        /// </summary>
        public string[] getAllUserRoles(int userId, int portalId)
        {
            ArrayList  PortalList = new ArrayList();
            var SharingPortalList = new ArrayList();
            // -1 means no original record exists, so the requested portal stands in as the home
            // portal.
            int orgPortalId = this.GetOryginalPortalID(userId);

            if (orgPortalId == -1)
                orgPortalId = portalId;

            // getSharedAreaID returns only the first assigned area, or -1; a portal in several
            // areas is therefore judged by one of them.
            int sharedAreaID = this.getSharedAreaID(orgPortalId);

            PortalList = GetPortalsInSharedArea(sharedAreaID);

            
            foreach (int PortalID in PortalList)
            {
                IDataReader reader = GetPortalSettings( PortalID);
                // A portal without a settings row contributes nothing, even the requested portal.
                // ShareUserInRole is unboxed with (int), so the column must arrive as a 32-bit
                // integer.
                if (reader.Read())
                {
                    int shareUserInRole = (int)reader["ShareUserInRole"];
                    if (shareUserInRole == 1)
                        SharingPortalList.Add(PortalID);
                    else
                    {
                        if (portalId == PortalID)
                            SharingPortalList.Add(PortalID);
                    }
                }
                reader.Close();
            }


            RoleController oRoleController = new RoleController();

            // Starts with the names the user holds in the requested portal, then appends names
            // from each contributing portal that are not yet listed. Example: Registered in portal
            // 2, and Registered and Authors in contributing portal 5, give Registered, Authors.
            ArrayList rolesList = new ArrayList(oRoleController.GetRolesByUser(userId, portalId));
            var usersInRoles = oRoleController.GetUserRoles(orgPortalId, userId);
            for (int i = 0; i < SharingPortalList.Count; i++)
            {
                ArrayList roleList = oRoleController.GetUserRoles((int)SharingPortalList[i], userId);

                foreach (UserRoleInfo roleInfo in roleList)
                {
                    if (!rolesList.Contains(roleInfo.RoleName))
                    {
                        rolesList.Add(roleInfo.RoleName);
                        usersInRoles.Add(roleInfo);
                    }
                }
            }

            string[] roleNames = new string[rolesList.Count];
            for (int i = 0; i < rolesList.Count; i++)
                roleNames[i] = (string)rolesList[i];
           
            return roleNames;
        }

        /// <summary>
        /// The name must resolve to a user in portalId, since the lookup result's UserID is read
        /// directly and passed on.
        /// </summary>
        public string[] getAllUserRoles(string userName, int portalId)
        {
            var userController = new UserController();

            UserInfo miUserInfo = userController.GetUserByUsername(portalId, userName);


            return getAllUserRoles(miUserInfo.UserID, portalId);


        }

         /// <summary>
         /// Same portal selection as getAllUserRoles, but returns UserRoleInfo objects: the user's
         /// memberships in portalId plus, from contributing portals, one membership for each role
         /// name not already held.
         /// </summary>
         public ArrayList getAllUserRolesArray(int userId, int portalId)
        {
            ArrayList PortalList = new ArrayList();
            var SharingPortalList = new ArrayList();
            int orgPortalId = this.GetOryginalPortalID(userId);

            if (orgPortalId == -1)
                orgPortalId = portalId;

            int sharedAreaID = this.getSharedAreaID(orgPortalId);

            PortalList = GetPortalsInSharedArea(sharedAreaID);


            foreach (int PortalID in PortalList)
            {
                IDataReader reader = GetPortalSettings(PortalID);
                if (reader.Read())
                {
                    int shareUserInRole = (int)reader["ShareUserInRole"];
                    if (shareUserInRole == 1)
                        SharingPortalList.Add(PortalID);
                    else
                    {
                        if (portalId == PortalID)
                            SharingPortalList.Add(PortalID);
                    }
                }
                reader.Close();
            }


            RoleController oRoleController = new RoleController();

            ArrayList rolesList = new ArrayList(oRoleController.GetRolesByUser(userId, portalId));
            var usersInRoles = oRoleController.GetUserRoles(portalId, userId);
            for (int i = 0; i < SharingPortalList.Count; i++)
            {
                ArrayList roleList = oRoleController.GetUserRoles((int)SharingPortalList[i], userId);

                foreach (UserRoleInfo roleInfo in roleList)
                {
                    if (!rolesList.Contains(roleInfo.RoleName))
                    {
                        rolesList.Add(roleInfo.RoleName);
                        usersInRoles.Add(roleInfo);
                    }
                }
            }

          

            return usersInRoles;
        }

         /// <summary>
         /// The name must resolve to a user in portalId, since the lookup result's UserID is read
         /// directly and passed on.
         /// </summary>
         public   ArrayList getAllUserRolesArray(string userName, int portalId)
         {
             var userController = new UserController();

             UserInfo miUserInfo = userController.GetUserByUsername(portalId, userName);


             return getAllUserRolesArray(miUserInfo.UserID, portalId);


         }

        /// <summary>
        /// When CheckRoleShared says the role's members are shared, gives the user the same-named
        /// role in each other listed portal of each area of portalID, adding the user to that
        /// portal first when needed.
        /// </summary>
        public void ShareSelectedUserInRole(RoleInfo roleInfo, UserInfo userInfo, int portalID)
        {
            if (this.CheckRoleShared(roleInfo.RoleID, portalID))
            {

                ArrayList areaList = this.SharedAreaList(portalID);

                for (int i = 0; i < areaList.Count; i++)
                {
                    ArrayList portalList = GetPortalsWithSA((int)areaList[i]);
                    for (int j = 0; j < portalList.Count; j++)
                    {
                        int portalId = int.Parse(portalList[j].ToString());
                        if (portalId != portalID)
                        {

                                // roleInfo2 is null when the target portal has no role of this
                                // name: that portal is skipped.
                                RoleInfo roleInfo2 = RoleProvider.Instance().GetRole(portalId, roleInfo.RoleName);
                                if (roleInfo2 == null)
                                    continue;
                                // The user is matched by user name in the target portal; when
                                // missing, the account is added there with its approval flag and
                                // looked up again, and only a successful second lookup continues.
                                UserInfo userInfo2 = MembershipProvider.Instance().GetUserByUserName(portalId, userInfo.Username, false);
                            if (userInfo2 == null)
                            {
                                this.UserToPortalAdd(userInfo.UserID, portalId, userInfo.Membership.Approved);
                                userInfo2 = MembershipProvider.Instance().GetUserByUserName(portalId, userInfo.Username, false);
                            }

                                if (userInfo2 != null)
                                {
                                    // Dates are copied from the user's membership in the source
                                    // portal; without one, null dates are used. The status is
                                    // Approved in both cases.
                                    UserRoleInfo ur = RoleProvider.Instance().GetUserRole(portalID, userInfo.UserID, roleInfo.RoleID);
                                    if (ur != null)
                                        this.AddUserRole(portalId, userInfo2.UserID, roleInfo2.RoleID, ur.EffectiveDate, ur.ExpiryDate, RoleStatus.Approved);
                                    else
                                    {
                                        this.AddUserRole(portalId, userInfo2.UserID, roleInfo2.RoleID, DotNetNuke.Common.Utilities.Null.NullDate, DotNetNuke.Common.Utilities.Null.NullDate, RoleStatus.Approved);
                                    }
                                    // After the role is given, the target portal's auto-assigned
                                    // roles are applied to the user as well.
                                    this.AutoAssignmentRole(userInfo2.UserID, portalId);
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns member sharing on for the roles whose IDs appear in roleList. Every role record of
        /// the portal is read into a Hashtable and the reader closed before any update runs, so no
        /// reader stays open while the loop below writes.
        /// </summary>
        public void ShareUsersInRole(ArrayList roleList, int portalId)
        {
            IDataReader reader = this.RoleInSharedAreaGet(portalId);

            ArrayList dataList = new ArrayList();

            while (reader.Read())
            {
                Hashtable ht = new Hashtable();
                ht["MPUS_RoleId"] = Convert.ToInt32(reader["MPUS_RoleId"]);
                ht["RoleName"] = reader["RoleName"].ToString();
                ht["RoleId"] = Convert.ToInt32(reader["RoleId"]);
                ht["SharedRole"] = Convert.ToInt32(reader["SharedRole"]);

                // A DBNull SharedUsersRole is read as 0, meaning the role's members are not yet
                // shared.
                if (reader["SharedUsersRole"] != DBNull.Value) 
                {
                    ht["SharedUsersRole"] = Convert.ToInt32(reader["SharedUsersRole"]);
                }
                else
                {
                    ht["SharedUsersRole"] = 0;
                }

                dataList.Add(ht);            
            }

            reader.Close();


            for (int i = 0; i < dataList.Count; i++)
            {
                Hashtable ht = dataList[i] as Hashtable;
                bool add = false;
                for(int j = 0; j < roleList.Count; j++)
                {
                    int roleId = int.Parse(ht["RoleId"].ToString());
                    int selectedRoleId = int.Parse(roleList[j].ToString());

                    if (roleId == selectedRoleId)
                    {
                        add = true;
                    }

                }

                // Only selected roles whose members are not yet shared are handled. Already-shared
                // roles are skipped and unselected ones are left as they are, so this method never
                // turns sharing off.
                if (ht["SharedUsersRole"].ToString() == "0" & add)
                {
                    ShareUserInRoleSet(Convert.ToInt32(ht["RoleId"].ToString()), ht["RoleName"].ToString(), portalId);
                    // Must follow ShareUserInRoleSet: that call ends by writing SharedUsersRole 0
                    // for the record, and this later write sets it to 1.
                    DataProvider.Instance().RoleInSharedAreaUpdate(ht["RoleName"].ToString(), portalId, 0, Convert.ToInt32(ht["RoleId"].ToString()), 1);
                }

            }
        }

        /// <summary>
        /// One provider call copies the users holding the role in MainPortalID into roleInfo in
        /// tempPortalID for the area. Every caller in this class passes the target portal's role of
        /// that name as roleInfo.
        /// </summary>
        public void ShareUserInSelectedRole(RoleInfo roleInfo, int MainPortalID, int tempPortalID, int SharedAreaID)
        {
            DataProvider.Instance().ZalneLix_MPUS_X_ShareUserInSelectedRole_Bulk(roleInfo.RoleName, roleInfo.RoleID, MainPortalID, tempPortalID, SharedAreaID);                
        }

        /// <summary>
        /// Bulk-removes the shared memberships of roleInfo in tempPortalID, but only when
        /// MainPortalID still has a role with the same name; a null role list from the provider
        /// does nothing.
        /// </summary>
        public void ShareUserInSelectedRoleBulkRemove(RoleInfo roleInfo, int MainPortalID, int tempPortalID)
        {
            ArrayList Roles = DotNetNuke.Security.Roles.RoleProvider.Instance().GetRoles(MainPortalID);
                bool exists = false;
                if (Roles != null)
                {
                    foreach (DotNetNuke.Security.Roles.RoleInfo role in Roles)
                    {
                        if (roleInfo.RoleName == role.RoleName)
                        {
                            exists = true;
                        }
                    }
                    if (exists)
                    {
                      DataProvider.Instance().ZalneLix_MPUS_X_UserInRolesInSharedAreaBulkRemove(tempPortalID, roleInfo.RoleID, MainPortalID);
                    }

                }
        }

        /// <summary>
        /// Per-user removal: for each original user of MainPortalID who holds the role name in that
        /// portal, the matching membership in tempPortalID is removed.
        /// </summary>
        public void ShareUserInSelectedRoleRemove(RoleInfo roleInfo, int MainPortalID, int tempPortalID)
        {
            IDataReader reader = DataProvider.Instance().GetOryginalUserData(MainPortalID);
            while (reader.Read())
            {
                int userId = int.Parse(reader["UserID"].ToString());
                string username = reader["UserName"].ToString();
                UserInfo user = MembershipProvider.Instance().GetUser(MainPortalID, userId);

                if (user != null)
                {
                  bool userInRole = false;
                  string[] roles = RoleProvider.Instance().GetRoleNames(MainPortalID, user.UserID);
                  if (roles != null)
                  {

                      foreach (string role in roles)
                      {
                          if (roleInfo.RoleName == role)
                          {
                              userInRole = true;
                          }
                      }

                      if (userInRole)
                      {

                          UserRoleInfo info = RoleProvider.Instance().GetUserRole(tempPortalID, userId, roleInfo.RoleID);

                          if (info != null)
                          {
                              // After the membership goes, a user left with no roles in
                              // tempPortalID is removed from that portal as well.
                              RoleProvider.Instance().RemoveUserFromRole(tempPortalID, user, info);
                              RoleController roleController = new RoleController();
                              string[] rolesUser = roleController.GetRolesByUser(user.UserID, tempPortalID);
                              if (rolesUser.Length == 0)
                                  this.UserToPortalRemove(user.UserID, tempPortalID);
                          }
                      }
                  }
                }
            
            }
            reader.Close();
        }

        /// <summary>
        /// Runs the two-argument version once for each area PortalID belongs to.
        /// </summary>
        public void SharePortalUserInRole(int PortalID)
        {
            ArrayList areaList = this.SharedAreaList(PortalID);

            for (int i = 0; i < areaList.Count; i++)
                SharePortalUserInRole(PortalID, (int)areaList[i]);
        }

        /// <summary>
        /// Runs the two-argument removal once for each area PortalID belongs to.
        /// </summary>
        public void SharePortalUserInRoleRemove(int PortalID)
        {
            ArrayList areaList = this.SharedAreaList(PortalID);

            for (int i = 0; i < areaList.Count; i++)
                SharePortalUserInRoleRemove(PortalID, (int)areaList[i]);
        }



        /// <summary>
        /// Pushes memberships out. When PortalID's ShareUserInRole setting is 1, for each other
        /// portal of the area and each role name recorded for PortalID, the users holding that role
        /// in PortalID are bulk-copied into the target's same-named role.
        /// </summary>
        public void SharePortalUserInRole(int PortalID, int SharedAreaID)
        {
            IDataReader reader = DataProvider.Instance().PortalSettingsGet(PortalID);
            XPortalSettings xPortalSettings = new XPortalSettings(reader, PortalID);
            if (xPortalSettings.ShareUserInRole == 1)
            {
                ArrayList portalList = this.PortalInSAList(SharedAreaID);
                for (int i = 0; i < portalList.Count; i++)
                {
                    if ((int)portalList[i] != PortalID)
                    {
                        int pid = (int)portalList[i];

                        ArrayList rolesList = this.GetRoleOryginalList(PortalID);
                        for (int j = 0; j < rolesList.Count; j++)
                        {
                            string RoleName = rolesList[j].ToString();
                            RoleInfo roleInfo = RoleProvider.Instance().GetRole(pid, RoleName);

                            if (roleInfo != null)
                            {
                                        // A role's members go out only when the target has the
                                        // same name, the source record has SharedRole 1 and a
                                        // RoleId is found; the record is then marked with
                                        // SharedRole 1 and SharedUsersRole 1.
                                        if (this.OryginalRoleShared(PortalID, RoleName))
                                        {
                                            int RoleID = this.OryginalRoleID(PortalID, RoleName);
                                            if (RoleID != -1)
                                            {
                                                this.ShareUserInSelectedRole(roleInfo, PortalID, pid, SharedAreaID);
                                                DataProvider.Instance().RoleInSharedAreaUpdate(RoleName, PortalID, 1, RoleID, 1);
                                            }
                                        }
                            }
                        }
                    }
                }
            }
            
            
            // The settings are always written back, even when nothing was shared. This persists
            // defaults XPortalSettings may have filled in.
            DataProvider.Instance().PortalSettingsSet(xPortalSettings.PortalID, xPortalSettings.ShareRole, xPortalSettings.ShareGroup, xPortalSettings.ShareUserInRole);
            reader.Close();
        }

        /// <summary>
        /// Marks each recorded role that still exists in PortalID and is not auto-assigned with
        /// SharedRole 1 and SharedUsersRole 1, when the portal's ShareUserInRole setting is 1. No
        /// users are copied here.
        /// </summary>
        public void SharePortalUserInRoleEx(int PortalID, int SharedAreaID)
        {
            IDataReader reader = DataProvider.Instance().PortalSettingsGet(PortalID);
            XPortalSettings xPortalSettings = new XPortalSettings(reader, PortalID);
            if (xPortalSettings.ShareUserInRole == 1)
            {

                ArrayList rolesList = this.GetRoleOryginalList(PortalID);
                for (int j = 0; j < rolesList.Count; j++)
                {
                    string RoleName = rolesList[j].ToString();
                    RoleInfo roleInfo = RoleProvider.Instance().GetRole(PortalID, RoleName);

                    if (roleInfo != null)
                    {
                        if (!roleInfo.AutoAssignment)
                        {
                            DataProvider.Instance().RoleInSharedAreaUpdate(RoleName, PortalID, 1, roleInfo.RoleID, 1);
                        }
                    }
                }
            }
            reader.Close();
        }


        /// <summary>
        /// Pulls memberships into PortalID. For each other portal of the area, each of its recorded
        /// role names that PortalID also has, that is not auto-assigned in PortalID and that the
        /// other portal marks SharedRole 1, has its users bulk-copied from that portal into
        /// PortalID's role.
        /// </summary>
        public void AddSharePortalUserInRole(int PortalID, int SharedAreaID)
        {
            ArrayList portalList = this.PortalInSAList(SharedAreaID);
            for (int i = 0; i < portalList.Count; i++)
            {
                int pid = (int)portalList[i];
                if (pid != PortalID)
                {
                    IDataReader reader = DataProvider.Instance().PortalSettingsGet(pid);
                    XPortalSettings xPortalSettings = new XPortalSettings(reader, pid);
                    reader.Close();
                        ArrayList rolesList = this.GetRoleOryginalList(pid);
                        for (int j = 0; j < rolesList.Count; j++)
                        {
                            string RoleName = rolesList[j].ToString();
                            RoleInfo roleInfo = RoleProvider.Instance().GetRole(PortalID, RoleName);

                            if (roleInfo != null)
                            {
                                if (!roleInfo.AutoAssignment && OryginalRoleShared(pid, RoleName))
                                {
                                        this.ShareUserInSelectedRole(roleInfo, pid, PortalID, SharedAreaID);
                                }
                            }
                        }
                    
                }
            }
        }

        /// <summary>
        /// Stops sharing one role's members: in every other portal of every area of PortalID, the
        /// same-named role, when it exists and is not auto-assigned, loses its shared memberships.
        /// </summary>
        public void ShareUserInRoleRemove(int RoleId, string RoleName, int PortalID )
        {
            ArrayList areaList = this.SharedAreaList(PortalID);

            for (int i = 0; i < areaList.Count; i++)
            {
                int areaID = int.Parse(areaList[i].ToString());
                ArrayList portalList = this.PortalInSAList(areaID);
                for (int j = 0; j < portalList.Count; j++)
                {
                    int pid = (int)portalList[j];
                    if (pid != PortalID)
                    {
                        RoleInfo roleInfo = RoleProvider.Instance().GetRole(pid, RoleName);

                        if (roleInfo != null)
                        {
                            if (!roleInfo.AutoAssignment)
                            {
                                    this.ShareUserInSelectedRoleBulkRemove(roleInfo, PortalID, pid);
                                
                            }
                        }
                    }

                }

            }         
            
            // The reset runs even when no area or portal matched, so the record always ends with
            // SharedRole 0 and SharedUsersRole 0.
            DataProvider.Instance().RoleInSharedAreaUpdate(RoleName, PortalID, 0, RoleId, 0);

           

        }

    
        /// <summary>
        /// Shares one role's members with every other portal of every area of PortalID that has a
        /// same-named role that is not auto-assigned; PortalID is the source in each bulk call.
        /// </summary>
        public void ShareUserInRoleSet(int RoleId, string RoleName, int PortalID)
        {
            ArrayList areaList = this.SharedAreaList(PortalID);

            for (int i = 0; i < areaList.Count; i++)
            {
                int areaID = int.Parse(areaList[i].ToString());
                ArrayList portalList = this.PortalInSAList(areaID);
                for (int j = 0; j < portalList.Count; j++)
                {
                    int pid = (int)portalList[j];
                    if (pid != PortalID)
                    {
                        RoleInfo roleInfo = RoleProvider.Instance().GetRole(pid, RoleName);

                        if (roleInfo != null)
                        {
                            if (!roleInfo.AutoAssignment)
                            {
                                    this.ShareUserInSelectedRole(roleInfo, PortalID, pid, areaID);
                            }
                        }
                    }

                }

            }

            // Leaves both flags at 0; ShareUsersInRole writes SharedUsersRole 1 right after
            // calling this.
            DataProvider.Instance().RoleInSharedAreaUpdate(RoleName, PortalID, 0, RoleId, 0);

           
        }


        /// <summary>
        /// Bulk-removes shared memberships from each other portal of the area for each role name
        /// recorded for PortalID, where the target role exists and is not auto-assigned. The role
        /// records are not updated here.
        /// </summary>
        public void SharePortalUserInRoleRemove(int PortalID, int SharedAreaID)
        {
            ArrayList portalList = this.PortalInSAList(SharedAreaID);

            for (int m = 0; m < portalList.Count; m++)
            {
                int pid = (int)portalList[m];
                if (pid != PortalID)
                {
                    ArrayList rolesList = this.GetRoleOryginalList(PortalID);
                    for (int j = 0; j < rolesList.Count; j++)
                    {
                        string RoleName = rolesList[j].ToString();
                        RoleInfo roleInfo = RoleProvider.Instance().GetRole(pid, RoleName);

                        if (roleInfo != null)
                        {
                            if (!roleInfo.AutoAssignment)
                            {
                                    this.ShareUserInSelectedRoleBulkRemove(roleInfo, PortalID, pid);
                              
                            }
                        }
                    }
                }
            }
           

        }

        /// <summary>
        /// Returns the IDs of the areas the portal is assigned to, in read order; an empty list
        /// means the portal is in no area.
        /// </summary>
        public ArrayList SharedAreaList(int PortalID)
        {
            ArrayList SharedAreaList = new ArrayList();
            IDataReader reader = this.AssignedSharedAreaGet(PortalID);
            while (reader.Read())
            {
                int SharedAreaID = int.Parse(reader["SharedAreaID"].ToString());
                SharedAreaList.Add(SharedAreaID);
            }
            reader.Close();
            return SharedAreaList;
        }

        /// <summary>
        /// Returns the Name column of each assigned area, in the same order as SharedAreaList.
        /// </summary>
        public ArrayList SharedAreaNameList(int PortalID)
        {
            ArrayList areaNames = new ArrayList();
            IDataReader reader = this.AssignedSharedAreaGet(PortalID);
            while (reader.Read())
            {
                areaNames.Add(reader["Name"].ToString());
            }
            reader.Close();
            return areaNames;
        }

        /// <summary>
        /// Returns the first assigned area's ID, or -1 when there is none. The (int) unboxing needs
        /// an Int32 column, unlike the int.Parse used elsewhere.
        /// </summary>
        public int getSharedAreaID(int portalId)
        {
            IDataReader reader = this.AssignedSharedAreaGet(portalId);
            if (reader.Read())
            {
                int sharedAreaId = (int)reader["SharedAreaID"];
                reader.Close();
                return sharedAreaId;
            }
            else
            {
                if(!reader.IsClosed)
                    reader.Close();
                
                return -1;
            }
        }

        public void SharedAreaDelete(int sharedAreaId)
        {
            DataProvider.Instance().SharedAreaDelete(sharedAreaId);
        }

        /// <summary>
        /// Takes PortalID out of one area and undoes what joining did, in both directions that the
        /// assignment's flags enabled.
        /// </summary>
        public void AssignedSharedAreaRemove(int SharedAreaID, int PortalID)
        {
            // The flags are read before anything is deleted, since the assignment row they come
            // from is removed further down.
            IDataReader reader = DataProvider.Instance().AssignedSharedAreaCheck(SharedAreaID, PortalID);
            ShareInfo xShareInfo = new ShareInfo(reader);
            reader.Close();

            // The shared-role and shared-group rows for this area and portal are deleted first,
            // whatever the flags.
            DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal(SharedAreaID, PortalID);
            DataProvider.Instance().ZalneLix_MPUS_X_SharedGroupsDelete_BySAAndPortal(PortalID, SharedAreaID);
            // Push direction undone: memberships first, then the users, role copies and group
            // copies that PortalID sent to the area. Passing false keeps the role records' flags
            // as they are.
            if (xShareInfo.SharePortalUser == 1)
            {
                this.SharePortalUserInRoleRemove(PortalID, SharedAreaID);
                this.SharePortalUsersRemove(PortalID, SharedAreaID);
                this.SharePortalRoleRemove(PortalID, SharedAreaID);
                this.SharePortalGroupRemove(PortalID, SharedAreaID, false);
            }
            // Pull direction undone: roles in PortalID with no stored record are copies and are
            // deleted, while recorded roles stay but lose shared memberships through the bulk call
            // with -1 as the main portal. Groups with no stored record are then deleted too.
            if (xShareInfo.ShareSAUser == 1)
            {

                RoleProvider roleprovider = RoleProvider.Instance();
                ArrayList roleList = roleprovider.GetRoles(PortalID);
                ArrayList oryginalRoleNames = new ArrayList();

                IDataReader roleReader = DataProvider.Instance().RoleInSharedAreaGet(PortalID);
                while (roleReader.Read())
                {
                    string RoleName = roleReader["RoleName"].ToString();
                    int PortalId = int.Parse(roleReader["PortalId"].ToString());
                    int SharedRole = int.Parse(roleReader["SharedRole"].ToString());
                    int RoleId = int.Parse(roleReader["RoleId"].ToString());
                    int SharedUsersRole = int.Parse(roleReader["SharedUsersRole"].ToString());
                    oryginalRoleNames.Add(RoleName);
                }
                roleReader.Close();

                foreach (RoleInfo roleInfo in roleList)
                {
                    RoleInfo rI = roleInfo;
                    if (!oryginalRoleNames.Contains(roleInfo.RoleName))
                    {
                        RoleProvider.Instance().DeleteRole(PortalID, ref rI);
                    }
                    else
                    {
                        DataProvider.Instance().ZalneLix_MPUS_X_UserInRolesInSharedAreaBulkRemove(PortalID, rI.RoleID, -1);
                    }
                }


                ArrayList groupList = roleprovider.GetRoleGroups(PortalID);
                ArrayList oryginalGroupNames = new ArrayList();

                IDataReader groupReader = DataProvider.Instance().GroupInSharedArea_Get(PortalID);
                while (groupReader.Read())
                {
                    string GroupName = groupReader["GroupName"].ToString();
                    int PortalId = int.Parse(groupReader["PortalId"].ToString());
                    int SharedGroup = int.Parse(groupReader["SharedGroup"].ToString());
                    int GroupId = int.Parse(groupReader["GroupId"].ToString());
                    oryginalGroupNames.Add(GroupName);
                }
                groupReader.Close();

                foreach (RoleGroupInfo roleGroupInfo in groupList)
                {
                    if (!oryginalGroupNames.Contains(roleGroupInfo.RoleGroupName))
                    {
                        RoleProvider.Instance().DeleteRoleGroup(roleGroupInfo);
                    }
                }


                this.ShareListProfiles_RemoveFromSA(PortalID);

            }
            // Runs whichever flags were set.
            this.ShareListProfilesRemoveFromPortal(PortalID);


             // Removed only after the cleanup above and before the checks below, which look at the
             // portal's remaining assignments.
             DataProvider.Instance().AssignedSharedAreaRemove(SharedAreaID, PortalID);


            // The portal's group originals go only once it is in no area.
            this.RemoveOryginalGroupData(PortalID);

            // The area ID is passed, so this branch runs once the portal is no longer in this
            // particular area, even if it still belongs to others; its user and role originals go
            // only once it is in no area.
            if (!this.PortalInSharedArea(PortalID, SharedAreaID))
            {
                if (xShareInfo.ShareSAUser == 1)
                {
                    // For each portal still in the area, every one of its original users has their
                    // data in the leaving portal cleared; PortalID, not the row's PortalId, is
                    // passed.
                    IDataReader reader2 = DataProvider.Instance().GetPortalsInSharedArea(SharedAreaID);
                    while (reader2.Read())
                    {
                        int PortalId = int.Parse(reader2["PortalID"].ToString());
                        IDataReader reader3 = this.GetOryginalUserData(PortalId);
                        while (reader3.Read())
                        {
                            int UserID = int.Parse(reader3["UserID"].ToString());

                            this.ClearOryginalUserData(UserID, PortalID);
                        }
                        reader3.Close();
                    }
                    reader2.Close();
                }
                if (!this.PortalInSharedArea(PortalID, -1))
                {
                    DataProvider.Instance().ZalneLix_MPUS_X_UserInSharedAreaBulkRemove(PortalID);
                    IDataReader reader4 = DataProvider.Instance().RoleInSharedAreaGet(PortalID);
                    while (reader4.Read())
                    {
                        string RoleName = reader4["RoleName"].ToString();
                        int PortalId = int.Parse(reader4["PortalId"].ToString());
                        int SharedRole = int.Parse(reader4["SharedRole"].ToString());
                        int RoleId = int.Parse(reader4["RoleId"].ToString());
                        int SharedUsersRole = int.Parse(reader4["SharedUsersRole"].ToString());
                        DataProvider.Instance().RoleInSharedAreaRemove(RoleId);
                    }
                    reader4.Close();
                }
            }

        }
        public void RoleInSharedAreaRemove(int RoleID)
        {
            DataProvider.Instance().RoleInSharedAreaRemove(RoleID);
        }

        /// <summary>
        /// True when the provider returns any row for the area and portal pair; the reader is
        /// closed either way.
        /// </summary>
        public bool AssignedSharedAreaCheck(int SharedAreaID, int PortalID)
        {
            IDataReader reader = DataProvider.Instance().AssignedSharedAreaCheck(SharedAreaID, PortalID);
            if (reader.Read())
            {
                reader.Close();
                return true;
            }
            else
            {
                reader.Close();
                return false;
            }
        }

        /// <summary>
        /// Joins PortalID to an area. The original users, roles and groups are recorded first, the
        /// assignment row is written, and then the flagged directions run: SharePortalUser pushes
        /// users, roles, groups and memberships out, and ShareSAUser pulls users, roles and
        /// memberships in.
        /// </summary>
        public void AssignedSharedAreaSet(int SharedAreaID, int PortalID, int SharePortalUser, int ShareSAUser)
        {
            // The user and role save steps check PortalInSharedArea and would do nothing once the
            // assignment row below exists, which is why they come first.
            this.SaveOryginalUserDataBulk(PortalID, SharedAreaID);
            this.SaveOryginalRoleData(PortalID, SharedAreaID);
            this.SaveOryginalGroupData(PortalID, SharedAreaID);
            DataProvider.Instance().AssignedSharedAreaSet(SharedAreaID, PortalID, SharePortalUser, ShareSAUser);
            // Users are pushed before roles, groups and memberships.
            if (SharePortalUser == 1)
            {
                this.SharePortalUsers(PortalID, SharedAreaID, ShareSAUser);
                this.SharePortalRole(PortalID, SharedAreaID);
                this.SharePortalGroup(PortalID, SharedAreaID);
                this.SharePortalUserInRole(PortalID, SharedAreaID);
            }
            // Runs after the push steps, so a portal with both flags sends its own items before
            // receiving the others'.
            if (ShareSAUser == 1)
            {
                this.ShareSAUsers(PortalID, SharedAreaID, ShareSAUser);
                this.ShareSARole(PortalID, SharedAreaID);
                this.AddSharePortalUserInRole(PortalID, SharedAreaID);
            }
            else if (ShareSAUser == 0)
            {
                return;
    
            }
            
        }

        /// <summary>
        /// Returns an open reader over the portal's area assignments, with at least the
        /// SharedAreaID and Name columns read here; callers close it.
        /// </summary>
        public IDataReader AssignedSharedAreaGet(int PortalID)
        {
            return DataProvider.Instance().AssignedSharedAreaGet(PortalID);
        }


        public void SharedAreaEdit(int sharedAreaId, string sharedAreaName, string sharedAreaDescription)
        {
            DataProvider.Instance().SharedAreaEdit(sharedAreaId, sharedAreaName, sharedAreaDescription);
        }

        public void SharedAreaAdd(string name , string comment)
        {
            DataProvider.Instance().SharedAreaAdd(name, comment);
        }
        
        public IDataReader SharedAreasList()
        {
            return DataProvider.Instance().SharedAreasList();
        }


        /// <summary>
        /// True when the portal has at least one stored role record.
        /// </summary>
        public bool IsOryginalRoleDataSaved(int portalID)
        {
            ArrayList rolesList = this.GetRoleOryginalList(portalID);
            if (rolesList.Count == 0) return false;
            else return true;

        }

        /// <summary>
        /// Counts every group record of the portal, whether shared or not.
        /// </summary>
        public bool IsOryginalGroupDataSaved(int portalID)
        {
            ArrayList groupList = this.GetGroupList(portalID);
            if (groupList.Count == 0) return false;
            else return true;

        }

        /// <summary>
        /// Records every group of the portal with SharedGroup 0, but only while no group of it is
        /// marked shared. GetSharedGroupList counts only SharedGroup 1 records whose group still
        /// exists.
        /// </summary>
        public void SaveOryginalGroupData(int portalId, int sharedAreaId)
        {
            if (this.GetSharedGroupList(portalId).Count == 0)
            {
                this.SetOryginalGroupsData(portalId, sharedAreaId);
            }
        }

        public void RemoveOryginalGroupData(int portalId)
        {
            if (this.SharedAreaList(portalId).Count == 0)
                this.RemoveOryginalGroupsData(portalId);
        }

        /// <summary>
        /// For each group record with SharedGroup 1, removes the sharing of its roles first and
        /// then the empty group copies in the area; settings decides whether the roles' records are
        /// reset to 0.
        /// </summary>
        public void SharePortalGroupRemove(int portalId, int sharedAreaID, bool settings)
        {
            ArrayList GroupList = this.GetGroupList(portalId);
            foreach (MpusGroupInfo mpusGroupInfo in GroupList)
            {
                if (mpusGroupInfo.SharedGroup == 1)
                {
                    this.RemoveAssignRolesFromGroup(mpusGroupInfo.GroupId, mpusGroupInfo.PortalId,settings);
                    this.RemoveGroupFromSharedPortal(mpusGroupInfo, sharedAreaID);
                }
            }
        }

        /// <summary>
        /// For each portal that GetPortalsInSharedArea_WithSA lists for the area, other than the
        /// group's own portal, finds the group by name and deletes it when it holds no roles.
        /// </summary>
        private void RemoveGroupFromSharedPortal(MpusGroupInfo mpusGroupInfo, int sharedAreaID)
        {
            ArrayList PortalList = this.GetPortalsWithSA(sharedAreaID);
            foreach (int portalId in PortalList)
            {
                int groupId = this.GetRoleGroupId(mpusGroupInfo.GroupName, portalId);
                if (groupId != -1)
                    if (mpusGroupInfo.PortalId != portalId)
                    {
                      RoleGroupInfo roleGroup = RoleProvider.Instance().GetRoleGroup(portalId, groupId);
                      if (roleGroup != null)
                      {
                          // Only an empty group copy is deleted. Example: a "Staff" copy in portal
                          // 4 that holds one of portal 4's own roles is kept.
                          var Roles = RoleProvider.Instance().GetRolesByGroup(roleGroup.PortalID, roleGroup.RoleGroupID);
                          if (Roles.Count == 0)
                              RoleProvider.Instance().DeleteRoleGroup(roleGroup);
                      }
                    }
            }
        }

        /// <summary>
        /// Shares the roles of each group the portal marks shared with the given area, placing the
        /// copies into same-named groups.
        /// </summary>
        public void SharePortalGroup(int portalId, int sharedAreaID)
        {
            ArrayList GroupList = this.GetSharedGroupList(portalId);
            foreach (RoleGroupInfo roleGroupInfo in GroupList)
            {
                this.SetAssignRolesFromGroup(roleGroupInfo.RoleGroupID, roleGroupInfo.PortalID,sharedAreaID);
            }
        }

        /// <summary>
        /// The first record for the group decides: SharedGroup 1 gives true; no record or any other
        /// value gives false.
        /// </summary>
        public bool IsGroupRoleShared(int roleGroupId, int portalId)
        {
            IDataReader reader = DataProvider.Instance().GroupInSharedArea_GetByGroup(roleGroupId);
            if (reader.Read())
            {
                if (int.Parse(reader["SharedGroup"].ToString()) == 1)
                {
                    reader.Close();
                    return true;
                }
            }
            reader.Close();
            return false;
        }
        /// <summary>
        /// Same check for roles: the first record for the role ID decides by SharedRole 1.
        /// </summary>
        public bool IsRoleShared(int roleId, int portalId)
        {
            IDataReader reader = DataProvider.Instance().RoleInSharedArea_GetByRole(roleId);
            if (reader.Read())
            {
                if (int.Parse(reader["SharedRole"].ToString()) == 1)
                {
                    reader.Close();
                    return true;
                }
            }
            reader.Close();
            return false;
        }


        /// <summary>
        /// Writes a record for every group of the portal with SharedGroup 0, adding or overwriting
        /// through SetOryginalGroupData.
        /// </summary>
        public void SetOryginalGroupsData(int portalID, int sharedAreaId)
        {
            ArrayList roleGroups = RoleProvider.Instance().GetRoleGroups(portalID);
            foreach (RoleGroupInfo roleGroupInfo in roleGroups)
            {
                this.SetOryginalGroupData(portalID, roleGroupInfo.RoleGroupID, 0, sharedAreaId);
            }

        }
        /// <summary>
        /// Shares the groups whose IDs appear in groupList. Each selected ID is turned into its
        /// stored record, and each of the portal's records that matches one and is not yet shared
        /// is marked shared and its roles shared.
        /// </summary>
        public void ShareRoleGroup(ArrayList groupList, int portalId, int SharedAreaID)
        {
            ArrayList selectedGroupList = new ArrayList();
            for (int i = 0; i < groupList.Count; i++)
            {
                selectedGroupList.Add(this.GetMpusRoleGroupInfo(int.Parse(groupList[i].ToString())));
            }

            ArrayList portalGroupList = GetGroupList(portalId);

            for (int i = 0; i < portalGroupList.Count; i++)
            {
                bool add = false;
                for (int j = 0; j < selectedGroupList.Count; j++)
                {
                    if (((MpusGroupInfo)portalGroupList[i]).GroupId == ((MpusGroupInfo)selectedGroupList[j]).GroupId)
                    {
                        add = true;
                    }
                }

                // Only selected groups not yet shared are handled; already-shared groups and
                // unselected groups are left as they are, so this never unshares.
                if (((MpusGroupInfo)portalGroupList[i]).SharedGroup == 0 & add)
                {
                    this.SetOryginalGroupData(((MpusGroupInfo)portalGroupList[i]).PortalId, ((MpusGroupInfo)portalGroupList[i]).GroupId, 1, SharedAreaID);
                    DataProvider.Instance().ZalneLix_MPUS_X_SharedGroupsAdd(((MpusGroupInfo)portalGroupList[i]).PortalId, ((MpusGroupInfo)portalGroupList[i]).GroupId, SharedAreaID);
                    ArrayList areaList = SharedAreaList(((MpusGroupInfo)portalGroupList[i]).PortalId);
                    // The group's roles are shared with every area the portal belongs to, not only
                    // SharedAreaID.
                    foreach (int sharedAreaId in areaList)
                    {
                        this.SetAssignRolesFromGroup(((MpusGroupInfo)portalGroupList[i]).GroupId, ((MpusGroupInfo)portalGroupList[i]).PortalId, sharedAreaId);
                    }
                }

            }
        }


        /// <summary>
        /// Returns the first record for the group, or null when none exists.
        /// </summary>
        public MpusGroupInfo GetMpusRoleGroupInfo(int groupId)
        {
            IDataReader reader = DataProvider.Instance().GroupInSharedArea_GetByGroup(groupId);
            if (reader.Read())
            {
                MpusGroupInfo info = new MpusGroupInfo(reader);
                reader.Close();
                return info;
            }
            else
            {
                reader.Close();
                return null;
            }

        }


        /// <summary>
        /// Adds a record for the group, or overwrites the existing one for groupID. The name comes
        /// from the group's current platform name, so a renamed group has its new name stored.
        /// </summary>
        public void SetOryginalGroupData(int portalID, int groupID, int shared, int sharedAreaId)
        {
            RoleGroupInfo roleGroupInfo = RoleProvider.Instance().GetRoleGroup(portalID, groupID);

            if (!this.IsGroupAdded(groupID))
            {
                DataProvider.Instance().GroupInSharedArea_Add(roleGroupInfo.RoleGroupName, portalID, roleGroupInfo.RoleGroupID, shared);
            }
            else
                DataProvider.Instance().GroupInSharedArea_Set(roleGroupInfo.RoleGroupName, portalID, roleGroupInfo.RoleGroupID, shared);
        }

        /// <summary>
        /// Shares each role of the group with every area of the portal, mirrors the group into the
        /// given area, and marks the role's record with SharedRole 1 and SharedUsersRole 1.
        /// </summary>
        public void SetAssignRolesFromGroup(int groupID, int portalID, int sharedAreaID)
        {
            ArrayList rolesList = RoleProvider.Instance().GetRolesByGroup(portalID, groupID);
            foreach (RoleInfo roleInfo in rolesList)
            {
                this.ShareRole(portalID, roleInfo.RoleID, roleInfo.RoleName, sharedAreaID);
                this.ShareGroup(portalID, groupID, roleInfo.RoleName, sharedAreaID, true);
                DataProvider.Instance().RoleInSharedAreaUpdate(roleInfo.RoleName, portalID, 1, roleInfo.RoleID, 1);                
            }
        }
        
        /// <summary>
        /// Mirrors a group from mainPortalID into every other portal that
        /// GetPortalsInSharedArea_WithSA lists for the area, creating it by name where missing, and
        /// moves that portal's role named RoleName into it. Nothing happens when the main portal
        /// has no group with groupID.
        /// </summary>
        private void ShareGroup(int mainPortalID, int groupID, string RoleName, int sharedAreaID, bool isCalledFromShareRole)
        {
            RoleProvider roleProvider = RoleProvider.Instance();

            RoleGroupInfo mainRoleGroup = roleProvider.GetRoleGroup(mainPortalID, groupID);

            if (mainRoleGroup == null)
                return;

            ArrayList PortalList = this.GetPortalsWithSA(sharedAreaID);

            for (int i = 0; i < PortalList.Count; i++)
            {
                int pid = Convert.ToInt32(PortalList[i].ToString());
                if (pid != mainPortalID)
                {
                    DotNetNuke.Security.Membership.Data.DataProvider prov = DotNetNuke.Security.Membership.Data.DataProvider.Instance();
                    // Groups are matched by name because each portal numbers its own groups;
                    // GetRoleGroupId gives -1 when the name is absent.
                    RoleGroupInfo roleGroup = roleProvider.GetRoleGroup(pid, GetRoleGroupId(mainRoleGroup.RoleGroupName, pid));
                    if (roleGroup == null)
                        prov.AddRoleGroup(pid, mainRoleGroup.RoleGroupName, mainRoleGroup.Description, UserController.GetCurrentUserInfo().UserID);
                    // Read again by name so a group added just above is picked up with its new ID.
                    roleGroup = roleProvider.GetRoleGroup(pid, GetRoleGroupId(mainRoleGroup.RoleGroupName, pid));
                    RoleInfo roleInfo = roleProvider.GetRole(pid, RoleName);
                    if (roleInfo != null)
                    {

                        roleInfo.RoleGroupID = roleGroup.RoleGroupID;
                        // Every call in this class passes true, so the role is written through the
                        // membership data provider's UpdateRole with the current user's ID as the
                        // updater.
                        if (!isCalledFromShareRole)
                            roleProvider.UpdateRole(roleInfo);

                        else
                        {
                            prov.UpdateRole(roleInfo.RoleID, roleInfo.RoleGroupID, roleInfo.Description, roleInfo.ServiceFee, roleInfo.BillingPeriod.ToString(), roleInfo.BillingFrequency, roleInfo.TrialFee, roleInfo.TrialPeriod, roleInfo.TrialFrequency, roleInfo.IsPublic, roleInfo.AutoAssignment, roleInfo.RSVPCode, roleInfo.IconFile, UserController.GetCurrentUserInfo().UserID, (int)roleInfo.Status, (int)roleInfo.SecurityMode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ID of the first group with exactly this name in the portal, or -1.
        /// </summary>
        public int GetRoleGroupId(string groupName, int portalID)
        {
            ArrayList roleGroups = RoleProvider.Instance().GetRoleGroups(portalID);
            foreach (RoleGroupInfo roleGroup in roleGroups)
            {
                if (roleGroup.RoleGroupName == groupName)
                    return roleGroup.RoleGroupID;
            }
            return -1;
        }

        /// <summary>
        /// Stops sharing a group: each of its roles is removed from the area portals, and its
        /// record reset when settings is true.
        /// </summary>
        public void RemoveAssignRolesFromGroup(int groupID, int portalID,bool settings)
        {
            ArrayList rolesList = RoleProvider.Instance().GetRolesByGroup(portalID, groupID);
            foreach (RoleInfo roleInfo in rolesList)
            {
                this.ShareRoleRemove(portalID, roleInfo.RoleID, roleInfo.RoleName);
                if(settings)
                    this.RoleInSharedAreaReset(roleInfo);
            }

            // Runs after the roles are removed: RemoveGroupFromSharedPortal deletes only empty
            // group copies, and removing the role copies first is what can leave them empty.
            IDataReader reader = DataProvider.Instance().GroupInSharedArea_GetByGroup(groupID);
            if (reader.Read())
            {
                MpusGroupInfo mpusGroupInfo = new MpusGroupInfo(reader);
                if (mpusGroupInfo != null)
                {
                    ArrayList sharedAreaList = this.SharedAreaList(portalID);
                    foreach (int sharedAreaId in sharedAreaList)
                    {
                        this.RemoveGroupFromSharedPortal(mpusGroupInfo, sharedAreaId);
                    }
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Sets both flags of the role's record back to 0.
        /// </summary>
        private void RoleInSharedAreaReset(RoleInfo roleInfo)
        {   
                      
            DataProvider.Instance().RoleInSharedAreaUpdate(roleInfo.RoleName, roleInfo.PortalID, 0, roleInfo.RoleID, 0);
        }
        
        /// <summary>
        /// True when any record exists for the group ID.
        /// </summary>
        private bool IsGroupAdded(int groupID)
        {
            IDataReader reader = DataProvider.Instance().GroupInSharedArea_GetByGroup(groupID);
            if (reader.Read())
            {
                reader.Close();
                return true;
            }
            else
            {
                reader.Close();
                return false;
            }
        }


        /// <summary>
        /// Returns every group record of the portal as MpusGroupInfo, shared or not;
        /// GetSharedGroupList instead returns RoleGroupInfo objects for shared groups that still
        /// exist.
        /// </summary>
        public ArrayList GetGroupList(int portalID)
        {
            ArrayList dataList = new ArrayList();
            IDataReader reader = DataProvider.Instance().GroupInSharedArea_Get(portalID);
            while (reader.Read())
            {
                dataList.Add(new MpusGroupInfo(reader));
            }
            if (!reader.IsClosed)
                reader.Close();
            return dataList;
        }

        /// <summary>
        /// Looks up the role and asks whether its group is shared; a role that does not exist gives
        /// false.
        /// </summary>
        public bool IsRoleGroupShared(int roleId, int portalId)
        {
            RoleInfo roleInfo = RoleProvider.Instance().GetRole(portalId, roleId);
            if (roleInfo != null)
            {
                return this.IsGroupRoleShared(roleInfo.RoleGroupID, roleInfo.PortalID);
            }
            else
                return false;
        }

        public ArrayList GetSharedGroupList(int portalID)
        {
            ArrayList dataList = new ArrayList();
            IDataReader reader = DataProvider.Instance().GroupInSharedArea_Get(portalID);
            while (reader.Read())
            {
                int groupId = int.Parse(reader["GroupId"].ToString());
                int SharedGroup = int.Parse(reader["SharedGroup"].ToString());
                if (SharedGroup == 1)
                {

                    RoleGroupInfo roleGroupInfo = RoleProvider.Instance().GetRoleGroup(portalID, groupId);
                    if (roleGroupInfo != null)
                        dataList.Add(roleGroupInfo);

                }
            }
            reader.Close();
            return dataList;
        }
        public void RemoveSelectedOryginalGroupData(int groupId)
        {
            DataProvider.Instance().GroupInSharedArea_Delete(groupId);
        }

        public void RemoveOryginalGroupsData(int portalID)
        {
            DataProvider.Instance().GroupInSharedArea_Delete(portalID);
        }
        
        #region PrivateMethods


        /// <summary>
        /// Builds a PortalInfo from the current reader row.
        /// </summary>
        public static PortalInfo FillPortalInfo(IDataReader dr, bool CheckForOpenDataReader)
        {
            PortalInfo nPortal = null;
            bool canContinue = true;
            if (CheckForOpenDataReader)
            {
                canContinue = false;
                // With CheckForOpenDataReader true the reader is advanced once and an empty reader
                // gives null; with false the current row is used. The reader is left open either
                // way.
                if (dr.Read())
                {
                    canContinue = true;
                }
            }
            if (canContinue)
            {
                try
                {
                    nPortal = new PortalInfo();

                    // Null.SetNull swaps a DBNull column for the platform's null value of the
                    // field's type.
                    nPortal.PortalID = Convert.ToInt32(Null.SetNull(dr["PortalID"], nPortal.PortalID));
                    nPortal.PortalName = Convert.ToString(Null.SetNull(dr["PortalName"], nPortal.PortalName));
                    nPortal.LogoFile = Convert.ToString(Null.SetNull(dr["LogoFile"], nPortal.LogoFile));
                    nPortal.FooterText = Convert.ToString(Null.SetNull(dr["FooterText"], nPortal.FooterText));
                    nPortal.ExpiryDate = Convert.ToDateTime(Null.SetNull(dr["ExpiryDate"], nPortal.ExpiryDate));
                    nPortal.UserRegistration = Convert.ToInt32(Null.SetNull(dr["UserRegistration"], nPortal.UserRegistration));
                    nPortal.BannerAdvertising = Convert.ToInt32(Null.SetNull(dr["BannerAdvertising"], nPortal.BannerAdvertising));
                    nPortal.AdministratorId = Convert.ToInt32(Null.SetNull(dr["AdministratorID"], nPortal.AdministratorId));
                    nPortal.Email = Convert.ToString(Null.SetNull(dr["Email"], nPortal.Email));
                    nPortal.Currency = Convert.ToString(Null.SetNull(dr["Currency"], nPortal.Currency));
                    nPortal.HostFee = Convert.ToInt32(Null.SetNull(dr["HostFee"], nPortal.HostFee));
                    nPortal.HostSpace = Convert.ToInt32(Null.SetNull(dr["HostSpace"], nPortal.HostSpace));
                    nPortal.PageQuota = Convert.ToInt32(Null.SetNull(dr["PageQuota"], nPortal.PageQuota));
                    nPortal.UserQuota = Convert.ToInt32(Null.SetNull(dr["UserQuota"], nPortal.UserQuota));
                    nPortal.AdministratorRoleId = Convert.ToInt32(Null.SetNull(dr["AdministratorRoleID"], nPortal.AdministratorRoleId));
                    nPortal.RegisteredRoleId = Convert.ToInt32(Null.SetNull(dr["RegisteredRoleID"], nPortal.RegisteredRoleId));
                    nPortal.Description = Convert.ToString(Null.SetNull(dr["Description"], nPortal.Description));
                    nPortal.KeyWords = Convert.ToString(Null.SetNull(dr["KeyWords"], nPortal.KeyWords));
                    nPortal.BackgroundFile = Convert.ToString(Null.SetNull(dr["BackGroundFile"], nPortal.BackgroundFile));
                    nPortal.GUID = new Guid(Convert.ToString(Null.SetNull(dr["GUID"], nPortal.GUID)));
                    nPortal.PaymentProcessor = Convert.ToString(Null.SetNull(dr["PaymentProcessor"], nPortal.PaymentProcessor));
                    nPortal.ProcessorUserId = Convert.ToString(Null.SetNull(dr["ProcessorUserId"], nPortal.ProcessorUserId));
                    nPortal.ProcessorPassword = Convert.ToString(Null.SetNull(dr["ProcessorPassword"], nPortal.ProcessorPassword));
                    nPortal.SiteLogHistory = Convert.ToInt32(Null.SetNull(dr["SiteLogHistory"], nPortal.SiteLogHistory));
                    nPortal.SplashTabId = Convert.ToInt32(Null.SetNull(dr["SplashTabID"], nPortal.SplashTabId));
                    nPortal.HomeTabId = Convert.ToInt32(Null.SetNull(dr["HomeTabID"], nPortal.HomeTabId));
                    nPortal.LoginTabId = Convert.ToInt32(Null.SetNull(dr["LoginTabID"], nPortal.LoginTabId));
                    nPortal.UserTabId = Convert.ToInt32(Null.SetNull(dr["UserTabID"], nPortal.UserTabId));
                    nPortal.DefaultLanguage = Convert.ToString(Null.SetNull(dr["DefaultLanguage"], nPortal.DefaultLanguage));
                    nPortal.TimeZoneOffset = Convert.ToInt32(Null.SetNull(dr["TimeZoneOffset"], nPortal.TimeZoneOffset));
                    nPortal.AdminTabId = Convert.ToInt32(Null.SetNull(dr["AdminTabID"], nPortal.AdminTabId));
                    nPortal.HomeDirectory = Convert.ToString(Null.SetNull(dr["HomeDirectory"], nPortal.HomeDirectory));
                    nPortal.SuperTabId = Convert.ToInt32(Null.SetNull(dr["SuperTabId"], nPortal.SuperTabId));
                    // The two role-name columns are optional: a missing column throws inside its
                    // own try and the property keeps its value.
                    try
                    {
                        nPortal.AdministratorRoleName = Convert.ToString(Null.SetNull(dr["AdministratorRoleName"], nPortal.AdministratorRoleName));
                    }
                    catch
                    {
                    }
                    try
                    {
                        nPortal.RegisteredRoleName = Convert.ToString(Null.SetNull(dr["RegisteredRoleName"], nPortal.RegisteredRoleName));
                    }
                    catch
                    {
                    }
                    // The user count comes from a separate query; Pages is set to the null
                    // integer.
                    nPortal.Users = DotNetNuke.Security.Membership.Data.DataProvider.Instance().GetUserCountByPortal(nPortal.PortalID);
                    nPortal.Pages = Null.NullInteger;
                }
                catch
                {
                    // Any other failure becomes an ArgumentException with a fixed message, and the
                    // original exception is not attached.
                    throw new ArgumentException("Zone issue");
                }
            }
            return nPortal;
        }

        public static IShareInfo FillShareInfo(IDataReader dr)
        {
            return new ShareInfo(dr);
        }



        public void AddGroupInSharedArea(string groupName, int portalID, int groupId, int sharedGroup)
        {
            DataProvider.Instance().GroupInSharedArea_Add(groupName, portalID, groupId, sharedGroup);
           
        }
        
        /// <summary>
        /// Builds a UserInfo from a reader row; DisplayName, AffiliateID, Email, UpdatePassword and
        /// Authorised are optional columns that keep their defaults when missing.
        /// </summary>
        private UserInfo FillUserInfo(int portalId, IDataReader dr, bool isHydrated, bool CheckForOpenDataReader)
        {
            bool authorized = false;
            UserInfo objUserInfo = null;
            bool updatePassword = false;
            string username = Null.NullString;
            string email = Null.NullString;
            try
            {
                bool canContinue = true;
                if (CheckForOpenDataReader)
                {
                    canContinue = false;
                    if (dr.Read())
                    {
                        canContinue = true;
                    }
                }
                if (canContinue)
                {
                    objUserInfo = new UserInfo();
                    objUserInfo.PortalID = portalId;
                    objUserInfo.UserID = Convert.ToInt32(dr["UserID"]);
                    objUserInfo.FirstName = Convert.ToString(dr["FirstName"]);
                    objUserInfo.LastName = Convert.ToString(dr["LastName"]);
                    try
                    {
                        objUserInfo.DisplayName = Convert.ToString(dr["DisplayName"]);
                    }
                    catch
                    {
                    }
                    objUserInfo.IsSuperUser = Convert.ToBoolean(dr["IsSuperUser"]);
                    try
                    {
                        objUserInfo.AffiliateID = Convert.ToInt32(Null.SetNull(dr["AffiliateID"], objUserInfo.AffiliateID));
                    }
                    catch
                    {
                    }
                    username = Convert.ToString(dr["Username"]);
                    try
                    {
                        email = Convert.ToString(dr["Email"]);
                    }
                    catch
                    {
                    }
                    try
                    {
                        updatePassword = Convert.ToBoolean(dr["UpdatePassword"]);
                    }
                    catch
                    {
                    }
                    if (!(objUserInfo.IsSuperUser))
                    {
                        try
                        {
                            authorized = Convert.ToBoolean(dr["Authorised"]);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                // When this method advanced the reader itself, it also closes it, even on failure;
                // with false the caller keeps ownership of the reader.
                if (CheckForOpenDataReader && !(dr == null))
                {
                    dr.Close();
                }
            }
            // Hydration asks ASP.NET membership by user name; afterwards the column values for
            // user name, email and UpdatePassword are applied, and for non-superusers Authorised,
            // so these win over the membership values.
            if (!(objUserInfo == null))
            {
                if (isHydrated)
                {
                    System.Web.Security.MembershipUser aspNetUser = GetMembershipUser(username);
                    FillUserMembership(aspNetUser, objUserInfo);
                }
                objUserInfo.Username = username;
                objUserInfo.Email = email;
                objUserInfo.Membership.UpdatePassword = updatePassword;
                if (!(objUserInfo.IsSuperUser))
                {
                    objUserInfo.Membership.Approved = authorized;
                }
            }
            return objUserInfo;
        }

        /// <summary>
        /// Copies dates, lock state and password question from the ASP.NET membership user; a null
        /// user leaves the UserInfo unchanged.
        /// </summary>
        private void FillUserMembership(System.Web.Security.MembershipUser aspNetUser, UserInfo user)
        {
            if (!(aspNetUser == null))
            {
                user.Membership.CreatedDate = aspNetUser.CreationDate;
                user.Membership.LastActivityDate = aspNetUser.LastActivityDate;
                user.Membership.LastLockoutDate = aspNetUser.LastLockoutDate;
                user.Membership.LastLoginDate = aspNetUser.LastLoginDate;
                user.Membership.LastPasswordChangeDate = aspNetUser.LastPasswordChangedDate;
                user.Membership.LockedOut = aspNetUser.IsLockedOut;
                user.Membership.PasswordQuestion = aspNetUser.PasswordQuestion;
                if (user.IsSuperUser)
                {
                    // non-SuperUsers are always approved by default                    
                    user.Membership.Approved = aspNetUser.IsApproved;
                }
            }
        }
        private System.Web.Security.MembershipUser GetMembershipUser(UserInfo user)
        {
            return GetMembershipUser(user.Username);
        }
        /// <summary>
        /// Membership.GetUser returns null for an unknown name, which FillUserMembership accepts.
        /// </summary>
        private System.Web.Security.MembershipUser GetMembershipUser(string userName)
        {
            return System.Web.Security.Membership.GetUser(userName);
        }
        /// <summary>
        /// Returns the roles of roleList whose names the portal lacks. Example: roleList holds
        /// Editors and Authors and the portal has Editors, so only Authors is returned.
        /// </summary>
        private ArrayList RoleToAddList(ArrayList roleList, int PortalID)
        {
            ArrayList list = new ArrayList();
            ArrayList Roles = RoleProvider.Instance().GetRoles(PortalID);
            foreach (RoleInfo role in roleList)
            {
                bool exists = false;
                foreach (RoleInfo roleInfo in Roles)
                {
                    if (role.RoleName == roleInfo.RoleName)
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    list.Add(role);
                }

            }
            return list;

        }

        private void AutoAssignmentRole(UserInfo userInfo, int saPortalID)
        {
            this.AutoAssignmentRole(userInfo.UserID, saPortalID);
        }

        /// <summary>
        /// Gives the user the auto-assigned roles of saPortalID. With no home portal recorded,
        /// every auto-assigned role is given; otherwise only those whose name the home portal has
        /// recorded.
        /// </summary>
        private void AutoAssignmentRole(int userID, int saPortalID)
        {
            int orgPortalId = this.GetOryginalPortalID(userID);
            ArrayList Roles = RoleProvider.Instance().GetRoles(saPortalID);
            
            foreach (RoleInfo roleInfo in Roles)
            {
                bool autoAssign = false;
                if (orgPortalId == -1)
                {
                    autoAssign = roleInfo.AutoAssignment;
                }
                else
                {
                    autoAssign = this.IsRoleExist(orgPortalId, userID, roleInfo) && roleInfo.AutoAssignment;
                }

                // AddUserRole updates an existing membership's dates to null dates rather than
                // adding a second one.
                if (autoAssign)
                    this.AddUserRole(saPortalID, userID, roleInfo.RoleID, DotNetNuke.Common.Utilities.Null.NullDate, DotNetNuke.Common.Utilities.Null.NullDate, RoleStatus.Approved);
            }
        }

        /// <summary>
        /// True when orgPortalId's stored role records contain the role's name.
        /// </summary>
        private bool IsRoleExist(int orgPortalId, int userID, RoleInfo roleInfo)
        {
           
            IDataReader reader = this.RoleInSharedAreaGet(orgPortalId);
            while (reader.Read())
            {
                string roleName = reader["RoleName"].ToString();
                if (roleInfo.RoleName == roleName)
                {
                    reader.Close();
                    return true;
                }
            }
            reader.Close();
          
            return false;
        }
        
        /// <summary>
        /// Removes user copies between PortalID and each other portal of the area, reading each
        /// portal's ShareSAUser and SharePortalUser flags from the area rows.
        /// </summary>
        private void SharePortalUsersRemove(int PortalID, int SharedAreaID)
        {

            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea(SharedAreaID);
            while (reader.Read())
            {
                int pid = int.Parse(reader["PortalID"].ToString());
                if (pid != PortalID)
                {
                    int ShareSAUser = int.Parse(reader["ShareSAUser"].ToString());
                    if (ShareSAUser == 1)
                    {
                        this.UsersToPortalRemove(PortalID, pid);
                    }

                    int SharePortalUser = int.Parse(reader["SharePortalUser"].ToString());
                    if (SharePortalUser == 1)
                    {
                        this.UsersToPortalRemove(pid, PortalID);
                    }
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Returns PortalID values from GetPortalsInSharedArea, in read order.
        /// </summary>
        public ArrayList GetPortalsInSharedArea(int SharedAreaID)
        {
            ArrayList PortalList = new ArrayList();
            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea(SharedAreaID);
            while (reader.Read())
            {
                int PortalID = int.Parse(reader["PortalID"].ToString());
                PortalList.Add(PortalID);
            }
            reader.Close();
            return PortalList;
        }

        /// <summary>
        /// Returns PortalId values from GetPortalsInSharedArea_WithSA, in read order.
        /// </summary>
        public ArrayList GetPortalsWithSA(int SharedAreaID)
        {
            ArrayList PortalList = new ArrayList();
            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea_WithSA(SharedAreaID);
            while (reader.Read())
            {
                int PortalID = int.Parse(reader["PortalId"].ToString());
                PortalList.Add(PortalID);
            }
            reader.Close();
            return PortalList;
        }

        /// <summary>
        /// True when the portal appears in the area's GetPortalsInSharedArea_WithSA list.
        /// </summary>
        private bool IsPortalGettingItems(int SharedAreaID, int portalID)
        {
            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea_WithSA(SharedAreaID);
            while (reader.Read())
            {
                int pId = int.Parse(reader["PortalId"].ToString());
                if (portalID == pId)
                {
                    reader.Close();
                    return true;
                }
            }
            reader.Close();
            return false;
        }

        /// <summary>
        /// True when the portal appears in the area's GetPortalsInSharedArea_WithPortal list.
        /// </summary>
        private bool IsPortalSharingItems(int SharedAreaID, int portalID)
        {
            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea_WithPortal(SharedAreaID);
            while (reader.Read())
            {
                int pId = int.Parse(reader["PortalId"].ToString());
                if (portalID == pId)
                {
                    reader.Close();
                    return true;
                }
            }
            reader.Close();
            return false;
        }

        private ArrayList GetPortalsWithPortal(int SharedAreaID)
        {
            ArrayList PortalList = new ArrayList();
            IDataReader reader = DataProvider.Instance().GetPortalsInSharedArea_WithPortal(SharedAreaID);
            while (reader.Read())
            {
                int PortalID = int.Parse(reader["PortalId"].ToString());
                PortalList.Add(PortalID);
            }
            reader.Close();
            return PortalList;
        }

        /// <summary>
        /// Bulk-adds the source portal's users to the target, then applies the target's
        /// auto-assigned roles, with the current user's ID passed to the provider.
        /// </summary>
        private void UsersToPortalBulkAdd(int orgPortalID, int saPortalID, int sharedAreaId)
        {
            DataProvider.Instance().ZalneLix_MPUS_X_UserToPortalBulkAdd(orgPortalID, saPortalID, sharedAreaId);    
            DataProvider.Instance().ZalneLix_MPUS_X_AutoAssignmentRole(orgPortalID, saPortalID, UserController.GetCurrentUserInfo().UserID);
        }

        /// <summary>
        /// Removes each original user of orgPortalID from saPortalID, one call per user.
        /// </summary>
        private void UsersToPortalRemove(int orgPortalID, int saPortalID)
        {          
            IDataReader reader = this.GetOryginalUserData(orgPortalID);
            while (reader.Read())
            {
                int UserID = int.Parse(reader["UserID"].ToString());
                this.UserToPortalRemove(UserID, saPortalID);
            }
            reader.Close();
        }
        
        private void UserToPortalAdd(int UserID, int PortalID, bool Authorised)
        {
            DataProvider.Instance().UserToPortalAdd(UserID, PortalID, Authorised);
        }

        public void UserToPortalRemove(int UserID, int PortalID)
        {
            DataProvider.Instance().UserToPortalRemove(UserID, PortalID);
        }

        /// <summary>
        /// Pulls roles from other sharing portals into PortalID, for rows enabled in the
        /// shared-roles table for this area, when the source shares all roles or that role. An
        /// exception closes the open role reader and reaches the caller.
        /// </summary>
        private void ShareSARole(int PortalID, int SharedAreaID)
        {
            IDataReader reader3 = null;
            try
            {
                // Names recorded for PortalID; a role with one of these names is never copied in.
                ArrayList RoleList = new ArrayList();

                IDataReader reader = DataProvider.Instance().RoleInSharedAreaGet(PortalID);
                while (reader.Read())
                {
                    RoleList.Add(reader["RoleName"].ToString());
                }
                reader.Close();

                ArrayList portalList = this.GetPortalsWithPortal(SharedAreaID);

                RoleProvider roleProvider = RoleProvider.Instance();

                for (int i = 0; i < portalList.Count; i++)
                {
                    int pid = int.Parse(portalList[i].ToString());
                    if (pid != PortalID)
                    {
                        IDataReader reader2 = DataProvider.Instance().PortalSettingsGet(pid);

                        XPortalSettings xPortalSettings = new XPortalSettings(reader2, pid);

                        reader2.Close();

                        reader3 = DataProvider.Instance().RoleInSharedAreaGet(pid);
                        while (reader3.Read())
                        {
                            // For each of pid's role records, the shared-roles rows are loaded and
                            // searched for this portal, area and RoleID; a record without such a
                            // row is skipped.
                            IDataReader rolesReader = DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesGetAll();
                            DataTable ds = Globals.ConvertDataReaderToDataTable(rolesReader);

                            bool rolesEnabled = false;

                            foreach (DataRow  row in ds.Rows)
                            {
                                if (Convert.ToInt32(row["PortalId"]) == pid & Convert.ToInt32(row["SharedAreaId"]) == SharedAreaID & Convert.ToInt32(row["RoleId"]) == int.Parse(reader3["RoleID"].ToString()))
                                {
                                    rolesEnabled = true;
                                    break;
                                }
                            }

                            if (!rolesEnabled)
                                continue;

                            
                            
                            string RoleName = reader3["RoleName"].ToString();
                            int RoleId = int.Parse(reader3["RoleID"].ToString());
                            int SharedRole = int.Parse(reader3["SharedRole"].ToString());
                            // A role goes in when pid shares all its roles (ShareRole setting 1)
                            // or this record has SharedRole 1.
                            if (xPortalSettings.ShareRole == 1 | SharedRole == 1)
                            {
                                if (!RoleList.Contains(RoleName))
                                {
                                    RoleInfo roleInfoOrginal = roleProvider.GetRole(pid, RoleId);
                                    RoleInfo oroleInfo2 = new RoleInfo();
                                    oroleInfo2.AutoAssignment = roleInfoOrginal.AutoAssignment;
                                    oroleInfo2.BillingFrequency = roleInfoOrginal.BillingFrequency;
                                    oroleInfo2.BillingPeriod = roleInfoOrginal.BillingPeriod;
                                    oroleInfo2.Description = roleInfoOrginal.Description;
                                    oroleInfo2.IconFile = roleInfoOrginal.IconFile;
                                    oroleInfo2.IsPublic = roleInfoOrginal.IsPublic;
                                    oroleInfo2.PortalID = roleInfoOrginal.PortalID;
                                    oroleInfo2.RoleName = roleInfoOrginal.RoleName;
                                    oroleInfo2.RSVPCode = roleInfoOrginal.RSVPCode;
                                    oroleInfo2.ServiceFee = 0f;
                                    oroleInfo2.TrialFee = 0f;
                                    oroleInfo2.TrialFrequency = roleInfoOrginal.TrialFrequency;
                                    oroleInfo2.TrialPeriod = roleInfoOrginal.TrialPeriod;
                                    oroleInfo2.RoleGroupID = -1;
                                    

                                    // Checked again against PortalID's live roles, so a same-named
                                    // role without a record also blocks the copy.
                                    if (RoleProvider.Instance().GetRole(PortalID, roleInfoOrginal.RoleName) == null)
                                    {
                                        oroleInfo2.RoleID = DataProvider.Instance().RoleAdd(PortalID, oroleInfo2.RoleGroupID, oroleInfo2.RoleName, oroleInfo2.Description, oroleInfo2.ServiceFee, oroleInfo2.BillingPeriod.ToString(), oroleInfo2.BillingFrequency, oroleInfo2.TrialFee, oroleInfo2.TrialPeriod, oroleInfo2.TrialFrequency, oroleInfo2.IsPublic, oroleInfo2.AutoAssignment, oroleInfo2.RSVPCode, oroleInfo2.IconFile);
                                        if (oroleInfo2.AutoAssignment)
                                        {
                                            DataProvider.Instance().ZalneLix_MPUS_X_ShareAutoAssignementRole(oroleInfo2.RoleID, PortalID);
                                        }

                                        // When the source role sits in a group that pid marks
                                        // shared, ShareGroup mirrors that group by name across the
                                        // area.
                                        if (roleInfoOrginal.RoleGroupID != -1)
                                        {
                                            if (this.IsGroupRoleShared(roleInfoOrginal.RoleGroupID, pid))
                                            {
                                                this.ShareGroup(pid, roleInfoOrginal.RoleGroupID, roleInfoOrginal.RoleName, SharedAreaID, true);
                                            }
                                        }


                                    }
                                }
                            }
                        }
                        reader3.Close();

                    }
                }
            }
            catch
            {
                if (reader3 != null)
                    reader3.Close();
                throw;
            }
        }
        /// <summary>
        /// Returns every role name recorded for the portal, shared or not.
        /// </summary>
        private ArrayList GetRoleOryginalList(int PortalID)
        {
            ArrayList RoleOryginalList = new ArrayList();

            IDataReader reader = DataProvider.Instance().RoleInSharedAreaGet(PortalID);
            while (reader.Read())
            {
                RoleOryginalList.Add(reader["RoleName"].ToString());
            }
            reader.Close();
            return RoleOryginalList;
        }

        /// <summary>
        /// Returns only the recorded role names whose SharedRole is 1.
        /// </summary>
        private ArrayList GetSharedRoleList(int PortalID)
        {
            ArrayList SharedRoleList = new ArrayList();

            IDataReader reader = DataProvider.Instance().RoleInSharedAreaGet(PortalID);
            while (reader.Read())
            {
                int SharedRole = int.Parse(reader["SharedRole"].ToString());
                if (SharedRole == 1)
                {
                    SharedRoleList.Add(reader["RoleName"].ToString());
                }
            }
            reader.Close();
            return SharedRoleList;
        }



        /// <summary>
        /// Adds each original user of mainPortalId to roleID in portalId, fetching each user as a
        /// member of portalId.
        /// </summary>
        private void AutoAssignUserFromPortal(string roleName, int roleID, int mainPortalId, int portalId)
        {
            ArrayList users = RoleProvider.Instance().GetUsersByRoleName(portalId, roleName);

            IDataReader reader = DataProvider.Instance().GetOryginalUserData(mainPortalId);
            while (reader.Read())
            {
                int userId = int.Parse(reader["UserID"].ToString());

                UserInfo user = MembershipProvider.Instance().GetUser(portalId, userId, false);
                this.AutoAssignUser(user, roleID, portalId);
                }
            reader.Close();
            }

        /// <summary>
        /// Adds the membership with null dates and no status set, without checking for an existing
        /// one.
        /// </summary>
        private void AutoAssignUser(UserInfo user, int roleID, int portalId)
        {
            UserRoleInfo info = new UserRoleInfo();
            info.UserID = user.UserID;
            info.RoleID = roleID;
            info.PortalID = portalId;
            info.EffectiveDate = DotNetNuke.Common.Utilities.Null.NullDate;
            info.ExpiryDate = DotNetNuke.Common.Utilities.Null.NullDate;
            RoleProvider.Instance().AddUserToRole(portalId, user, info);
            }

        /// <summary>
        /// Copies the role to each other portal of the area that lacks its name, through the
        /// membership data provider, with fees 0, no group and the source's status and security
        /// mode.
        /// </summary>
        private void AddRoleToPortals(int roleId, int sharedAreaID, int mainPortalId)
        {
            RoleProvider roleProvider = RoleProvider.Instance();
            RoleInfo roleInfo = roleProvider.GetRole(mainPortalId, roleId);

            ArrayList portalList = this.GetPortalsInSharedArea(sharedAreaID);

            for (int i = 0; i < portalList.Count; i++)
            {
                int pid = Convert.ToInt32(portalList[i].ToString());
                if (pid != mainPortalId)
                {
                    if (roleProvider.GetRole(pid, roleInfo.RoleName) == null)
                    {

                        RoleInfo roleInfo2 = new RoleInfo();
                        roleInfo2.AutoAssignment = roleInfo.AutoAssignment;
                        roleInfo2.BillingFrequency = roleInfo.BillingFrequency;
                        roleInfo2.BillingPeriod = roleInfo.BillingPeriod;
                        roleInfo2.Description = roleInfo.Description;
                        roleInfo2.IconFile = roleInfo.IconFile;
                        roleInfo2.IsPublic = roleInfo.IsPublic;
                        roleInfo2.PortalID = roleInfo.PortalID;
                        roleInfo2.RoleName = roleInfo.RoleName;
                        roleInfo2.RSVPCode = roleInfo.RSVPCode;
                        roleInfo2.ServiceFee = 0f;
                        roleInfo2.TrialFee = 0f;
                        roleInfo2.TrialFrequency = roleInfo.TrialFrequency;
                        roleInfo2.TrialPeriod = roleInfo.TrialPeriod;
                        roleInfo2.RoleGroupID = -1;
                        roleInfo2.Status = roleInfo.Status;
                        roleInfo2.SecurityMode = roleInfo.SecurityMode;

                        DotNetNuke.Security.Membership.Data.DataProvider prov = DotNetNuke.Security.Membership.Data.DataProvider.Instance();

                        roleInfo2.RoleID = prov.AddRole(pid, roleInfo2.RoleGroupID, roleInfo2.RoleName, roleInfo2.Description, roleInfo2.ServiceFee, roleInfo2.BillingPeriod.ToString(), roleInfo2.BillingFrequency, roleInfo2.TrialFee, roleInfo2.TrialPeriod, roleInfo2.TrialFrequency, roleInfo2.IsPublic, roleInfo2.AutoAssignment, roleInfo2.RSVPCode, roleInfo2.IconFile, UserController.GetCurrentUserInfo().UserID, (int)roleInfo2.Status, (int)roleInfo2.SecurityMode);

                        // When mainPortalId has a record of the name and the role is
                        // auto-assigned, the main portal's original users are added to the new
                        // copy.
                        if (this.IsRoleExist(mainPortalId, 0, roleInfo2) && roleInfo2.AutoAssignment)
                            this.AutoAssignUserFromPortal(roleInfo2.RoleName, roleInfo2.RoleID, mainPortalId, pid);

                        if (roleInfo2.AutoAssignment)
                        {
                            DataProvider.Instance().ZalneLix_MPUS_X_ShareAutoAssignementRole(roleInfo2.RoleID, pid);
                        }


                    }


                }
            }
        }

        /// <summary>
        /// Returns the RoleId of the first record with the name, or -1.
        /// </summary>
        private int OryginalRoleID(int portalId, string roleName)
        {
            IDataReader reader = DataProvider.Instance().RoleInSharedAreaGet(portalId);
            while (reader.Read())
            {
                if(reader["RoleName"].ToString() == roleName)
                {
                    int roleId = int.Parse(reader["RoleId"].ToString());
                    reader.Close();
                    return roleId;
                }
            }
            reader.Close();
            return -1;
        }

        /// <summary>
        /// Deletes the role by name from each other portal that GetPortalsInSharedArea_WithSA lists
        /// for the area, unless that portal has its own record for the name.
        /// </summary>
        private void RemoveRoleFromPortals(int roleId, int sharedAreaID, int mainPortalId, string roleName)
        {

            ArrayList portalList = this.GetPortalsWithSA(sharedAreaID);

            for (int i = 0; i < portalList.Count; i++)
            {
                int pid = Convert.ToInt32(portalList[i].ToString());
                if (pid != mainPortalId)
                {
                    // Failures are swallowed per portal, so one failed deletion does not stop the
                    // rest.
                    try
                    {
                        if (!this.OryginalRoleExist(pid, roleName))
                        {
                            RoleInfo roleInfo = RoleProvider.Instance().GetRole(pid, roleName);
                            if (roleInfo != null)
                                RoleProvider.Instance().DeleteRole(pid, ref roleInfo);
                        }
                    }
                    catch {}
                }
            }
        }

        /// <summary>
        /// Removes, from the area's portals, the copies of each recorded role marked SharedRole 1.
        /// </summary>
        private void SharePortalRoleRemove(int PortalID, int SharedAreaID)
        {
            IDataReader reader2 = DataProvider.Instance().RoleInSharedAreaGet(PortalID);
            while (reader2.Read())
            {
                string RoleName = reader2["RoleName"].ToString();
                int PortalId = int.Parse(reader2["PortalId"].ToString());
                int SharedRole = int.Parse(reader2["SharedRole"].ToString());
                int RoleId = int.Parse(reader2["RoleId"].ToString());
                int SharedUsersRole = int.Parse(reader2["SharedUsersRole"].ToString());

                if (SharedRole == 1)
                {
                    this.RemoveRoleFromPortals(RoleId, SharedAreaID, PortalID, RoleName);
                }
            }
            reader2.Close();
        }

        /// <summary>
        /// For each recorded role of PortalID, sets SharedRole from CheckExistRole when it is not
        /// already 1, then copies the role to the area's portals.
        /// </summary>
        private void ShareRoles(int PortalID, int SharedAreaID)
        {

            ArrayList portalList = this.GetPortalsWithSA(SharedAreaID);

            RoleProvider roleProvider = RoleProvider.Instance();
            


            IDataReader reader2 = DataProvider.Instance().RoleInSharedAreaGet(PortalID);
            while (reader2.Read())
            {
                
                string RoleName = reader2["RoleName"].ToString();
                int PortalId = int.Parse(reader2["PortalId"].ToString());
                int SharedRole = int.Parse(reader2["SharedRole"].ToString());
                int RoleId = int.Parse(reader2["RoleId"].ToString());
                int SharedUsersRole = int.Parse(reader2["SharedUsersRole"].ToString());

                if (SharedRole != 1)
                {
                    DataProvider.Instance().RoleInSharedAreaUpdate(RoleName, PortalId, CheckExistRole(RoleName, PortalID), RoleId, SharedUsersRole);                    
                }

                 // Runs for every record, whether or not it was just marked; AddRoleToPortals
                 // still skips portals that already have the name.
                 this.AddRoleToPortals(RoleId, SharedAreaID, PortalId);
                

            }
            reader2.Close();
        }



        /// <summary>
        /// Reads the portal's settings and copies its roles to the area when ShareRole is 1.
        /// </summary>
        private void SharePortalRole(int PortalID, int SharedAreaID)
        {

           IDataReader reader = DataProvider.Instance().PortalSettingsGet(PortalID);

           XPortalSettings xPortalSettings = new XPortalSettings(reader, PortalID);
            reader.Close();
            // When XPortalSettings has UpdateSetting set, its values are written back before they
            // are used.
            if (xPortalSettings.UpdateSetting)
            {
                DataProvider.Instance().PortalSettingsSet(xPortalSettings.PortalID, xPortalSettings.ShareRole, xPortalSettings.ShareGroup, xPortalSettings.ShareUserInRole);
            }

            if (xPortalSettings.ShareRole == 1)
            {
                this.ShareRoles(PortalID, SharedAreaID);
            }
        }


        /// <summary>
        /// Four pass-through provider calls for list profiles, one per method;
        /// AssignedSharedAreaRemove calls the two Remove forms.
        /// </summary>
        public void ShareListProfilesFromPortal(int pSourcePortalId)
        {
            DataProvider.Instance().ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles(pSourcePortalId);
        }


        public void ShareListProfilesRemoveFromPortal(int pSourcePortalId)
        {
            DataProvider.Instance().ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_Remove(pSourcePortalId);
        }

        public void ShareListProfiles_FromSA(int pSourcePortalId)
        {
            DataProvider.Instance().ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_FromSA(pSourcePortalId);
        }

        public void ShareListProfiles_RemoveFromSA(int pSourcePortalId)
        {
            DataProvider.Instance().ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_RemoveFromSA(pSourcePortalId);
        }


        #endregion
    }
}
