/*
 * Shared strings: a delete-confirmation prompt, session and parameter key names, and the handler
 * name and type strings that UtilsConfig compares with entries in web.config.
 */
namespace ZalneLix.MPUS.X.UI.Utils
{
	/// <summary>
	/// Summary description for Consts.
	/// </summary>
	public abstract class Consts
	{
		#region Consts Declaration
		/// <summary>
		/// Only this value is const, so it is compiled into callers. The static string fields below
		/// can still be reassigned at run time.
		/// </summary>
		public const string _c_Delete_Confirmation = "Are You Sure You Want To Delete This Item ?";
		#endregion

		#region Variaveis Publicas
		public static string C_APP_KEY = "YOUR_APP_KEY";

		#region Variaveis Login
		public static string _c_SHARED_AREA_ID = "saId";
		public static string _c_PORTAL_ID = "pId";
		#endregion

		public static string _c_PortalSharingWizard = "PortalSharingWizard";
		/// <summary>
		/// Management.page_Load clears the session entry stored under this key.
		/// </summary>
		public static string _c_TabSelected = "TabSelected";

		public static string _c_GroupRolesSelection =  "GroupRolesSelection";
		public static string _c_RoleSelection =  "RoleSelection";
		public static string _c_USRRoleSelection = "USRRoleSelection";
		public static string _c_UsersInRoleSelection = "UsersInRoleSelection";

		#region LinkClick
		/// <summary>
		/// CheckLinkClickEnabled looks up the web.config handler entry whose name equals this
		/// value.
		/// </summary>
		public static string _c_ZalneLix_LC_Handler_Name = "LinkClickHandler";
		public static string _c_ZalneLix_LC_Handler_Path = "LinkClick.aspx";
		/// <summary>
		/// Assembly-qualified type name. CheckLinkClickEnabled reports true only when the handler
		/// entry's type attribute contains this exact text.
		/// </summary>
		public static string _c_ZalneLix_LC_Handler_Type_MPUSX = "ZalneLix.MPUS.X.ProfileProvider.FileServerHandler, ZalneLix.MPUS-X.ProfileProvider";
		public static string _c_ZalneLix_LC_Handler_Type_DotNetNuke = "DotNetNuke.Services.FileSystem.FileServerHandler, DotNetNuke";
		#endregion
		#endregion


	}
	//end class
}
