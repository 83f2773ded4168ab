/*
 * Shows the evaluation or registration state of the current domain alias and lets a user submit a
 * license key, either online through a status query or offline with an offline key and a
 * verification key. On every load the page resets its optional rows and rebuilds the status line
 * through setLabelInfo. The check button's handler resolves the alias and asks LicenseUtilsConfig
 * for a license utility. A successful offline or valid online result saves the key, records the
 * domain through RegisteredLicenseMonitorEx and replaces that domain's row in the license domains
 * table. It then shows the download link and evicts two application cache entries so later license
 * checks reread the stored state.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZalneLix.MPUS.X.Engine;
using ZalneLix.MPUS.X.Engine.Licensing;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.UI.Skins;
using DotNetNuke.UI.Skins.Controls;

namespace ZalneLix.MPUS.X.UI.UserControls
{
	public class MPUSLicense : PortalModuleBase
	{
		/// <summary>
		/// Single status output shared by every path: evaluation text, validation prompts, server
		/// status and exception messages all overwrite or append to it, and some values carry HTML
		/// markup.
		/// </summary>
		protected Literal _litEvaldDaysInUse;
		protected TextBox _txtLicenseKey;
		protected Button _btnCheck;
		protected Label _lblRegisterInfo;
		protected Label _lblProperLicense;
		protected HtmlTableRow _trRegisterLinkPanel;
		protected HtmlTableRow _trProperLicense;
		protected HyperLink _hlRegisterLink;
		protected HyperLink _hlProperLicense;
		protected HyperLink _hlBuyLicense;
		protected Panel _pnlBuyLicense;
		protected TextBox _txtLicenseOfflineKey;
		protected TextBox _txtEnterVerifyKey;
		protected CheckBox _chkOffline;

		/// <summary>
		/// Handlers are attached before base.OnInit so the Load subscription exists before the Load
		/// event fires and the button click is wired before postback events are raised.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

	

		private void InitializeComponent()
		{
            Load += page_Load;
            _btnCheck.Click += _btnCheck_Click;
		}

        /// <summary>
        /// Both success paths write the same persisted state and refresh the same UI. Failures and
        /// prompts only change the status literal or add a module message, and they return before
        /// anything is saved.
        /// </summary>
        private void _btnCheck_Click(object sender, EventArgs e)
        {
            try
            {
                // The alias is the domain key used throughout: it is passed to registration,
                // stored as the new domain row and compared with the stored decrypted domains.
                var userDomainName = LicenseUtilsConfig.ReturnProperAlias(Request);
                var licenseUtility = LicenseUtilsConfig.ReturnLicenseInstallationStatus(Request, _txtLicenseKey.Text);

                // An empty key stops here with a prompt, so no registration call, database write
                // or cache eviction happens.
                if (string.IsNullOrEmpty(_txtLicenseKey.Text))
                {
                    _litEvaldDaysInUse.Text = "Please Enter License Key";
                    return;
                }


                // Starts as pending and is only reassigned in the online branch. The offline
                // branch never reads it.
                var installStatus = ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.pending;

                // Offline registration needs both extra keys. Each missing one produces a yellow
                // warning and ends the handler before any registration call.
                if (_chkOffline.Checked==true)
                {
                    if(string.IsNullOrEmpty(_txtLicenseOfflineKey.Text))
                    {

                        Skin.AddModuleMessage(this, Localization.GetString("EnterLicenseOfflineKey.Text", LocalResourceFile), ModuleMessage.ModuleMessageType.YellowWarning);
                        return;
                    }

                    if (string.IsNullOrEmpty(_txtEnterVerifyKey.Text))
                    {
                        Skin.AddModuleMessage(this, Localization.GetString("EnterVerifyKey.Text", LocalResourceFile), ModuleMessage.ModuleMessageType.YellowWarning);
                        return;
                    }

                    // A false result leaves the stored key and domain rows untouched and only
                    // reports an invalid verification code.
                    if (licenseUtility.OfflineRegistration(_txtLicenseOfflineKey.Text, _txtEnterVerifyKey.Text,
                        _txtLicenseKey.Text, userDomainName) == false)
                    {
                        _litEvaldDaysInUse.Text = "Your verification code is invalid! Offline license registration process incomplete";
                        return;
                 
                    }
                    else
                    {
                        // Saves the entered key and records the alias as valid with the current
                        // time before the domain table is rewritten.
                        var registeredLicenseMonitorEx = new RegisteredLicenseMonitorEx();
                        registeredLicenseMonitorEx.LicenseKey = _txtLicenseKey.Text;
                        registeredLicenseMonitorEx.SaveLicenseKey();
                        registeredLicenseMonitorEx.Domains.AddEditDomain(userDomainName, DateTime.Now, ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.valid.ToString());

                        // delete any unlisted domains
                        var licdomains = new ZalneLix_MPUSX_LicenseDomainsController();
                        var list = licdomains.GetAll();

                        // A linear scan finds the first stored row whose decrypted domain,
                        // lowercased, equals the alias. Only the stored side is lowercased, so the
                        // alias must already be lower case to match.
                        var contains = false;
                        var domainLicID = -1;
                        foreach (ZalneLix_MPUSX_LicenseDomainsInfo item in list)
                        {
                            contains = (item.DecryptedDomain.ToLower() == userDomainName);
                            if (contains)
                            {
                                domainLicID = item.DomainLicId;
                                break;
                            }
                        }

                        // Together with the Add below, this replaces an existing row rather than
                        // duplicating it. For example, a stored "Shop.Test" lowercases to
                        // "shop.test", so with alias "shop.test" that row is deleted and a fresh
                        // one added. With no match, a new row is only added.
                        if (contains)
                        {
                            licdomains.Delete(domainLicID);
                        }

                        // EncryptInput is set in the initializer so it is in place before Domain
                        // and the other fields are assigned.
                        var licenseDomains = new ZalneLix_MPUSX_LicenseDomainsInfo { EncryptInput = true };
                        licenseDomains.Domain = userDomainName;
                        licenseDomains.DomainStatus =ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.valid.ToString();
                        // A fixed en-US culture keeps the stored timestamp text in one format
                        // whatever the server culture is.
                        licenseDomains.LastCheck = DateTime.Now.ToString(new CultureInfo("en-US"));
                        licdomains.Add(licenseDomains);

                        _trProperLicense.Visible = true;

                        _lblProperLicense.Text = Localization.GetString("_lblProperLicense.Text", LocalResourceFile);
                        _hlProperLicense.Text = Localization.GetString("_hlProperLicense.Text", LocalResourceFile);
                        _hlProperLicense.NavigateUrl = licenseUtility.GetApplicationDownloadUrl();
                        // Runs again after the domain is saved, so IsAnyDomainRegistered now sees
                        // it and the literal switches to the registered message and the buy panel
                        // is hidden.
                        setLabelInfo();

                        // Both application cache entries are evicted so the next license check
                        // recomputes expiry and the domain list instead of reusing values cached
                        // before this registration.
                        if (HttpContext.Current.Cache["ZalneLix_MPUS_License_IsExpired_Cache"] != null)
                        {
                            HttpContext.Current.Cache.Remove("ZalneLix_MPUS_License_IsExpired_Cache");
                        }

                        if (HttpContext.Current.Cache["ZalneLix_MPUS_License_Domains_Cache"] != null)
                        {
                            HttpContext.Current.Cache.Remove("ZalneLix_MPUS_License_Domains_Cache");
                        }




                    }
                }
                else
                {
               
                    // The online branch asks the license utility for the server-side status of the
                    // entered key and alias.
                    installStatus = licenseUtility.GetInstallationStatus();

                    // Pending yields a registration link and then falls through to the link
                    // appended below.
                    if (installStatus == ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.pending)
                    {
                        _litEvaldDaysInUse.Text =
                            string.Format("Please register your license at: <a href=\"{0}\">Register</a>",
                                          licenseUtility.GetApplicationRegistrationUrl());
                    }
                    else
                    {
                        // Not found shows the registration row with the alias and returns, so
                        // nothing else is appended to the literal.
                        if (installStatus == ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.notfound)
                        {
                            _trRegisterLinkPanel.Visible = true;
                       
                            _lblRegisterInfo.Text = Localization.GetString("_lblRegisterInfo.Text", LocalResourceFile) + " " +
                                                    userDomainName;
                            _hlRegisterLink.Text = Localization.GetString("_hlRegisterLink.Text", LocalResourceFile);
                            _hlRegisterLink.NavigateUrl = licenseUtility.GetApplicationRegistrationUrl();
                            return;
                        }

                        // A valid status follows the same persistence and cache eviction steps as
                        // a successful offline registration. It then returns, so the appended
                        // download or registration URL below is not added.
                        if (installStatus == ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.valid )
                        {
                            var registeredLicenseMonitorEx = new RegisteredLicenseMonitorEx();
                            registeredLicenseMonitorEx.LicenseKey = _txtLicenseKey.Text;
                            registeredLicenseMonitorEx.SaveLicenseKey();
                            registeredLicenseMonitorEx.Domains.AddEditDomain(userDomainName,DateTime.Now,ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.valid.ToString());

                            // delete any unlisted domains
                            var licdomains = new ZalneLix_MPUSX_LicenseDomainsController();
                            var list = licdomains.GetAll();

                            var contains = false;
                            var domainLicID = -1;
                            foreach (ZalneLix_MPUSX_LicenseDomainsInfo item in list)
                            {
                                contains = (item.DecryptedDomain.ToLower() == userDomainName);
                                if (contains)
                                {
                                    domainLicID = item.DomainLicId;
                                    break;
                                }
                            }

                            if (contains)
                            {
                                licdomains.Delete(domainLicID);
                            }

                            var licenseDomains = new ZalneLix_MPUSX_LicenseDomainsInfo { EncryptInput = true };
                            licenseDomains.Domain = userDomainName;
                            licenseDomains.DomainStatus = ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.valid.ToString();
                            licenseDomains.LastCheck = DateTime.Now.ToString(new CultureInfo("en-US"));
                            licdomains.Add(licenseDomains);

                         
                            _trProperLicense.Visible = true;

                            _lblProperLicense.Text = Localization.GetString("_lblProperLicense.Text", LocalResourceFile);
                            _hlProperLicense.Text = Localization.GetString("_hlProperLicense.Text", LocalResourceFile);
                            _hlProperLicense.NavigateUrl = licenseUtility.GetApplicationDownloadUrl();
                            setLabelInfo();

                            if (HttpContext.Current.Cache["ZalneLix_MPUS_License_IsExpired_Cache"] != null)
                            {
                                HttpContext.Current.Cache.Remove("ZalneLix_MPUS_License_IsExpired_Cache");
                            }

                            if (HttpContext.Current.Cache["ZalneLix_MPUS_License_Domains_Cache"] != null)
                            {
                                HttpContext.Current.Cache.Remove("ZalneLix_MPUS_License_Domains_Cache");
                            }


                            return;
                        }

                        // Any other status is shown by its enum name.
                        _litEvaldDaysInUse.Text = "License status: " + installStatus;
                    }

                    // Reached for pending and unhandled statuses. It appends the download URL when
                    // the installation is valid and the registration URL otherwise, separated by a
                    // line break.
                    if (licenseUtility.InstallationIsValid())
                    {
                        _litEvaldDaysInUse.Text = _litEvaldDaysInUse.Text + "<br>" +
                                                  licenseUtility.GetApplicationDownloadUrl();
                    }
                    else
                    {
                        _litEvaldDaysInUse.Text = _litEvaldDaysInUse.Text + "<br>" +
                                                  licenseUtility.GetApplicationRegistrationUrl();
                    }

                }

            }
            catch (Exception ex)
            {
                // Any failure, including one from the license service or the database, is logged
                // and its message replaces the status literal.
                Exceptions.LogException(ex);
                _litEvaldDaysInUse.Text = ex.Message;
            }


        }

        /// <summary>
        /// Runs on every request, including the postback that raises the button click. ASP.NET
        /// raises Load before postback events, so the rows hidden here can be shown again by the
        /// click handler in the same request.
        /// </summary>
        private void page_Load(object sender, EventArgs e)
        {
                try
                {


                    // The buy panel is made visible before setLabelInfo, because setLabelInfo
                    // hides it when a domain is registered. Setting it afterwards would override
                    // that.
                    _pnlBuyLicense.Visible  = true  ;

                    setLabelInfo();
                    _trRegisterLinkPanel.Visible = false;
                    _trProperLicense.Visible = false;

               

                    // A fixed purchase link, set on every load.
                    _hlBuyLicense.NavigateUrl = "http://www.vendor.example/buy-now";

                }
                catch (Exception exc)
                {
                    Exceptions.LogException(exc);
                    Skin.AddModuleMessage(this, exc.Message, ModuleMessage.ModuleMessageType.RedError);
                }
        }

        /// <summary>
        /// Shows evaluation text only when no domain is registered and the alias lacks a fixed host
        /// fragment. Otherwise it reports the alias as registered and hides the buy panel. The
        /// expiry and day lookups use Request.Url.Host, while the messages show the alias.
        /// </summary>
        private void setLabelInfo()
        {
            var userDomainName = LicenseUtilsConfig.ReturnProperAlias(Request);
            if (LicenseTools.IsAnyDomainRegistered()==false & userDomainName.Contains("portal.customer.example")==false)
            {
                // An expired evaluation reports expiry and returns. Otherwise the remaining days
                // are shown.
                if (LicenseTools.IsEvaluationExpired(Request.Url.Host))
                {
                    _litEvaldDaysInUse.Text = string.Format("Evaluation has expired for domain: {0}", userDomainName);
                    return;
                }
                _litEvaldDaysInUse.Text = string.Format("Your evaluation will expire in {0} days for domain: {1}", LicenseTools.ReturnEvaluationDaysLeft(Request.Url.Host), userDomainName);
           }
            else
            {

                _pnlBuyLicense.Visible = false  ;
                _litEvaldDaysInUse.Text = "Your domain: " + userDomainName + " is registered!";
            }
        }
	}





}
