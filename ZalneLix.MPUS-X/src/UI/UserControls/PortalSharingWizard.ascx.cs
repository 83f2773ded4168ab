/*
 * Lets a user add the portal held in the session's PortalSharingWizardController to one more
 * shared area. The first request lists the shared areas from Engine that the portal is not
 * assigned to and presets the two checkboxes from the wizard. Finish copies the form into the
 * wizard, stores the assignment through Engine and returns to Default.aspx. Cancel returns without
 * saving.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using ZalneLix.MPUS.X.UI.Utils;
using ZalneLix.MPUS.X.UI.Utils.PortalSharingWizard;

namespace ZalneLix.MPUS.X.UI.UserControls
{
	/// <summary>
	/// Assigns the portal that PortalSharing kept in the user's session, in its
	/// PortalSharingWizardController, to one of the shared areas it is not in yet, with the two
	/// sharing flags.
	/// </summary>
	public class PortalSharingWizard : PortalModuleBase
	{
		protected Label _lblPortalName;
		protected DropDownList _ddlSharedAreas;
		protected CheckBox _chkSharePortalUser;
		protected CheckBox _chkShareSAUser;
		protected LinkButton _cmdFinish;
		protected LinkButton _cmdCancel;

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			Load += page_Load;
			_cmdFinish.Click += cmdFinish_Click;
			_cmdCancel.Click += cmdCancel_Click;
		}

		private PortalSharingWizardController Wizard
		{
			get { return (PortalSharingWizardController)Session[Consts._c_PortalSharingWizard]; }
		}

		private void page_Load(object sender, EventArgs e)
		{
			try
			{
				_lblPortalName.Text = Wizard.PortalName;
				// Only the first request fills the list and the checkboxes. On postbacks they keep
				// their view state, so the user's choice survives and items are not added twice.
				if (!Page.IsPostBack)
				{
					DataTable assigned = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(Engine.Engine.Instance().AssignedSharedAreaGet(Wizard.PortalId));
					foreach (DataRow dr in DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(Engine.Engine.Instance().SharedAreasList()).Rows)
					{
						// Skips the areas the portal already has: with areas 1, 2 and 3 and area 2
						// assigned, the list offers 1 and 3, each valued by its id.
						if (assigned.Select("SharedAreaID = " + dr["SharedAreaId"]).Length == 0)
							_ddlSharedAreas.Items.Add(new ListItem(dr["Name"].ToString(), dr["SharedAreaId"].ToString()));
					}
					_chkSharePortalUser.Checked = Wizard.SharePortalUser;
					_chkShareSAUser.Checked = Wizard.ShareSAUser;
					// With no area left, Finish stays hidden, so cmdFinish never reads an empty
					// SelectedValue, which Convert.ToInt32 could not parse.
					_cmdFinish.Visible = _ddlSharedAreas.Items.Count > 0;
				}
			}
			catch (Exception exc)
			{
				Exceptions.ProcessModuleLoadException(this, exc);
			}
		}

		private void cmdFinish_Click(object sender, EventArgs e)
		{
			PortalSharingWizardController wizard = Wizard;
			wizard.SharedAreaId = Convert.ToInt32(_ddlSharedAreas.SelectedValue);
			wizard.SharePortalUser = _chkSharePortalUser.Checked;
			wizard.ShareSAUser = _chkShareSAUser.Checked;
			// The flags are stored as 1 or 0, the ints that ShareInfo reads back.
			Engine.Engine.Instance().AssignedSharedAreaSet(wizard.SharedAreaId, wizard.PortalId, wizard.SharePortalUser ? 1 : 0, wizard.ShareSAUser ? 1 : 0);
			Response.Redirect(ResolveUrl("~/Default.aspx"));
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Response.Redirect(ResolveUrl("~/Default.aspx"));
		}
	}
}
