/*
 * Lets a DotNetNuke administrator switch the MPUS features on and off and shows the current state
 * of each on its button. The module entry, the SSO or standard mode and the link-click handler are
 * kept in web.config, and profile-list sharing is kept in database triggers. Each handler that
 * changes web.config can first copy web.config to a single backup file, then calls
 * WebConfigController.SaveConfig. It then rereads the state to rewrite the captions. The control
 * keeps no state of its own, so every caption is recomputed from web.config, UtilsConfig or the
 * data provider on each request.
 */
using System;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
namespace ZalneLix.MPUS.X.UI.UserControls {
	
	
	/// <summary>
	/// Settings control whose buttons each flip one setting and whose labels report refused
	/// changes.
	/// </summary>
	public class Globals : PortalModuleBase {

		protected Button _cmdEnableMPUS;
		protected CheckBox _chkWebconfigBackup;
		protected LinkButton _cmdSave;
		protected RadioButtonList _rblConfiguration;
		protected Button _btnSwitchSSOStandard;
		protected Label _lblswitchSSOStandardWarning;
		protected Button _btnEnableDisableLinkClickHandler;
		protected Label _lblEnableDisableLinkClickWarning;
		protected Button _btnEnableDisableProfileListSharing;
		protected Label _lblEnableDisableProfileListSharingWarning;
		
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the Load and Click handlers are attached
		/// before those events fire.
		/// </summary>
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			this.InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.page_Load);
			this._cmdEnableMPUS.Click += new System.EventHandler(this.cmdEnableMPUS_Click);
			this._cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			this._btnSwitchSSOStandard.Click += new System.EventHandler(this._btnSwitchSSOStandard_Click);
			this._btnEnableDisableLinkClickHandler.Click += new System.EventHandler(this._btnEnableDisableLinkClickHandler_Click);
			this._btnEnableDisableProfileListSharing.Click += new System.EventHandler(this._btnEnableDisableProfileListSharing_Click);
		}

		private void _btnEnableDisableProfileListSharing_Click(object sender, EventArgs e)
		{
			// Sharing is toggled only while MPUS is enabled; otherwise the warning is shown and
			// nothing changes.
			if (!Utils.UtilsConfig.CheckMPUSEnabled())
			{
				_lblEnableDisableProfileListSharingWarning.Text = Localization.GetString("mpusNotEnabled.Text", this.LocalResourceFile);
				return;
			}

			// The data provider call flips the trigger state in the database, so the caption is
			// reread from there afterwards instead of being inverted locally.
			Engine.DataProvider.Instance().ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable();
			setButtonCaptionProfileListSharing();
		}


		private void _btnEnableDisableLinkClickHandler_Click(object sender, EventArgs e)
		{
			// backup web.config
			String _strRootPath = DotNetNuke.Common.Globals.ApplicationMapPath + @"\web.config";
			// The backup is written before the MPUS check below, so a copy is made even when the
			// toggle is then refused.
			if (_chkWebconfigBackup.Checked)
			{
				String BackupFolder = HttpRuntime.AppDomainAppPath
					+ @"\DesktopModules\ZalneLix.MPUS-Xtreme\Config\";
				if (!Directory.Exists(BackupFolder))
				{
					Directory.CreateDirectory(BackupFolder);
				}

				// overwrite existing backup with new version
				if (File.Exists(BackupFolder + @"\web.config.resx"))
					File.Delete(BackupFolder + @"\web.config.resx");

				// Only one backup is kept: the previous web.config.resx is deleted and replaced by
				// a copy of the current web.config.
				File.Copy(_strRootPath, BackupFolder + @"\web.config.resx", true);
			}

			Config.WebConfigController _cfgCtrl = new Config.WebConfigController();
			bool mpusEnabled = Utils.UtilsConfig.CheckMPUSEnabled();
			bool enableLinkClickHandler = Utils.UtilsConfig.CheckLinkClickEnabled();
			if (!mpusEnabled)
			{
				_lblEnableDisableLinkClickWarning.Text = Localization.GetString("mpusNotEnabled.Text", this.LocalResourceFile);
				return;
			}

			// The first argument is the negated link-click state, so each click flips it; the
			// other three arguments are fixed.
			_cfgCtrl.SaveConfig(!enableLinkClickHandler, false, false, true);
			// Every caption and the radio list are refreshed because the click runs after
			// page_Load, which set them from the state before this change.
			updateSettings();
			setButtonCaption();
			setButtonCaptionSSOStandard();
			setButtonCaptionLinkClickHandler();
			setRadioButtons();
			setButtonCaptionProfileListSharing();
			
		}

			private void _btnSwitchSSOStandard_Click(object sender, System.EventArgs e)
			{
			// backup web.config
			String _strRootPath = DotNetNuke.Common.Globals.ApplicationMapPath + @"\web.config";
			if (_chkWebconfigBackup.Checked)
			{
				String BackupFolder = HttpRuntime.AppDomainAppPath
					+ @"\DesktopModules\ZalneLix.MPUS-Xtreme\Config\";
				if (!Directory.Exists(BackupFolder))
				{
					Directory.CreateDirectory(BackupFolder);
				}

				// overwrite existing backup with new version
				if (File.Exists(BackupFolder + @"\web.config.resx"))
					File.Delete(BackupFolder + @"\web.config.resx");

				File.Copy(_strRootPath, BackupFolder + @"\web.config.resx", true);
			}

			Config.WebConfigController _cfgCtrl = new Config.WebConfigController();
			bool mpusEnabled = Utils.UtilsConfig.CheckMPUSEnabled();
			bool ssoEnabled = Utils.UtilsConfig.CheckMPUSSSOEnabled();
			if (!mpusEnabled)
			{
				_lblswitchSSOStandardWarning.Text = Localization.GetString("mpusNotEnabled.Text", this.LocalResourceFile);
				return;
			}

			// Passing the negated SSO state as the second argument flips between SSO and standard
			// mode on each click.
			_cfgCtrl.SaveConfig(true, !ssoEnabled, true, false);
			updateSettings();
			setButtonCaption();
			setButtonCaptionSSOStandard();
			setButtonCaptionLinkClickHandler();
			setRadioButtons();
			setButtonCaptionProfileListSharing();
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			updateSettings();
		}

		private void cmdEnableMPUS_Click(object sender, System.EventArgs e)
		{
			// backup web.config
			String _strRootPath = DotNetNuke.Common.Globals.ApplicationMapPath + @"\web.config";
			if (_chkWebconfigBackup.Checked)
			{
				String BackupFolder = HttpRuntime.AppDomainAppPath
					+ @"\DesktopModules\ZalneLix.MPUS-Xtreme\Config\";
				if (!Directory.Exists(BackupFolder))
				{
					Directory.CreateDirectory(BackupFolder);
				}

				// overwrite existing backup with new version
				if (File.Exists(BackupFolder + @"\web.config.resx"))
					File.Delete(BackupFolder + @"\web.config.resx");

				File.Copy(_strRootPath, BackupFolder + @"\web.config.resx", true);
			}

			Config.WebConfigController _cfgCtrl = new Config.WebConfigController();
			bool mpusEnabled = Utils.UtilsConfig.CheckMPUSEnabled();
			// The first argument negates the current MPUS state, so the button toggles the module;
			// the mode comes from the radio list, where "SSO" selects SSO and any other value
			// selects standard. The radio list is not reset here, so it keeps the user's choice.
			_cfgCtrl.SaveConfig(!mpusEnabled , (_rblConfiguration.SelectedValue == "SSO"), true, false);
			updateSettings();
			setButtonCaption();
			setButtonCaptionSSOStandard();
			setButtonCaptionLinkClickHandler();
			setButtonCaptionProfileListSharing();
		}

		/// <summary>
		/// Load runs before the click handlers, so captions set here show the state before any
		/// change; handlers that change state set them again.
		/// </summary>
		private void page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Only the SSO warning is cleared on each request; the other two warning labels
				// keep their text.
				_lblswitchSSOStandardWarning.Text = "";
				// On first load the save button is hidden and the radio list is set from the
				// config; on postback it keeps the posted choice.
				if (!(Page.IsPostBack))
				{
					_cmdSave.Text = Localization.GetString("cmdSave", this.LocalResourceFile);
					_cmdSave.Visible = false;
					loadSettings();
					setRadioButtons();
				}
				setButtonCaption();
				setButtonCaptionSSOStandard();
				setButtonCaptionLinkClickHandler();
				setButtonCaptionProfileListSharing();
			}
			catch (Exception exc)
			//Module failed to load
			{
				Exceptions.ProcessModuleLoadException(this, exc);
			}
		}

		/// <summary>
		/// Opens web.config read-only with FileShare.ReadWrite so the file can be read while
		/// another handle has it open. The module counts as enabled when system.webServer/modules
		/// has an add entry named DNNMembershipX. The finally block closes the stream even if the
		/// XML fails to load.
		/// </summary>
		private void setButtonCaption()
		{
			string _strRootPath = DotNetNuke.Common.Globals.ApplicationMapPath + @"\web.config";
			XmlDocument xmlDoc = new XmlDocument();
			FileStream fileStream = new FileStream(_strRootPath, FileMode.Open, FileAccess.Read, System.IO.FileShare.ReadWrite);
			bool enabled = false;
			try
			{
				xmlDoc.Load(fileStream);
				if (xmlDoc.SelectSingleNode(@"//configuration/system.webServer/modules/add[@name='DNNMembershipX']") != null)
					enabled = true;
				_cmdEnableMPUS.Text = enabled ? Localization.GetString("_cmdEnableMPUSEnabled", this.LocalResourceFile) : Localization.GetString("_cmdEnableMPUSDisabled", this.LocalResourceFile);
				XmlNode moduleNode = xmlDoc.SelectSingleNode(@"//configuration/system.webServer/modules/add[@name='MPUSX']");
				if (moduleNode != null)
				{
					string type = moduleNode.Attributes["type"].Value;
					bool sso = type.Contains("SSO") ? true : false;
				}
			}
			finally
			{
				fileStream.Close();
				fileStream.Dispose();
			}
		}

		private void setButtonCaptionSSOStandard()
		{
			bool ssoEnabled = Utils.UtilsConfig.CheckMPUSSSOEnabled();
			_btnSwitchSSOStandard.Text = ssoEnabled ? Localization.GetString("_btnSwitchSSOStandard_SSO", this.LocalResourceFile) : Localization.GetString("_btnSwitchSSOStandard_Standard", this.LocalResourceFile);
		}

		private void setButtonCaptionLinkClickHandler()
		{
			bool linkClickHandlerEnabled = Utils.UtilsConfig.CheckLinkClickEnabled();
			_btnEnableDisableLinkClickHandler.Text = linkClickHandlerEnabled ? Localization.GetString("btnEnableDisableLinkClickHandler_Enabled", this.LocalResourceFile) : Localization.GetString("btnEnableDisableLinkClickHandler_Disabled", this.LocalResourceFile);
		}

		private void setButtonCaptionProfileListSharing()
		{
			// The provider reports whether the triggers are disabled, so sharing counts as enabled
			// when that call returns false.
			bool enabled = !Engine.DataProvider.Instance().ZalneLix_MPUS_X_Profiles_Triggers_Disabled();
			_btnEnableDisableProfileListSharing.Text = enabled ? Localization.GetString("btnEnableDisableProfileListSharing_Enabled.Text", this.LocalResourceFile) : Localization.GetString("btnEnableDisableProfileListSharing_Disabled.Text", this.LocalResourceFile);
		}

		private void setRadioButtons()
		{
			// The list defaults to "Standard" and is switched to "SSO" only when UtilsConfig
			// reports SSO enabled; both values must exist as list items, or setting SelectedValue
			// throws.
			_rblConfiguration.ClearSelection();
			_rblConfiguration.SelectedValue = "Standard";
			if (Utils.UtilsConfig.CheckMPUSSSOEnabled())
			{
				_rblConfiguration.ClearSelection();
				_rblConfiguration.SelectedValue = "SSO";
			}
		}

		private void updateSettings()
		{
		}

		private void loadSettings()
		{
		}
	}
}
