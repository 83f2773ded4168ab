/*
 * A DotNetNuke module control that shows shared areas, portals and aliases in a tree and lets the
 * user flip an alias's shared flag through a client callback. OnInit gives the tree and the
 * callback the app key and wires the load, node-selected and callback handlers. Each load rebuilds
 * the tree, adjusts the line images folder URL and selects the node of the shared area held in
 * session. A callback carrying "TREENODE_ID" decodes an alias id, toggles and saves its
 * IsAliasShared flag, rebuilds the tree and returns the placeholder's markup as the callback
 * output.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Xml.XPath;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DotNetNuke;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Modules;
using DotNetNuke.UI.Skins;

using ZalneLix.MPUS.X.ComponentArt.Web.UI.N35;
using ZalneLix.MPUS.X.Engine;
using ZalneLix.MPUS.X.UI.Utils;
using ZalneLix.MPUS.X.Utils.Tree;

namespace ZalneLix.MPUS.X.UI.UserControls
{
    public class SAPortalAlias : PortalModuleBase
    {
        #region Controls

        protected System.Web.UI.WebControls.DropDownList _ddlRuleHttpStatus;
        protected ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.CallBack _pagesCallback;
        protected System.Web.UI.WebControls.PlaceHolder _phPages;
        protected ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.TreeView _tvTabs;
        protected System.Web.UI.WebControls.Panel _pnlError;
        protected System.Web.UI.WebControls.Label _lblErrorMesage;
        protected System.Web.UI.WebControls.Image _imgInfoError;

        #endregion

        #region Event Handlers

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Set after InitializeComponent, on every request, before Load builds the tree.
            this._tvTabs.AppKey = Consts.C_APP_KEY;
            this._pagesCallback.AppKey = Consts.C_APP_KEY;

        }

        /// <summary>
        /// Stores the selected node's value in two session keys; ExpandAll runs even for nodes with
        /// an empty value.
        /// </summary>
        protected void TvTabsNodeSelected(object sender, TreeViewNodeEventArgs e)
        {
            e.Node.ExpandAll();
            if (e.Node.Value != string.Empty)
            {
                // Convert.ToInt32 throws FormatException if the node value is not numeric.
                Int32 nodeID = Convert.ToInt32(e.Node.Value);
                Session["TREE_TAB_ID"] = nodeID;
                Session["RewriteToTabId"] = nodeID;
            }
        }

        #endregion

        #region Methods

        private void buildTreeSA()
        {
            ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.TreeViewNode node = null;
            // Set the tree functioal parameters
            TreeUtils.BuildCATreeView(this._tvTabs, TreeUtils.GetSharedAreasPortalsAndAliases(), "ID", "ParentId", "Name");
                                   
            // Correct the phisical path to the icon
            if (this._tvTabs.LineImagesFolderUrl.IndexOf(ControlPath) == -1)
            {
                // The IndexOf check keeps the prefix from being added twice when this runs again
                // in the same request, as page_Load repeats it.
                this._tvTabs.LineImagesFolderUrl = ControlPath + this._tvTabs.LineImagesFolderUrl;
            }

            // Select the proper node in the tree
            if (Session[Consts._c_SHARED_AREA_ID] != null)
            {
                // The session id is scaled to match the tree's node ids, e.g. id 3 gives -30,
                // which is looked up as the string "-30".
                Int32 saId = Convert.ToInt32(Session[Consts._c_SHARED_AREA_ID]) * -10;
 
                node = TreeUtils.FindTreeViewNode(this._tvTabs.Nodes, saId.ToString());
                if (node == null)
                {
                    // If no node matches, the tree keeps its default selection and nothing is
                    // expanded here.
                    return;
                }
                this._tvTabs.SelectedNode = node;
                this._tvTabs.SelectedNode.ExpandAll();
            }
        }

        #endregion

        #region Web Form Designer generated code

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.page_Load);
            this._tvTabs.NodeSelected += new ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.TreeView.NodeSelectedEventHandler(this.TvTabsNodeSelected);
            this._pagesCallback.Callback += new ZalneLix.MPUS.X.ComponentArt.Web.UI.N35.CallBack.CallbackEventHandler(this.pagesCallback_Callback);
        }

        #region System Event Handlers

        private void page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The error panel is hidden and the message cleared on every load, so a callback
                // error shows only until the next load.
                this._pnlError.Visible = false;
                this._lblErrorMesage.Text = "";
               
                this.buildTreeSA();

                // Correct the phisical path to the icon
                if (this._tvTabs.LineImagesFolderUrl.IndexOf(ControlPath) == -1)
                {
                    this._tvTabs.LineImagesFolderUrl = ControlPath + this._tvTabs.LineImagesFolderUrl;
                }
                this._tvTabs.ExpandAll();
            }
            catch (Exception exc)
            {
                //Module failed to load
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        private void pagesCallback_Callback(object sender, CallBackEventArgs e)
        {
            ZalneLix_MPUS_X_PortalAliasController cntrl = new ZalneLix_MPUS_X_PortalAliasController();
            ZalneLix_MPUS_X_PortalAliasInfo alias = null;


            try
            {
                if (e.Parameter.IndexOf("TREENODE_ID") != -1)
                {
                    string param = e.Parameter.Replace("TREENODE_ID", string.Empty);
                    if (param != string.Empty)
                    {

                        // Integer division truncates toward zero, e.g. "-2100" gives 3 and "-2150"
                        // also gives 3.
                        Int32 aliasId = Convert.ToInt32(param) / -700;
                        alias = cntrl.GetItem_ByPortalAliasID(aliasId); 
                        // An unknown id changes nothing, but the tree is still rebuilt below.
                        if (alias != null)
                        {
                            // Toggles the flag instead of setting it, so each callback for the
                            // same node flips it back and forth.
                            alias.IsAliasShared = !alias.IsAliasShared;
                            cntrl.Update(alias);
                        }
                    }

                    // Rebuilds so the tree reflects the saved flag before the placeholder is
                    // rendered.
                    this.buildTreeSA();
                    this._tvTabs.ExpandAll();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in the error panel rather than passed to the module load
                // handler.
                this._pnlError.Visible = true;
                this._lblErrorMesage.Text = ex.Message;
                this._imgInfoError.ImageUrl = "~/images/red-error.gif";

                Exceptions.LogException(ex);
            }
            finally
            {
                // Rendered in finally, so the client gets markup back even after an exception.
                this._phPages.RenderControl(e.Output);
            }
        }
        #endregion //System Event Handlers

        #endregion Web Form Designer generated code
    }
}
