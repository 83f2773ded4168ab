using System;
using System.Collections;

using DotNetNuke.Entities;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;



namespace ZalneLix.MPUS.X.UI.Utils.PortalSharingWizard
{
	/// <summary>
	/// Summary description for PortalSharingWizardController.
	/// </summary>
	public class PortalSharingWizardController
	{

		public int PortalId { get; set;}

		public String PortalName { get; set; }

		public int SharedAreaId { get; set; }

		/// <summary>
		/// Holds the wizard state between steps; each Confirmed flag records that its step was
		/// finished.
		/// </summary>
		public ArrayList SelectedRoles { get; set; }

		public bool ShareAllUsers { get; set; }

		public bool ShareSAUser { get; set; }

		public bool SharePortalUser { get; set; }

		public bool IsSASelected { get; set; }

		public bool RolesSelected { get; set; }

		//Saber que el WIZARD ha pasado por el Step1
		//y que el usuario marco todos los usuarios o no de la SHARED AREA

		public bool ConfirmedIsSASelectedStep1 { get; set; }

		//Saber que el WIZARD ha pasado por el Step2
		//y que el usuario marco los roles de DNN

		public bool ConfirmedRolesSelectedStep2 { get; set; }

		//Saber que el WIZARD ha pasado por el Step3
		//y que el usuario marco los roles y groups de MPUS-X para compartir

		public Boolean Step3RolesSharingEnabled { get; set; }

		public ArrayList Step3RolesToShare { get; set; }

		public ArrayList Step3GroupsToShare { get; set; }

		public bool ConfirmedStep3 { get; set; }

		public Boolean Step4UserInRoleSharingEnabled { get; set; }

		public ArrayList Step4UserInRoleSharing { get; set; }

		public bool ConfirmedStep4 { get; set; }

		/// <summary>
		/// Final confirmation after all steps.
		/// </summary>
		public bool Confirmed { get; set; }


	}
}
