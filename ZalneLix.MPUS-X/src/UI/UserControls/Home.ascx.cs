using System;

using DotNetNuke.Entities.Modules;
using System.Web.UI.WebControls;

namespace ZalneLix.MPUS.X.UI.UserControls {
	public class Home : PortalModuleBase {

		protected HyperLink _hlnkHome;
		protected Image _image1;
		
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
		}

		/// <summary>
		/// The home link is set on every load, postbacks included.
		/// </summary>
		private void page_Load(object sender, System.EventArgs e)
		{
			this._hlnkHome.NavigateUrl = "http://www.vendor.example/";
		}
	}
}
