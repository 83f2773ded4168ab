/*
 * A DotNetNuke module control that shows one portal's role-sharing choices and keeps the user's
 * checkbox choices in session. Setting PrtId stores the portal id in session and runs BindData.
 * BindData fills three grids from the roles the engine records for the portal, and fills a fourth
 * grid from the portal's role groups. The public Checked and CheckEnable methods take a role or
 * group id as a string and decide whether a box is ticked or enabled; the Checked ones also write
 * the id into a semicolon-terminated selection string in session. The callback handler toggles ids
 * in those same strings, and Page_Load shows or hides two client panels based on the portal
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DotNetNuke;
using DotNetNuke.Security;
using DotNetNuke.Security.Roles;
using DotNetNuke.Services.Localization;
using DotNetNuke.Services.Mail;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;

using System.Data.SqlClient;
using ZalneLix.MPUS.X.Engine;
using ZalneLix.MPUS.X.MPUSObject;
using ZalneLix.MPUS.X.UI.Utils;


namespace ZalneLix.MPUS.X.UI.UserControls
{
    /// <summary>
    /// Inherits Session, Page and the module lifecycle from the DotNetNuke PortalModuleBase, and
    /// every piece of shared state below lives in Session.
    /// </summary>
    public class SAPortalEdit : PortalModuleBase
    {
        /// <summary>
        /// The portal id is kept in session rather than in a field, so it survives postbacks and
        /// callbacks, in which the control instance is rebuilt; -1 means no portal has been chosen
        /// yet.
        /// </summary>
        public int PrtId
        {
            set
            {
                // Must be written before BindData runs, because BindData and everything it calls
                // read the id back through this property's getter.
                Session["SAPortalEdit_PortalId"] = value;
                // Binds the grids at once, so the grid fields must already be wired up when the
                // property is set.
                BindData();

                XPortalSettings s = new XPortalSettings(Engine.Engine.Instance().GetPortalSettings(PrtId), PrtId);
            }

            get
            {
                // A missing session entry gives -1, and Page_Load then skips emitting its panel
                // script.
                if (Session["SAPortalEdit_PortalId"] != null)
                    return Convert.ToInt32(Session["SAPortalEdit_PortalId"]);

                return -1;
            }
        }

        #region Protected Methods

        /// <summary>
        /// Lists the roles that the engine's RoleInSharedAreaGet returns for this portal, keyed by
        /// RoleID.
        /// </summary>
        protected DataGrid grdRoles;
        /// <summary>
        /// Holds the same engine-recorded roles as grdRoles, minus auto-assigned roles.
        /// </summary>
        protected DataGrid grdUsersInRole;
        /// <summary>
        /// Lists the portal's role groups, keyed by RoleGroupID.
        /// </summary>
        protected DataGrid grdGroup;
        /// <summary>
        /// Lists every role of the portal that is not auto-assigned, taken straight from
        /// RoleController rather than from the engine.
        /// </summary>
        protected DataGrid _grdRolesUSR;

        /// <summary>
        /// Carries checkbox clicks from the browser to the server without a full postback, and they
        /// are handled in _psCallbackCheckboxes_Callback.
        /// </summary>
        protected ComponentArt.Web.UI.N35.CallBack _psCallbackCheckboxes;

        #endregion

        #region Event Handlers

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load and Callback handlers are
        /// attached before those events can fire.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false for every group id, whatever it is given.
        /// </summary>
        public bool CheckEnableGroup(string RoleGroupID)
        {
            return false;
        }
        /// <summary>
        /// A group counts as checked only when a shared area id is in session and that area's
        /// shared groups include the id. A checked id is appended to the group selection without a
        /// presence check, so "4;" becomes "4;9;" for group 9.
        /// </summary>
        public bool CheckedGroup(string RoleGroupID)
        {
            int xPortalId = PrtId;
            int ID = Convert.ToInt32(RoleGroupID);
            int SharedAreaID = -1;
            bool inSharedArea = false;
            // With no shared area in session, inSharedArea stays false and the group is reported
            // unchecked without touching the selection.
            if (this.Session["SharedAreaId"] != null)
            {
                SharedAreaID = Convert.ToInt32(this.Session["SharedAreaId"]);
                DataTable dt = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(DataProvider.Instance().ZalneLix_MPUS_X_SharedGroupsGet_BySA(SharedAreaID));
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToInt32(dr["GroupId"]) == Convert.ToInt32(RoleGroupID))
                    {
                        inSharedArea = true;
                        break;
                    }
                }
            };
            if (inSharedArea)
            {
                if (Session[Consts._c_GroupRolesSelection] == null)
                {
                    Session[Consts._c_GroupRolesSelection] = RoleGroupID + ";";
                }
                else
                {
                    Session[Consts._c_GroupRolesSelection] += RoleGroupID + ";";
                };
            };
            return inSharedArea;
        }
        /// <summary>
        /// When a shared area is in session, the role must belong to that area's shared roles. Then
        /// the role is checked only if some row of the full shared-roles list matches both this
        /// portal and this role. On a match the id is toggled in the USR selection.
        /// </summary>
        public bool CheckedUSR(string RoleIdString)
        {
            int xPortalId = this.PrtId;
            int SharedAreaID = -1;
            // Without a shared area in session this filter is skipped entirely, and only the
            // portal-wide shared-roles list decides.
            if (this.Session["SharedAreaId"] != null)
            {
                SharedAreaID = Convert.ToInt32(this.Session["SharedAreaId"]);
                DataTable dt = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesGet_BySharedArea(SharedAreaID));
                bool inSharedArea = false;
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToInt32(dr["RoleId"]) == Convert.ToInt32(RoleIdString))
                    {
                        inSharedArea = true;
                        break;
                    }
                }
                if (!inSharedArea)
                    return false;
            }

            RoleController RC = new RoleController();
            RoleInfo xRole = RC.GetRoleById(xPortalId, Convert.ToInt32(RoleIdString));

            // Scans every shared-role row across all portals, so the portal id has to be compared
            // as well as the role id.
            DataTable DT = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesGetAll());

            foreach (DataRow row in DT.Rows)
            {
                if (Convert.ToInt32(row["PortalId"]) == xPortalId & Convert.ToInt32(row["RoleId"]) == xRole.RoleID)
                {
                    if (Session[Consts._c_USRRoleSelection] == null)
                    {
                        Session[Consts._c_USRRoleSelection] = xRole.RoleID + ";";
                    }
                    else
                    {
                        string pss = Session[Consts._c_USRRoleSelection].ToString();
                        // The selection is toggled, not set: an id already present is removed.
                        // Example: "3;7;" with role 7 becomes "3;". Ids are matched whole, so 7 is
                        // not found inside "17;".
                        if ((";" + pss).IndexOf(";" + xRole.RoleID + ";") != -1)
                        {
                            pss = (";" + pss).Replace(";" + xRole.RoleID + ";", ";").Substring(1);
                        }
                        else
                        {
                            pss += xRole.RoleID + ";";
                        };
                        Session[Consts._c_USRRoleSelection] = pss;
                    };
                    // Returns at the first matching row, so the selection is toggled at most once
                    // per call.
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// IsRolesGrid picks the flag to test: SharedRole for the roles grid, or SharedUsersRole
        /// otherwise. A role in the session's shared area is checked when its row carries a 1 in
        /// that column; the call then toggles the id in the role selection string.
        /// </summary>
        public bool Checked(string RoleIdString, bool IsRolesGrid)
        {
            int SharedAreaID = -1;
            if (this.Session["SharedAreaId"] != null)
            {
                SharedAreaID = Convert.ToInt32(this.Session["SharedAreaId"]);
                DataTable dt = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesGet_BySharedArea(SharedAreaID));
                bool inSharedArea = false;
                foreach (DataRow drow in dt.Rows)
                {
                    if (Convert.ToInt32(drow["RoleId"]) == Convert.ToInt32(RoleIdString))
                    {
                        inSharedArea = true;
                        break;
                    }
                }
                if (!inSharedArea)
                    return false;
            }

            int RoleId = Convert.ToInt32(RoleIdString);
            int xPortalId = this.PrtId;
            RoleController RC = new RoleController();
            RoleInfo xRole = RC.GetRoleById(xPortalId, RoleId);

            IDataReader dr = DataProvider.Instance().PortalSettingsGet(xPortalId);
            XPortalSettings s = new XPortalSettings(dr, xPortalId);
            // When roles are shared portal-wide (ShareRole is 1), nothing outside the roles grid
            // is ever checked. The reader is closed on both branches because the variable is
            // reused for a second query below.
            if (s.ShareRole == 1 & !IsRolesGrid)
            {
                dr.Close();
                return false;
            }
            else
            {
                dr.Close();
            }

            dr = Engine.Engine.Instance().RoleInSharedAreaGet(xPortalId);
            // Only the first row whose RoleId matches decides the answer; later rows with the same
            // id are never read.
            while (dr.Read())
            {
                int id = Convert.ToInt32(dr["RoleId"].ToString());
                int share = Convert.ToInt32(dr["SharedRole"].ToString());
                // Switches to the users-in-role flag for any grid other than the roles grid.
                if (!IsRolesGrid)
                {
                    share = Convert.ToInt32(dr["SharedUsersRole"].ToString());
                }
                if (id == xRole.RoleID)
                {
                    if (share == 1)
                    {
                        // The reader is closed before the session work because every path through
                        // this branch returns.
                        dr.Close();
                        if (Session[Consts._c_RoleSelection] == null)
                        {
                            Session[Consts._c_RoleSelection] = id + ";";
                        }
                        else
                        {
                            string pss = Session[Consts._c_RoleSelection].ToString();
                            // Uses the same whole-id toggle as CheckedUSR, so for role 12, "5;12;"
                            // becomes "5;", while "5;" becomes "5;12;".
                            if ((";" + pss).IndexOf(";" + id + ";") != -1)
                            {
                                pss = (";" + pss).Replace(";" + id + ";", ";").Substring(1);
                            }
                            else
                            {
                                pss += id + ";";
                            };
                            Session[Consts._c_RoleSelection] = pss;
                        };
                        return true;
                    }
                    else
                    {
                        dr.Close();
                        return false;
                    }

                }
            }

            dr.Close();
            // A role missing from the engine's list is reported unchecked.
            return false;
        }


        /// <summary>
        /// A role box is disabled whenever ShareRole is 1. Otherwise it is enabled exactly when
        /// CheckRoleNameDuplication finds no other role with this name. For example, with ShareRole
        /// 0 and a unique name, the result is true.
        /// </summary>
        public bool CheckEnable(string RoleID)
        {
            int ID = Convert.ToInt32(RoleID);

            int xPortalId = this.PrtId;

            IDataReader dr = DataProvider.Instance().PortalSettingsGet(xPortalId);
            XPortalSettings s = new XPortalSettings(dr, xPortalId);
            if (s.ShareRole == 1)
            {
                dr.Close();
                return false;
            }

            int SharedAreaID = -1;
            if (this.Session["SharedAreaId"] != null)
                SharedAreaID = Convert.ToInt32(this.Session["SharedAreaId"]);

            RoleProvider RP = RoleProvider.Instance();
            RoleInfo xRole = new RoleController().GetRoleById(xPortalId, ID);

            // Both branches of the OryginalRoleShared test return the same result for the same
            // duplication answer, so only CheckRoleNameDuplication decides the outcome.
            if (!Engine.Engine.Instance().OryginalRoleShared(xPortalId, xRole.RoleName))
                if (!Engine.Engine.Instance().CheckRoleNameDuplication(xPortalId, xRole.RoleName))
                {
                    dr.Close();
                    return true;
                }
                else
                { dr.Close(); return false; }
            else
            {
                if (!Engine.Engine.Instance().CheckRoleNameDuplication(xPortalId, xRole.RoleName))
                {
                    dr.Close();
                    return true;
                }
                else
                { dr.Close(); return false; }
            }
        }
        /// <summary>
        /// Applies the same shared-area filter as the other Checked methods, then asks the engine
        /// whether the role is shared for this portal. A true answer toggles the id in the
        /// users-in-role selection, and the engine's answer is returned whether the id was just
        /// added or removed.
        /// </summary>
        public bool CheckedUsersInRole(string RoleID)
        {
            int xPortalId = this.PrtId;
            int SharedAreaID = -1;
            if (this.Session["SharedAreaId"] != null)
            {
                SharedAreaID = Convert.ToInt32(this.Session["SharedAreaId"]);
                DataTable dt = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesGet_BySharedArea(SharedAreaID));
                bool inSharedArea = false;
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToInt32(dr["RoleId"]) == Convert.ToInt32(RoleID))
                    {
                        inSharedArea = true;
                        break;
                    }
                }
                if (!inSharedArea)
                    return false;
            }


            // int.Parse throws on a non-numeric id, which leaves this method with an exception,
            // whereas CheckEnableUsersInRole catches its errors.
            bool result = Engine.Engine.Instance().CheckRoleShared(int.Parse(RoleID), xPortalId);

            if (result)
            {
                if (Session[Consts._c_UsersInRoleSelection] == null)
                {
                    Session[Consts._c_UsersInRoleSelection] = RoleID + ";";
                }
                else
                {
                    string pss = Session[Consts._c_UsersInRoleSelection].ToString();
                    if ((";" + pss).IndexOf(";" + RoleID + ";") != -1)
                    {
                        pss = (";" + pss).Replace(";" + RoleID + ";", ";").Substring(1);
                    }
                    else
                    {
                        pss += RoleID + ";";
                    };
                    Session[Consts._c_UsersInRoleSelection] = pss;
                };
            };

            return result;
        }


        /// <summary>
        /// Disables the box in three cases: users in roles are shared portal-wide (ShareUserInRole
        /// is 1), the role is auto-assigned, or its name is duplicated. Otherwise it is enabled.
        /// </summary>
        public bool CheckEnableUsersInRole(string RoleID)
        {
            try
            {
                int ID = Convert.ToInt32(RoleID);
                int xPortalId = this.PrtId;
                RoleController RC = new RoleController();

                RoleInfo xRole = RC.GetRoleById(xPortalId, ID);

                IDataReader dr = DataProvider.Instance().PortalSettingsGet(xPortalId);
                XPortalSettings s = new XPortalSettings(dr, xPortalId);
                if (s.ShareUserInRole == 1)
                {
                    dr.Close();
                    return false;
                }
                else
                {
                    // Auto-assigned roles stay disabled here, matching BindData, which leaves them
                    // out of grdUsersInRole.
                    if (xRole.AutoAssignment)
                    {
                        dr.Close();
                        return false;
                    }

                    if (Engine.Engine.Instance().CheckRoleNameDuplication(xPortalId, xRole.RoleName))
                    {
                        dr.Close();
                        return false;
                    }
                    else
                    { dr.Close(); return true; }
                }
            }
            catch
            {
                // Any exception, such as a non-numeric id or a failed lookup, enables the box
                // instead of failing the grid bind.
                return true;
            }
        }
        #endregion

        /// <summary>
        /// The callback parameter is a marker followed by an id, for example "ROLE12". The markers
        /// are tested in order (GROUP, ROLE, USR, then UsersInRole), so the first one contained in
        /// the parameter wins. Contains is case-sensitive, so "UsersInRole12" does not match ROLE
        /// and reaches the last branch.
        /// </summary>
        private void _psCallbackCheckboxes_Callback(object sender, ComponentArt.Web.UI.N35.CallBackEventArgs e)
        {
            if (e.Parameter.Contains("GROUP"))
            {
                // Removing the marker leaves the id; with "GROUP7" and a selection of "3;7;", the
                // selection becomes "3;".
                string id = e.Parameter.Replace("GROUP", "");
                if (Session[Consts._c_GroupRolesSelection] == null)
                {
                    Session[Consts._c_GroupRolesSelection] = id + ";";
                }
                else
                {
                    string s = Session[Consts._c_GroupRolesSelection].ToString();
                    // A leading ";" is added before searching so that the first id is also matched
                    // whole; Substring(1) then removes that added character again.
                    if ((";" + s).IndexOf(";" + id + ";") != -1)
                    {
                        s = (";" + s).Replace(";" + id + ";", ";").Substring(1);
                    }
                    else
                    {
                        s += id + ";";
                    };
                    Session[Consts._c_GroupRolesSelection] = s;
                }
            }
            else if (e.Parameter.Contains("ROLE"))
            {
                string id = e.Parameter.Replace("ROLE", "");
                if (Session[Consts._c_RoleSelection] == null)
                {
                    Session[Consts._c_RoleSelection] = id + ";";
                }
                else
                {
                    string s = Session[Consts._c_RoleSelection].ToString();
                    if ((";" + s).IndexOf(";" + id + ";") != -1)
                    {
                        s = (";" + s).Replace(";" + id + ";", ";").Substring(1);
                    }
                    else
                    {
                        s += id + ";";
                    };
                    Session[Consts._c_RoleSelection] = s;
                }
            }
            else if (e.Parameter.Contains("USR"))
            {
                // Toggles the same session string that CheckedUSR writes, so clicks and grid
                // binding share one selection.
                string id = e.Parameter.Replace("USR", "");
                if (Session[Consts._c_USRRoleSelection] == null)
                {
                    Session[Consts._c_USRRoleSelection] = id + ";";
                }
                else
                {
                    string s = Session[Consts._c_USRRoleSelection].ToString();
                    if ((";" + s).IndexOf(";" + id + ";") != -1)
                    {
                        s = (";" + s).Replace(";" + id + ";", ";").Substring(1);
                    }
                    else
                    {
                        s += id + ";";
                    };
                    Session[Consts._c_USRRoleSelection] = s;
                }
            }
            else if (e.Parameter.Contains("UsersInRole"))
            {
                // Toggles the string that CheckedUsersInRole fills during binding.
                string id = e.Parameter.Replace("UsersInRole", "");
                if (Session[Consts._c_UsersInRoleSelection] == null)
                {
                    Session[Consts._c_UsersInRoleSelection] = id + ";";
                }
                else
                {
                    string s = Session[Consts._c_UsersInRoleSelection].ToString();
                    if ((";" + s).IndexOf(";" + id + ";") != -1)
                    {
                        s = (";" + s).Replace(";" + id + ";", ";").Substring(1);
                    }
                    else
                    {
                        s += id + ";";
                    };
                    Session[Consts._c_UsersInRoleSelection] = s;
                }
               
            }
        }

        private void _grdRolesUSR_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
        }

        /// <summary>
        /// Runs from OnInit. The AppKey is set before the callback control handles any request, and
        /// the page Load, grid ItemDataBound and Callback handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            _psCallbackCheckboxes.AppKey = ZalneLix.MPUS.X.UI.Utils.Consts.C_APP_KEY;
            Load += new System.EventHandler(Page_Load);
            _grdRolesUSR.ItemDataBound += new DataGridItemEventHandler(this._grdRolesUSR_ItemDataBound);
            _psCallbackCheckboxes.Callback += new ComponentArt.Web.UI.N35.CallBack.CallbackEventHandler(this._psCallbackCheckboxes_Callback);
        }

        /// <summary>
        /// Copies the portal's roles, minus auto-assigned ones, into an ArrayList of RoleInfo and
        /// binds it to _grdRolesUSR. The DataKeyField "RoleID" must match a RoleInfo property name.
        /// </summary>
        private void bindRoles(int portalID)
        {
            IList<RoleInfo> roleList = new RoleController().GetRoles(portalID);
            var result = new ArrayList();
            foreach (RoleInfo roleInfo in roleList)
            {
                if (!roleInfo.AutoAssignment)
                {
                    result.Add(roleInfo);
                }
            }
            _grdRolesUSR.DataKeyField = "RoleID";
            _grdRolesUSR.DataSource = result;
            _grdRolesUSR.DataBind();
        }

        /// <summary>
        /// Binds every grid for the portal in PrtId. The engine's role list is read twice, once per
        /// role grid, because a data reader is forward-only and is closed after its first pass.
        /// Each bound table is also stored in session under its own key.
        /// </summary>
        private void BindData()
        {
            int xPortalId = PrtId;
            DataTable assignedDT = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(Engine.Engine.Instance().AssignedSharedAreaGet(xPortalId));
            // Only the first assigned shared-area row is read, and only when one exists.
            if (assignedDT.Rows.Count > 0)
            {
                int portalUserShared = Convert.ToInt32(assignedDT.Rows[0]["SharePortalUser"]);
                int saUserShared = Convert.ToInt32(assignedDT.Rows[0]["ShareSAUser"]);
            }

            DataProvider.Instance().ZalneLix_MPUS_X_SharedRolesCountByPortalId(xPortalId);
            
            // Fills _grdRolesUSR first, directly from RoleController, independent of the engine's
            // list.
            bindRoles(xPortalId  );

            grdRoles.DataKeyField = "RoleID";

            #region Role Grid

            // Column types follow RoleInfo; fees are doubles and periods are ints, so the row
            // assignments below must supply values convertible to those types.
            DataTable InfoTableRols = new DataTable();
            InfoTableRols.Columns.Add("RoleId", typeof(string));
            InfoTableRols.Columns.Add("RoleName", typeof(string));
            InfoTableRols.Columns.Add("PortalId", typeof(string));
            InfoTableRols.Columns.Add("PortalName", typeof(string));
            InfoTableRols.Columns.Add("Description", typeof(string));
            InfoTableRols.Columns.Add("ServiceFee", typeof(double));
            InfoTableRols.Columns.Add("BillingPeriod", typeof(int));
            InfoTableRols.Columns.Add("BillingFrequency", typeof(string));
            InfoTableRols.Columns.Add("TrialFee", typeof(double));
            InfoTableRols.Columns.Add("TrialPeriod", typeof(int));
            InfoTableRols.Columns.Add("TrialFrequency", typeof(string));
            InfoTableRols.Columns.Add("IsPublic", typeof(bool));
            InfoTableRols.Columns.Add("AutoAssignment", typeof(bool));

            RoleController mRObj = new RoleController();
            PortalController mPObj = new PortalController();

            int SharedAreaID = -1;
            if (this.Session["SharedAreaId"] != null)
                SharedAreaID = Convert.ToInt32(this.Session["SharedAreaId"]);

            ArrayList roles = new ArrayList();

            // Only roles recorded for this portal are shown; ids that no longer resolve to a role
            // are skipped.
            IDataReader dreader = Engine.Engine.Instance().RoleInSharedAreaGet(xPortalId);

            while (dreader.Read())
            {
                int id = Convert.ToInt32(dreader["RoleId"].ToString());

                RoleInfo role = mRObj.GetRoleById(xPortalId, id);

                if (role != null)
                    roles.Add(role);
            }
            dreader.Close();

            foreach (RoleInfo RI in roles)
            {
                DataRow Rows = InfoTableRols.NewRow();
                Rows["RoleId"] = RI.RoleID;
                Rows["RoleName"] = RI.RoleName;
                Rows["PortalId"] = RI.PortalID;
                mPObj.GetPortal(RI.PortalID);
                Rows["Description"] = RI.Description;
                // DotNetNuke's NullSingle marks a fee that was never set; it is stored as 0 so the
                // grid shows a number instead of that marker value.
                if (RI.ServiceFee == DotNetNuke.Common.Utilities.Null.NullSingle)
                    Rows["ServiceFee"] = 0;
                else
                    Rows["ServiceFee"] = RI.ServiceFee;
                Rows["BillingPeriod"] = RI.BillingPeriod;
                Rows["BillingFrequency"] = RI.BillingFrequency;
                if (RI.TrialFee == DotNetNuke.Common.Utilities.Null.NullSingle)
                    Rows["TrialFee"] = 0;
                else Rows["TrialFee"] = RI.TrialFee;
                Rows["TrialPeriod"] = RI.TrialPeriod;
                Rows["TrialFrequency"] = RI.TrialFrequency;
                Rows["IsPublic"] = RI.IsPublic;
                Rows["AutoAssignment"] = RI.AutoAssignment;
                InfoTableRols.Rows.Add(Rows);
            }

            // Marks every added row as unchanged, so the table stored in session starts with no
            // pending changes.
            InfoTableRols.AcceptChanges();

            grdRoles.DataSource = InfoTableRols;
            grdRoles.DataBind();

            // A DataTable can belong to only one DataSet, so each table gets its own DataSet
            // before it is stored in session.
            DataSet dst = new DataSet();
            dst.Tables.Add(InfoTableRols);
            Session["SOURCE_FOR_MANAGE_ROLES"] = dst;
            #endregion

            #region Users in Roles Grid

            grdUsersInRole.DataKeyField = "RoleID";

            DataTable InfoTableUsers = new DataTable();
            InfoTableUsers.Columns.Add("RoleId", typeof(string));
            InfoTableUsers.Columns.Add("RoleName", typeof(string));
            InfoTableUsers.Columns.Add("PortalId", typeof(string));
            InfoTableUsers.Columns.Add("PortalName", typeof(string));
            InfoTableUsers.Columns.Add("Description", typeof(string));
            InfoTableUsers.Columns.Add("ServiceFee", typeof(double));
            InfoTableUsers.Columns.Add("BillingPeriod", typeof(int));
            InfoTableUsers.Columns.Add("BillingFrequency", typeof(string));
            InfoTableUsers.Columns.Add("TrialFee", typeof(double));
            InfoTableUsers.Columns.Add("TrialPeriod", typeof(int));
            InfoTableUsers.Columns.Add("TrialFrequency", typeof(string));
            InfoTableUsers.Columns.Add("IsPublic", typeof(bool));
            InfoTableUsers.Columns.Add("AutoAssignment", typeof(bool));

            ArrayList rolesForUsers = new ArrayList();

            // A fresh reader is needed because dreader was fully consumed and closed above.
            IDataReader dr = Engine.Engine.Instance().RoleInSharedAreaGet(xPortalId);

            while (dr.Read())
            {
                int id = Convert.ToInt32(dr["RoleId"].ToString());

                RoleInfo role = mRObj.GetRoleById(xPortalId, id);

                if (role != null)
                    rolesForUsers.Add(role);
            }

            dr.Close();

            foreach (RoleInfo RI in rolesForUsers)
            {
                // Auto-assigned roles are left out of this grid, which keeps it in line with
                // CheckEnableUsersInRole.
                if (!RI.AutoAssignment)
                {
                    DataRow Rows = InfoTableUsers.NewRow();
                    Rows["RoleId"] = RI.RoleID;
                    Rows["RoleName"] = RI.RoleName;
                    Rows["PortalId"] = RI.PortalID;
                    mPObj.GetPortal(RI.PortalID);
                    Rows["Description"] = RI.Description;
                    if (RI.ServiceFee == DotNetNuke.Common.Utilities.Null.NullSingle)
                        Rows["ServiceFee"] = 0;
                    else
                        Rows["ServiceFee"] = RI.ServiceFee;
                    Rows["BillingPeriod"] = RI.BillingPeriod;
                    Rows["BillingFrequency"] = RI.BillingFrequency;
                    if (RI.TrialFee == DotNetNuke.Common.Utilities.Null.NullSingle)
                        Rows["TrialFee"] = 0;
                    else Rows["TrialFee"] = RI.TrialFee;
                    Rows["TrialPeriod"] = RI.TrialPeriod;
                    Rows["TrialFrequency"] = RI.TrialFrequency;
                    Rows["IsPublic"] = RI.IsPublic;
                    Rows["AutoAssignment"] = RI.AutoAssignment;
                    InfoTableUsers.Rows.Add(Rows);
                }
            }

            InfoTableUsers.AcceptChanges();

            grdUsersInRole.DataSource = InfoTableUsers;
            grdUsersInRole.DataBind();

            DataSet dst1 = new DataSet();
            dst1.Tables.Add(InfoTableUsers);
            Session["SOURCE_FOR_MANAGE_USERS_ROLES"] = dst1;
            #endregion

            #region Group Grid
            grdGroup.DataKeyField = "RoleGroupID";

            DataTable InfoTableGroup = new DataTable();
            InfoTableGroup.Columns.Add("RoleGroupID", typeof(string));
            InfoTableGroup.Columns.Add("RoleGroupName", typeof(string));
            InfoTableGroup.Columns.Add("Description", typeof(string));

            // Role groups come from RoleController, not from the engine, so every group of the
            // portal is listed whatever its shared state.
            foreach (RoleGroupInfo rg in RoleController.GetRoleGroups(xPortalId))
            {
                DataRow Rows = InfoTableGroup.NewRow();
                Rows["RoleGroupID"] = rg.RoleGroupID;
                Rows["RoleGroupName"] = rg.RoleGroupName;
                Rows["Description"] = rg.Description;

                InfoTableGroup.Rows.Add(Rows);
            }

            InfoTableGroup.AcceptChanges();

            grdGroup.DataSource = InfoTableGroup;
            grdGroup.DataBind();

            DataSet dst2 = new DataSet();
            dst2.Tables.Add(InfoTableGroup);
            Session["SOURCE_FOR_MANAGE_GROUP"] = dst2;
            #endregion
        }

        #region Events

        /// <summary>
        /// Runs only on the first full request for the page, never on a postback or a checkbox
        /// callback, and only once a portal id is in session. The settings flags choose which
        /// client panels are visible.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            int SharedAreaID = -1;
            if (this.Session["SharedAreaId"] != null)
                SharedAreaID = Convert.ToInt32(this.Session["SharedAreaId"]);

            if (!Page.IsPostBack & !_psCallbackCheckboxes.IsCallback)
            {
                if (PrtId != -1)
                {
                    XPortalSettings s = new XPortalSettings(Engine.Engine.Instance().GetPortalSettings(PrtId), PrtId);
                     string sc = "<script language='javascript' type='text/javascript'>";
                    // A flag of 1 hides the panel, and any other value shows it. For example,
                    // ShareRole 1 with ShareUserInRole 0 hides rolePanel and shows
                    // userInRolePanel.
                    if (s.ShareRole == 1)
                    {
                        sc += @"document.getElementById('rolePanel').style.display = 'none';";
                    }
                    else
                    {
                        sc += @"document.getElementById('rolePanel').style.display = 'block';";
                    }
                    if (s.ShareUserInRole == 1)
                    {
                        sc += @"document.getElementById('userInRolePanel').style.display = 'none';";
                    }
                    else
                    {
                        sc += @"document.getElementById('userInRolePanel').style.display = 'block';";
                    }

                    sc += @"</script>";

                    // A startup script is emitted after the form's contents, so both element ids
                    // exist when it runs; registering again under the key "ShowPanels" for the
                    // same type has no further effect.
                    Page.ClientScript.RegisterStartupScript(Page.GetType(), "ShowPanels", sc);
                }
            }
        }

        #endregion
    }
}
