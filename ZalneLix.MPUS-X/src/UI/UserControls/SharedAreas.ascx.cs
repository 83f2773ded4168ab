/*
 * Manages shared areas: a tree of areas and their portals, plus buttons to create, rename and
 * delete an area. Clicking a tree node raises a ComponentArt callback that fills in the area or
 * portal details and renders the _phSA placeholder back to the client. The selected area id is
 * kept in Session under _c_SHARED_AREA_ID. The callback sets it, save and delete read it, and
 * buildTreeSA uses it to reselect the node after each rebuild. Tree node ids encode an area id as
 * id * -10, and the callback reverses this by dividing by 10 and negating.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

using DotNetNuke.Common;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;

using ZalneLix.MPUS.X.Engine;
using ZalneLix.MPUS.X.Utils.Tree;
using ZalneLix.MPUS.X.UI.Utils;

namespace ZalneLix.MPUS.X.UI.UserControls
{
	public class SharedAreas : DotNetNuke.Entities.Modules.PortalModuleBase
	{
		protected ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.TreeView _tvAreas;
		protected ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.CallBack _saCallback;
		protected TextBox _txtSADescription;
		protected PlaceHolder _phSA;
		protected ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.Grid _grdPortals;
		protected TextBox _txtSAName;
		protected LinkButton _cmdSave;
		protected LinkButton _cmdCreate;
		protected LinkButton _cmdDelete;
		protected Label _lblSaWarning;
		protected Label lbPortalID;
		protected Label lbPortalUsers;
		protected Label lbPortalName;
		protected DotNetNuke.UI.UserControls.LabelControl lblSAPortals;
		protected Panel _pnlPortalInfo;
		protected SAPortalEdit _ctlSAPortalEdit;
		protected Panel _pnlSA;

		#region Web Form Designer generated code

		/// <summary>
		/// InitializeComponent sets the ComponentArt AppKeys and attaches the handlers before
		/// base.OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this._tvAreas.AppKey = Consts.C_APP_KEY;
			this._saCallback.AppKey = Consts.C_APP_KEY;
			this._grdPortals.AppKey = Consts.C_APP_KEY;
			this.Load += new System.EventHandler(this.page_Load);
			this._saCallback.Callback += new ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.CallBack.CallbackEventHandler(this.saCallback_Callback);
			this._cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			this._cmdCreate.Click += new System.EventHandler(this.cmdCreate_Click);
			this._cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
		}
		#endregion

		#region private void cmdDelete_Click(object sender, System.EventArgs e)
		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			// With no area selected the session value is null and Convert.ToInt32 gives 0. An area
			// is deleted only when it contains no portals; otherwise the warning is shown.
			int _SAId = Convert.ToInt32(Session[Consts._c_SHARED_AREA_ID]);
			//Check that the shared area is empty
			if(Engine.Engine.Instance().PortalInSAList(_SAId).Count == 0)
			{
				//Deletion
				Engine.Engine.Instance().SharedAreaDelete(_SAId);
			}
			else
			{
				_lblSaWarning.Text = Localization.GetString("saCantDelete", LocalResourceFile);
				_lblSaWarning.Visible = true;
			}
			// The tree is rebuilt in both cases so that a deleted area disappears from it.
			buildTreeSA();
		}
		#endregion
		#region private void cmdCreate_Click(object sender, System.EventArgs e)
		private void cmdCreate_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any SqlException from the insert is reported as a duplicate name, and the tree
				// is left unchanged.
				Engine.Engine.Instance().SharedAreaAdd(_txtSAName.Text, _txtSADescription.Text);
				buildTreeSA();
			}
			catch(SqlException)
			{
				_lblSaWarning.Text = Localization.GetString("sharedAreaNameAlreadyExist.Text", LocalResourceFile);
				_lblSaWarning.Visible = true;
			}
		}
		#endregion
		#region private void cmdSave_Click(object sender, System.EventArgs e)
		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			// The rename is applied only when a callback has stored a selected area in the
			// session.
			if(Session[Consts._c_SHARED_AREA_ID] != null)
				DataProvider.Instance().SharedAreaEdit(Convert.ToInt32(Session[Consts._c_SHARED_AREA_ID]), _txtSAName.Text, _txtSADescription.Text);
			buildTreeSA();
		}
		#endregion
		#region private void saCallback_Callback(object sender, ComponentArt.Web.UI.CallBackEventArgs e)
		private void saCallback_Callback(object sender, ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.CallBackEventArgs e)
		{
			// Each callback clears the role-selection session keys and the selected area, and
			// hides every panel. Without a node parameter, only the create button remains.
			Session[Consts._c_GroupRolesSelection] = null;
			Session[Consts._c_RoleSelection] = null;
			Session[Consts._c_USRRoleSelection] = null;
			Session[Consts._c_UsersInRoleSelection] = null;
			_cmdCreate.Visible = true;
			_cmdSave.Visible = false;
			_cmdDelete.Visible = false;
			_grdPortals.Visible = false;
			lblSAPortals.Visible = false;
			_pnlPortalInfo.Visible = false;
			_pnlSA.Visible = false;
			Session[Consts._c_SHARED_AREA_ID] = null;
			// The match is case-insensitive and looks for "SA_ID" anywhere in the parameter.
			if(Regex.IsMatch(e.Parameter, "SA_ID", RegexOptions.IgnoreCase))
			{
				_cmdCreate.Visible = false;
				_cmdSave.Visible = true;
				_cmdDelete.Visible = true;
				int _ParentId = -1;
				int _ChildId = -1;
				bool _IsParent = false;
				// The callback parameter is expected as "SA_ID<child>;PARENT<parent>"; a parameter
				// holding "SA_ID" with no ";" part fails at parts[1].
				string[] parts = e.Parameter.Split(';');
				// The parent and child ids are the tree node ids, so area nodes arrive still
				// encoded as id * -10.
				_ParentId = Convert.ToInt32(parts[1].Replace("PARENT",""));
				_ChildId = Convert.ToInt32(parts[0].Replace("SA_ID",""));
								
				// A parent marker of -2 means the clicked node hangs directly under the root, so
				// the node itself is the shared area and its portal grid is shown.
				if(_ParentId == -2)	//_ParentId == Root node
				{
					// For a top-level node, its own id is decoded below as the area id.
					_ParentId = _ChildId;
					_IsParent = true;
				}
				else
				{
					Session["SharedAreaId"] = _ParentId;
				}

				if(_ChildId == -2)	//_ChildId == Root node
				{
					// Clicking the root renders the empty form with no area selected.
					_phSA.RenderControl(e.Output);
					return;
				}

				// Integer decode of the tree id; for example, node id -30 gives (-30 / 10) * -1 =
				// 3, the shared area id.
				_ParentId = (_ParentId/10)*-1;
				Session[Consts._c_SHARED_AREA_ID] = _ParentId;
				// All areas are scanned and compared as strings to find the selected one, which
				// fills the name and description. The portal grid is bound only when an area node
				// was clicked.
				foreach (DataRow dr in DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(DataProvider.Instance().SharedAreasList()).Rows)
				{
					if(dr["SharedAreaId"].ToString() == _ParentId.ToString())
					{
						_txtSADescription.Text = dr["Comment"].ToString();
						_txtSAName.Text = dr["Name"].ToString();
						_pnlSA.Visible = true;
						Session["SharedAreaId"] = _ParentId;
						if(_IsParent)
						{
							_grdPortals.DataSource = getPortalsInSharedArea(_ParentId);
							_grdPortals.DataBind();
						}
						break;
					}
				}
				// The grid shows only when it was bound (an area node). Otherwise the portal panel
				// shows, with the child id taken as a portal id.
				_grdPortals.Visible = _grdPortals.DataSource != null;
				lblSAPortals.Visible = _grdPortals.Visible;
				_pnlPortalInfo.Visible = !_grdPortals.Visible;
				if(_pnlPortalInfo.Visible)
				{
					_ctlSAPortalEdit.PrtId = _ChildId;
					PortalController _PortalController = new PortalController();
					
					// When no portal is found for that id, the labels keep their previous text.
					PortalInfo _portalInfo = _PortalController.GetPortal(_ChildId, PortalController.GetPortalDefaultLanguage(_ChildId));
					if (_portalInfo != null)
					{
						lbPortalID.Text = _portalInfo.PortalID.ToString();
						lbPortalName.Text = _portalInfo.PortalName;
						lbPortalUsers.Text = _portalInfo.Users.ToString();
					}
				}
			}
			// Only the placeholder's rendered HTML is returned to the client by the callback.
			_phSA.RenderControl(e.Output);
		}
		#endregion
		#region private void page_Load(object sender, System.EventArgs e)
		/// <summary>
		/// The tree is rebuilt on every request, including callbacks, so the session selection is
		/// reapplied. The warning is hidden here and click handlers, which run after Load, can show
		/// it again.
		/// </summary>
		private void page_Load(object sender, System.EventArgs e)
		{
			_ctlSAPortalEdit.ModuleConfiguration = ModuleConfiguration;
			// The initial visibility is set only on the first request that is neither a postback
			// nor a callback.
			if(!Page.IsPostBack && !_saCallback.IsCallback)
			{
				_cmdCreate.Visible = true;
				_grdPortals.Visible = false;
				lblSAPortals.Visible = false;
			}
			buildTreeSA();
			_cmdSave.Text = Localization.GetString("_cmdSave", LocalResourceFile);
			_cmdCreate.Text = Localization.GetString("_cmdCreate", LocalResourceFile);
			_cmdDelete.Text = Localization.GetString("_cmdDelete", LocalResourceFile);
			//JavaScript confirmation dialog
			_cmdDelete.Attributes.Add("onClick", "javascript:return confirm( 'Are You Sure You Want To Delete This Item ?');");
			_lblSaWarning.Visible = false;		
		}
		#endregion

		#region private DataTable getPortalsInSharedArea(int saId)
		/// <summary>
		/// Builds the grid's table with one row per portal the provider returns for the area. Each
		/// row gets its portal name from PortalController, edit and role links from EditUrl, shared
		/// edit icons, and the two share flags converted to bool.
		/// </summary>
		private DataTable getPortalsInSharedArea(int saId)
		{
			DataTable dtPortals = new DataTable("SharedAreas");
			PortalController _PortalController = new PortalController();
			
			//Add the datatable columns
			dtPortals.Columns.Add("PortalId",typeof(int));
			dtPortals.Columns.Add("Name",typeof(string));
			dtPortals.Columns.Add("EditUrl",typeof(string));
			dtPortals.Columns.Add("EditRoleUrl",typeof(string));
			dtPortals.Columns.Add("EditImageUrl",typeof(string));
			dtPortals.Columns.Add("EditRoleImageUrl",typeof(string));
			dtPortals.Columns.Add("SharePortalUser",typeof(bool));
			dtPortals.Columns.Add("ShareSAUser",typeof(bool));

			foreach (DataRow dr in DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(Engine.DataProvider.Instance().GetPortalsInSharedArea_WithPortal(saId)).Rows)
			{
				DataRow drPortal = dtPortals.NewRow();
				drPortal["PortalId"] = dr["PortalId"];
				//Set portal name
				PortalInfo _portalInfo = _PortalController.GetPortal(Convert.ToInt32(dr["PortalId"]));
				drPortal["Name"] = _portalInfo.PortalName;
				drPortal["EditImageUrl"] = DotNetNuke.Common.Globals.ResolveUrl("~/images/edit.gif");
				drPortal["EditRoleImageUrl"] = DotNetNuke.Common.Globals.ResolveUrl("~/images/action_settings.gif");
				drPortal["EditUrl"] = SAPortalEditURL(dr["PortalId"].ToString());
				drPortal["EditRoleUrl"] = SAPortalAddURL(dr["PortalId"].ToString());
				drPortal["SharePortalUser"] = Convert.ToBoolean(dr["SharePortalUser"]);
				drPortal["ShareSAUser"] = Convert.ToBoolean(dr["ShareSAUser"]);
								
				dtPortals.Rows.Add(drPortal);
			}
			return dtPortals;
		}
		#endregion

		#region private string SAPortalEditURL(string portalID)
		private string SAPortalEditURL(string portalID)
		{
			// Builds the module edit URL that passes the portal id as "pid" to the
			// DNNMPUS_X_SA_PORTAL_EDIT control.
			return EditUrl("pid", portalID, "DNNMPUS_X_SA_PORTAL_EDIT");
		}
		#endregion 
		#region private string SAPortalAddURL(string portalID)
		private string SAPortalAddURL(string portalID)
		{
			// Same as SAPortalEditURL but targets the DNNMPUS_X_SA_PORTAL_ADD control.
			return EditUrl("pid", portalID, "DNNMPUS_X_SA_PORTAL_ADD");
		}
		#endregion 
		#region private void buildTreeSA()
		private void buildTreeSA()
		{
			TreeUtils.BuildCATreeView(_tvAreas, TreeUtils.GetSharedAreas(), "ID", "ParentId", "Name");

			// ControlPath is prefixed only when absent, because this method runs on every request
			// and would otherwise prepend it repeatedly.
			if (_tvAreas.LineImagesFolderUrl.IndexOf(ControlPath)==-1)
				_tvAreas.LineImagesFolderUrl = ControlPath + _tvAreas.LineImagesFolderUrl;

			if (Session[Consts._c_SHARED_AREA_ID] == null) { return; }

			// shared area ids are maked *-10 when passed to TreeView (to make them different from user ids, which are negative already)
			int _SaID = Convert.ToInt32(Session[Consts._c_SHARED_AREA_ID])*-10;

			// The node is looked up by its string id; for area 3 this is "-30". If no node
			// matches, nothing is selected.
			ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.TreeViewNode _TreeNode =
				TreeUtils.FindTreeViewNode(_tvAreas.Nodes,_SaID.ToString());

			if (_TreeNode == null) { return; }

			_tvAreas.SelectedNode = _TreeNode;
			// The selected area is expanded so its portals are visible after the rebuild.
			_tvAreas.SelectedNode.ExpandAll();
		}
		#endregion
	}
}
