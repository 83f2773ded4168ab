/*
 * Shows the portals as a tree and lists the shared areas assigned to the selected portal, with
 * ways to remove an assignment or start the sharing wizard. Selection and removal arrive mostly as
 * client callbacks whose parameter is a command prefix plus a number. The callback handler updates
 * the session portal id, rebinds the list from Engine data readers and renders the placeholder
 * back into the callback output. The session portal id keeps the selection across requests, while
 * the PortalID field lasts only for one request. buildTreePS restores that field from the session
 * on every load, so later handlers in the same request can use it.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZalneLix.MPUS.X.ComponentArt.Web.UI.N35;
using ZalneLix.MPUS.X.Engine;
using ZalneLix.MPUS.X.Utils.Tree;
using ZalneLix.MPUS.X.UI.Utils;
using ZalneLix.MPUS.X.UI.Utils.PortalSharingWizard;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;

namespace ZalneLix.MPUS.X.UI.UserControls
{
    public class PortalSharing : DotNetNuke.Entities.Modules.PortalModuleBase
    {
        protected ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.TreeView _tvPortals;
        protected CallBack _psCallback;
        protected PlaceHolder _phPS;
        protected Panel pnlPortalInfo;
        protected Label lbPortalName;
        protected Label lbPortalID;
        protected Label lbPortalUsers;
        protected DotNetNuke.UI.UserControls.LabelControl MessageDnn;
        protected LinkButton cmdAddSharedArea;
        protected DataList dlSAlist;
        protected LinkButton btnSharedAreaDelete;
        protected LinkButton cmdBack;
        protected Panel pnlSharedAreaList;
        protected Panel pnlAddShareArea;

        /// <summary>
        /// -1 means no portal is selected. The field resets on every request and is set either by
        /// buildTreePS from the session or by the callback handler.
        /// </summary>
        private int PortalID = -1;
        
        /// <summary>
        /// The tree and the callback get the application key before base initialization, and all
        /// handlers are wired at the same point.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            _tvPortals.AppKey = Consts.C_APP_KEY;   
            _psCallback.AppKey = Consts.C_APP_KEY;
            Load += page_Load;
            _psCallback.Callback += psCallback_Callback;
            cmdBack.Click += cmdBack_Click;
            cmdAddSharedArea.Click += cmdAddSharedArea_Click;
            dlSAlist.ItemCommand += dlSAlist_ItemCommand;

        }

        void dlSAlist_ItemCommand(object source, DataListCommandEventArgs e)
        {
        }

        /// <summary>
        /// Removes one assignment for the portal held in PortalID, then rebinds the list and the
        /// portal labels and rebuilds the tree. The script timeout is raised for the removal and
        /// set back to its previous value afterwards.
        /// </summary>
        protected void btnSharedAreaDelete_Click(object sender, DataListCommandEventArgs e)
        {

            var oldServerTimeOut = Server.ScriptTimeout;
            Server.ScriptTimeout = 50000;

            // CommandArgument must be a string holding an integer, or int.Parse throws.
            int assignedSaId = int.Parse((string)e.CommandArgument);
            Engine.Engine.Instance().AssignedSharedAreaRemove(assignedSaId, PortalID);

            var ds =Engine.Engine.Instance().AssignedSharedAreaGet(PortalID);
            dlSAlist.DataSource = ds;
            dlSAlist.DataBind();
            CheckSAPanelVisible();


            // DataBind has already consumed the reader, so it is closed here if it is still open.
            if(ds.IsClosed==false)
                ds.Close() ;
 

            if (PortalID != -1)
            {
                var portal = new PortalController().GetPortal(PortalID, PortalController.GetPortalDefaultLanguage(PortalID));
                lbPortalID.Text = portal.PortalID.ToString();
                lbPortalName.Text = portal.PortalName;
                lbPortalUsers.Text = portal.Users.ToString();
            }
            Server.ScriptTimeout = oldServerTimeOut;

            buildTreePS();
        }

        /// <summary>
        /// Builds a wizard controller for the session portal with both user sharing flags off. It
        /// stores the controller in the session under the same key that names the edit control,
        /// then redirects. Convert.ToInt32 turns a missing session value into 0.
        /// </summary>
        void cmdAddSharedArea_Click(object sender, EventArgs e)
        {

            var portal = new PortalController().GetPortal(
        Convert.ToInt32(Session[Consts._c_PORTAL_ID]));

            var sharingWizard = new PortalSharingWizardController
            {
                PortalId = Convert.ToInt32(Session[Consts._c_PORTAL_ID]),
                PortalName = portal.PortalName,
                ShareSAUser = false,
                SharePortalUser = false
            };
            Session[Consts._c_PortalSharingWizard] = sharingWizard;
            Response.Redirect(EditUrl(Consts._c_PortalSharingWizard));
        }


        void cmdBack_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The parameter is matched case-insensitively. For example, "PID5" contains PID and not
        /// "-2", so portal 5 is selected. Any parameter containing "-2" is not treated as a
        /// selection, so it can only fall to the DELETE test. "DELETE17" removes assignment 17 for
        /// the session portal.
        /// </summary>
        void psCallback_Callback(object sender, CallBackEventArgs e)
        {

            if (Regex.IsMatch(e.Parameter, "PID", RegexOptions.IgnoreCase) && !Regex.IsMatch(e.Parameter, "-2", RegexOptions.IgnoreCase))
            {
                Session[Consts._c_PORTAL_ID] = null;
                var _portalId = Convert.ToInt32(Regex.Replace(e.Parameter, "PID", "", RegexOptions.IgnoreCase));
                Session[Consts._c_PORTAL_ID] = _portalId;
                PortalID = _portalId;
               
                if (PortalID != -1)
                {
                    var portal = new PortalController().GetPortal(PortalID, PortalController.GetPortalDefaultLanguage(PortalID));
                    lbPortalID.Text = portal.PortalID.ToString();
                    lbPortalName.Text = portal.PortalName;
                    lbPortalUsers.Text = portal.Users.ToString();
                }
               

                // Each Engine call returns its own reader, which is closed once the list has
                // bound.
                var reader =Engine.Engine.Instance().AssignedSharedAreaGet(PortalID);
                dlSAlist.DataSource = reader;
                dlSAlist.DataBind();
                reader.Close();
                CheckSAPanelVisible();
            }
            else if (Regex.IsMatch(e.Parameter, "DELETE", RegexOptions.IgnoreCase))
            {
                try
                {
                    // The timeout is raised for the removal and the rebinds, then set back to its
                    // previous value before the tree is rebuilt.
                    var oldServerTimeOut = Server.ScriptTimeout;
                    Server.ScriptTimeout = 50000;

                    PortalID = Convert.ToInt32(Session[Consts._c_PORTAL_ID]);
                    var id = Convert.ToInt32(Regex.Replace(e.Parameter, "DELETE", "", RegexOptions.IgnoreCase));
                    Engine.Engine.Instance().AssignedSharedAreaRemove(id, PortalID);

                    var ds = Engine.Engine.Instance().AssignedSharedAreaGet(PortalID);
                    dlSAlist.DataSource = ds;
                    dlSAlist.DataBind();
                    CheckSAPanelVisible();


                    if (ds.IsClosed == false)
                        ds.Close();


                    if (PortalID != -1)
                    {
                        var portal = new PortalController().GetPortal(PortalID, PortalController.GetPortalDefaultLanguage(PortalID));
                        lbPortalID.Text = portal.PortalID.ToString();
                        lbPortalName.Text = portal.PortalName;
                        lbPortalUsers.Text = portal.Users.ToString();
                    }
                    Server.ScriptTimeout = oldServerTimeOut;

                    // buildTreePS also rebinds the list when the session portal is found in the
                    // tree. The list is then bound once more from a fresh reader.
                    buildTreePS();
                    var dsb = Engine.Engine.Instance().AssignedSharedAreaGet(PortalID);
                    dlSAlist.DataSource = dsb;
                    dlSAlist.DataBind();
                    dsb.Close();
                    CheckSAPanelVisible();




                    // Clears the DotNetNuke data cache and the client resource cache after the
                    // assignment is removed.
                    DataCache.ClearCache();

                    DotNetNuke.Web.Client.ClientResourceManagement.ClientResourceManager.ClearCache();


                }
                catch (Exception ex)
                {
                    
                    // A failure during removal is shown in the message label and logged, and the
                    // placeholder is still rendered below.
                    MessageDnn.Text = ex.Message;
                    MessageDnn.Visible = true;
                    Exceptions.LogException(ex);
                }
            }
            // Runs for every parameter, including unmatched ones, so the client always receives
            // the placeholder's current markup.
            _phPS.RenderControl(e.Output);
        }


        /// <summary>
        /// Reads the postback target from the form so the list binding can be skipped when the add
        /// button posted back, since that handler redirects.
        /// </summary>
        void page_Load(object sender, EventArgs e)
        {

            string eventTarget = "";
            if (Request.Form["__EVENTTARGET"] != null)
            {
                eventTarget = Request.Form["__EVENTTARGET"].ToString();
            }
            // Runs before any postback event handler, so PortalID already holds the session
            // selection when those handlers use it.
            buildTreePS();

            if (!eventTarget.Contains("cmdAddSharedArea"))
            {
                bindSharedAreas();
            }

            cmdAddSharedArea.Text = Localization.GetString("cmdAddSharedArea", LocalResourceFile);

        }

        void bindSharedAreas()
        {

        }

        /// <summary>
        /// Opens a separate reader and shows the list panel only when the selected portal has at
        /// least one assigned shared area.
        /// </summary>
        void CheckSAPanelVisible()
        {
            var reader = Engine.Engine.Instance().AssignedSharedAreaGet(PortalID);
            if (reader.Read())
            {
                pnlSharedAreaList.Visible = true;
            }
            else
            {
                pnlSharedAreaList.Visible = false;
            }
            reader.Close();
        }


        /// <summary>
        /// Binds the tree from the portal table using the ID, ParentId and Name columns. When the
        /// session holds a portal that exists in the tree, it selects and expands that node, sets
        /// PortalID, fills the labels and binds the list. Otherwise it returns early and leaves
        /// PortalID unchanged.
        /// </summary>
        void buildTreePS()
        {

            TreeUtils.BuildCATreeView(_tvPortals,
                                      TreeUtils.GetPortals(),
                                      "ID", "ParentId", "Name");
            // The IndexOf check keeps ControlPath from being prefixed twice when the tree is
            // rebuilt more than once in a request, as happens after a removal.
            if (_tvPortals.LineImagesFolderUrl.IndexOf(ControlPath) == -1)
            {
                _tvPortals.LineImagesFolderUrl = ControlPath + _tvPortals.LineImagesFolderUrl;
            }

            if (Session[Consts._c_PORTAL_ID] == null) return;
            int portalId = Convert.ToInt32(Session[Consts._c_PORTAL_ID]);
            TreeViewNode portalNode = TreeUtils.FindTreeViewNode(_tvPortals.Nodes, portalId.ToString());
            if (portalNode == null) return;

            _tvPortals.SelectedNode = portalNode;
            _tvPortals.SelectedNode.ExpandAll();

            PortalID = portalId;

            if (PortalID != -1)
            {
                var portal = new PortalController().GetPortal(PortalID, PortalController.GetPortalDefaultLanguage(PortalID));
                lbPortalID.Text = portal.PortalID.ToString();
                lbPortalName.Text = portal.PortalName;
                lbPortalUsers.Text = portal.Users.ToString();
            }
            var reader = Engine.Engine.Instance().AssignedSharedAreaGet(PortalID);
            dlSAlist.DataSource = reader;
            dlSAlist.DataBind();
            reader.Close();
            CheckSAPanelVisible();
        }

        /// <summary>
        /// Returns false on every call.
        /// </summary>
        protected bool IsSAListNotEmpty()
        {
            return false;
        }

    }
}
