/*
 * DNN module control that hosts five child user controls and hands each of them this module's
 * configuration when the page loads. OnInit attaches page_Load to the Load event. page_Load then
 * copies ModuleConfiguration into every child and clears the tab selection kept in session. Any
 * exception raised during that work is shown in the module as a red error message and logged, so
 * the page still renders.
 */
using System;
using System.ComponentModel;

using System.Data.SqlClient; 
using System.Xml.Xsl; 
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using DotNetNuke;
using DotNetNuke.Entities;
using DotNetNuke.Entities.Host;
using DotNetNuke.Entities.Portals;

using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.UI.Skins.Controls;
using DotNetNuke.UI.WebControls;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;

using ZalneLix.MPUS.X.UI.UserControls;
using ZalneLix.MPUS.X.ComponentArt.Web.UI.N35;

namespace ZalneLix.MPUS.X.UI
{
	/// <summary>
	/// Summary description for Management.
	/// </summary>
	public class Management : DotNetNuke.Entities.Modules.PortalModuleBase
	{

		/// <summary>
		/// The five child controls receive no value in this class, yet page_Load dereferences every
		/// one of them. Each must therefore be set before Load runs, or the NullReferenceException
		/// lands in the catch block.
		/// </summary>
		protected ZalneLix.MPUS.X.UI.UserControls.Home _ctlHome;
		protected ZalneLix.MPUS.X.UI.UserControls.Globals _ctlGlobals;

		protected ZalneLix.MPUS.X.UI.UserControls.SharedAreas _ctlSharedAreas;
		protected ZalneLix.MPUS.X.UI.UserControls.PortalSharing _ctlPortalSharing;

		protected ZalneLix.MPUS.X.UI.UserControls.SAPortalAlias _ctlSAPortalAlias;
		/// <summary>
		/// Runs on every request, postbacks included, so the children get the configuration again
		/// each time.
		/// </summary>
		private void page_Load(System.Object sender, System.EventArgs e)
		{
			try
			{
				// Each child receives the same ModuleConfiguration object this module holds, so
				// all of them work against the same module settings.
				this._ctlHome.ModuleConfiguration = this.ModuleConfiguration;

				this._ctlGlobals.ModuleConfiguration = this.ModuleConfiguration;

				this._ctlSharedAreas.ModuleConfiguration = this.ModuleConfiguration;

				this._ctlPortalSharing.ModuleConfiguration = this.ModuleConfiguration;

				this._ctlSAPortalAlias.ModuleConfiguration = this.ModuleConfiguration;

				this.localizeTabStrip();

				// Any tab selection stored in session under the shared key is dropped on each
				// load, so it cannot carry over to later loads of this module.
				if (this.Session[ZalneLix.MPUS.X.UI.Utils.Consts._c_TabSelected] != null)
				{
					this.Session[ZalneLix.MPUS.X.UI.Utils.Consts._c_TabSelected] = null;
				};

				
			}
			catch(Exception exc)	//Module failed to load
			{
				// The error is reported in two places: as a red message inside the module and in
				// the DNN exception log. The exception is not rethrown.
				DotNetNuke.UI.Skins.Skin.AddModuleMessage(this,exc.Message,ModuleMessage.ModuleMessageType.RedError);
				Exceptions.LogException(exc);
			}
		}


		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before the Load event fires. Init precedes Load, so wiring
		/// the handler here ensures page_Load is attached in time.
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
			this.Load += new System.EventHandler(this.page_Load);

		}
		#endregion

		#region Methods
		private void localizeTabStrip()
		{
		}


		private void _tbstrMain_ItemSelected(object sender, TabStripTabEventArgs e)
		{
			string script = "<script language=\"javascript\">"; 
			script+= "var target = '_blank';";
			script+= "window.open('http://www.vendor.example/help/html/mpusx_3/', 'target', 'fullscreen=no,channelmode=no, toolbar=no,menubar=no,location=no,directories=no,height=800,width=800,resizable=yes,scrollbars=yes')";
			script+= "</script>";			
			Page.ClientScript.RegisterStartupScript(this.GetType(), "winOpen", script);
		}



		private string LookupCountry()
		{
		    String myIP;
		    bool local = false;
		    bool useCaching = true;
		    string dataFilePath = "controls/CountryListBox/Data/GeoIP.dat";

		    if (Page.Request.UserHostAddress == "127.0.0.1")
		        local = true;
		    
		    
		    myIP = Page.Request.UserHostAddress;
		        
		    if (Context.Cache.Get("GeoIPData") == null & useCaching)
		    {
		        Context.Cache.Insert("GeoIPData", CountryLookup.FileToMemory(Context.Server.MapPath(dataFilePath)), new CacheDependency(Context.Server.MapPath(dataFilePath)));
		    }

		    if (local)
		        return Null.NullString;

		    CountryLookup lookup;
		    if (useCaching)
		        lookup = new CountryLookup((MemoryStream) (Context.Cache.Get("GeoIPData")));
		    else
		        lookup = new CountryLookup(Context.Server.MapPath(dataFilePath));
		    string fullName = Null.NullString;
		    try
		    {
		        fullName = lookup.LookupCountryName(myIP);
		    }
		    catch (Exception exc)
		    {
		        DotNetNuke.Services.Exceptions.Exceptions.LogException(exc);
		    }
		    return fullName;
		}


		#endregion

	}




	//Management

}
