/*
 * Exposes one shared data-access object whose concrete class is chosen at run time and built by
 * reflection when the type is first used. The static constructor fills the private static field
 * once, and Instance() hands that same object to every caller. The abstract members are the
 * operations a concrete provider must supply: reads return IDataReader objects for the caller to
 * read and close, most writes return nothing, and several add and count calls return an int.
 * Wrapper classes such as the portal alias controller call Instance() and then one of these
 * members.
 */
using System;
using System.Web;
using System.Data;
using DotNetNuke;

namespace ZalneLix.MPUS.X.Engine
{
	public abstract class DataProvider
	{
		#region Private Members
		/// <summary>
		/// Written only by CreateProvider during static construction and read only by Instance().
		/// There is no other setter, so the provider cannot be replaced later in the process.
		/// </summary>
		private static DataProvider _objProvider = null;
		#endregion

		#region Constructors

		/// <summary>
		/// constructor, gets the singleton provider instance for our child
		/// provider instance.
		/// </summary>
		static DataProvider()
		{
			// The runtime runs a static constructor once, before the first access to any static
			// member, so Instance() never reads the field before this call completes. An exception
			// escaping from here reaches callers wrapped in TypeInitializationException, and every
			// later use of the type fails the same way.
			CreateProvider();
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// create the provider instance using reflection to construct the object
		/// </summary>
		private static void CreateProvider()
		{   
			try 
			{
				// DotNetNuke's reflection helper resolves the configured provider for the "data"
				// provider type and constructs the matching class from the given namespace and
				// assembly. The cast requires that class to derive from DataProvider; a mismatch
				// throws InvalidCastException, which the catch below turns into ArgumentException.
				_objProvider = (DataProvider)DotNetNuke.Framework.Reflection.CreateObject("data", "ZalneLix.MPUS.X.Engine", "ZalneLix.MPUS-X") ;
			}
			catch (System.Exception ex)
			{
				// Only the message is carried over, and the original exception is not attached as
				// an inner exception, so its type and stack trace do not reach callers.
				throw new ArgumentException(ex.Message);
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// refer to the provider wrapper in real world usage, not this class.
		/// </summary>
		public static DataProvider Instance()
		{
			// Returns the same object on every call. No lock is needed because the runtime
			// guarantees the static constructor has finished before this body runs.
			return _objProvider;
		}
		#endregion

		#region Core Methods
		/// <summary>
		/// Each reader-returning member hands an open IDataReader to the caller, who must close it.
		/// The controller wrappers do this in finally blocks, so the reader is released even when
		/// mapping throws.
		/// </summary>
		public abstract IDataReader SharedAreasList();
		public abstract IDataReader PoralAliasList(int PortalID);
		public abstract IDataReader PortalListByUserID(int UserID);
		public abstract IDataReader CheckDuplicatedUser();

		public abstract void SharedAreaEdit(int sharedAreaId, string sharedAreaName, string sharedAreaDescription);
		public abstract void SharedAreaAdd(string name, string comment);
		public abstract void SharedAreaDelete(int SharedAreaID);

        public abstract IDataReader PortalList(string CultureCode);

		public abstract IDataReader AssignedSharedAreaGet(int PortalID);
		public abstract void AssignedSharedAreaSet(int SharedAreaID, int PortalID, int SharePortalUser, int ShareSAUser);
		public abstract void AssignedSharedAreaRemove(int SharedAreaID, int PortalID);
		public abstract IDataReader AssignedSharedAreaCheck(int SharedAreaID, int PortalID);

		public abstract void SaveOryginalUserData(int UserID, string UserName, int PortalID);
		public abstract void RemoveOryginalUserData(int UserID, string UserName, int PortalId);
		public abstract IDataReader GetOryginalUserData(string UserName);
		public abstract IDataReader GetOryginalUserDataByID(int UserID);
		/// <summary>
		/// Overload resolution picks the method from the argument type: a string selects the
		/// UserName lookup above and an int selects this PortalID lookup. A lookup by user id
		/// therefore needs the separately named GetOryginalUserDataByID, because the int overload
		/// is already taken by PortalID.
		/// </summary>
		public abstract IDataReader GetOryginalUserData(int PortalID);
		public abstract IDataReader GetPortalsInSharedArea(int SharedAreaID);
		public abstract IDataReader GetPortalsInSharedArea_WithSA(int SharedAreaID);
		public abstract IDataReader GetPortalsInSharedArea_WithPortal(int SharedAreaID);
		public abstract void UserToPortalAdd(int UserId, int PortalId, bool Authorised);
		public abstract void UserToPortalRemove(int UserId, int PortalId);
		public abstract void ClearOryginalUserData(int UserID, int PortalID);

		public abstract void PortalSettingsSet(int PortalID, int ShareRole, int ShareGroup, int ShareUserInRole);
		public abstract IDataReader PortalSettingsGet(int PortalID);
		public abstract void PortalSettingsUpdate(int PortalID, int ShareRole, int ShareGroup, int ShareUserInRole);
		public abstract void PortalSettingsRemove(int PortalID);

		public abstract void RoleInSharedAreaSet(string RoleName, int PortalId, int SharedRole, int RoleId, int SharedUsersRole);
		public abstract IDataReader RoleInSharedAreaGet(int PortalID);
		public abstract IDataReader RoleInAllSharedAreaGet();
		public abstract void RoleInSharedAreaUpdate(string RoleName, int PortalId, int SharedRole, int RoleId, int SharedUsersRole);
		public abstract void RoleInSharedAreaRemove(int RoleID);

		/// <summary>
		/// Fourteen arguments are passed by position, and several share a type: three ints and six
		/// strings for name, billing, trial, RSVP and icon values. A swapped argument still
		/// compiles, so implementations and callers must keep this exact order.
		/// </summary>
		public abstract int RoleAdd(int PortalId, int RoleGroupId, string RoleName, string Description, float ServiceFee,
		string BillingPeriod, string BillingFrequency, float TrialFee, int TrialPeriod, string TrialFrequency, bool IsPublic, bool AutoAssignment, string RSVPCode,
		string IconFile);

		public abstract void GroupInSharedArea_Add(string groupName, int portalID, int groupId, int sharedGroup);
		public abstract void GroupInSharedArea_Set(string groupName, int portalID, int groupId, int sharedGroup);
		public abstract IDataReader GroupInSharedArea_Get(int portalID);
		public abstract void GroupInSharedArea_Delete(int portalID);
		public abstract void GroupInSharedArea_DeleteByGroup(int groupID);
		public abstract IDataReader GroupInSharedArea_GetByGroup(int groupID);

		public abstract IDataReader RoleInSharedArea_GetByRole(int roleID);

		public abstract void ZalneLix_MPUS_X_UserInSharedAreaBulkAdd(int portalID, int sharedAreaId);
		public abstract void ZalneLix_MPUS_X_UserInSharedAreaBulkRemove(int portalID);
		public abstract void ZalneLix_MPUS_X_UserInRolesInSharedAreaBulkRemove(int portalID, int roleId, int mainPortalId);
		/// <summary>
		/// sourcePortalId comes before destinationPortalId here and in the two methods that follow.
		/// All of them are ints, so reversing them compiles and sends the wrong portal ids to the
		/// provider.
		/// </summary>
		public abstract void ZalneLix_MPUS_X_UserToPortalBulkAdd(int sourcePortalId, int destinationPortalId, int sharedAreaId);
		public abstract void ZalneLix_MPUS_X_UserRoleToPortalBulkAdd(int sourcePortalId, int destinationPortalId, int createByUser);
		public abstract void ZalneLix_MPUS_X_AutoAssignmentRole(int sourcePortalId, int destinationPortalId, int createByUser);
		public abstract void ZalneLix_MPUS_X_ShareUserInSelectedRole_Bulk(string roleName, int roleId, int MainPortalID, int tempPortalID, int SharedAreaID);

		public abstract int ZalneLix_MPUS_X_SharedRolesAdd(int PortalId, int RoleId, int SharedAreaId);
		public abstract void ZalneLix_MPUS_X_SharedRolesUpdate(int SharedRoleId, int PortalId, int RoleId, int SharedAreaId);
		public abstract void ZalneLix_MPUS_X_SharedRolesDelete(int SharedRoleId);
		public abstract IDataReader ZalneLix_MPUS_X_SharedRolesGet(int SharedRoleId);
		public abstract IDataReader ZalneLix_MPUS_X_SharedRolesGet_BySharedArea(int SharedAreaId);
		public abstract int ZalneLix_MPUS_X_SharedRolesCountAll();
		public abstract IDataReader ZalneLix_MPUS_X_SharedRolesGetAll();
		public abstract void ZalneLix_MPUS_X_SharedRolesDeleteAll();
		public abstract void ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal(int SharedAreaId, int PortalId);
		public abstract int ZalneLix_MPUS_X_SharedRolesCountByPortalId(int portalId);

		public abstract IDataReader ZalneLix_MPUS_X_PortalListInSAByPortalID(int PortalId);

		public abstract int ZalneLix_MPUS_X_SharedGroupsAdd(int PortalId, int GroupId, int SharedAreaId);
		public abstract void ZalneLix_MPUS_X_SharedGroupsUpdate(int SharedGroupId, int PortalId, int GroupId, int SharedAreaId);
		public abstract void ZalneLix_MPUS_X_SharedGroupsDelete(int SharedGroupId);
		public abstract IDataReader ZalneLix_MPUS_X_SharedGroupsGet(int SharedGroupId);
		public abstract int ZalneLix_MPUS_X_SharedGroupsCountAll();
		public abstract IDataReader ZalneLix_MPUS_X_SharedGroupsGetAll();
		public abstract void ZalneLix_MPUS_X_SharedGroupsDeleteAll();
		/// <summary>
		/// The parameter order here is PortalId, then SharedAreaId. This is the reverse of
		/// ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal above, and since both are ints, a mix-up
		/// compiles without warning.
		/// </summary>
		public abstract void ZalneLix_MPUS_X_SharedGroupsDelete_BySAAndPortal(int PortalId, int SharedAreaId);
		public abstract IDataReader ZalneLix_MPUS_X_SharedGroupsGet_BySA(int SharedAreaId);

		public abstract int ZalneLix_MPUS_X_LicenseDomainsAdd(string Domain, string LastCheck, string DomainStatus);
		public abstract void ZalneLix_MPUS_X_LicenseDomainsUpdate(int DomainLicId, string Domain, string LastCheck, string DomainStatus);
		public abstract void ZalneLix_MPUS_X_LicenseDomainsDelete(int DomainLicId);
		public abstract IDataReader ZalneLix_MPUS_X_LicenseDomainsGet(int DomainLicId);
		public abstract int ZalneLix_MPUS_X_LicenseDomainsCountAll();
		public abstract IDataReader ZalneLix_MPUS_X_LicenseDomainsGetAll();
		public abstract void ZalneLix_MPUS_X_LicenseDomainsDeleteAll();

		public abstract IDataReader ZalneLix_MPUS_X_GetDomainAliasByTabs();

		public abstract int ZalneLix_MPUS_X_PortalAliasAdd(int PortalId, int PortalAliasID, bool IsAliasShared);
		public abstract void ZalneLix_MPUS_X_PortalAliasUpdate(int SharedAliasId, int PortalId, int PortalAliasID, bool IsAliasShared);
		public abstract void ZalneLix_MPUS_X_PortalAliasDelete(int SharedAliasId);
		public abstract IDataReader ZalneLix_MPUS_X_PortalAliasGet(int SharedAliasId);
		public abstract int ZalneLix_MPUS_X_PortalAliasCountAll();
		public abstract IDataReader ZalneLix_MPUS_X_PortalAliasGetAll();
		public abstract void ZalneLix_MPUS_X_PortalAliasDeleteAll();
		public abstract IDataReader ZalneLix_MPUS_X_PortalAliasGet_ByPortalAliasID(int PortalAliasID);
		public abstract IDataReader ZalneLix_MPUS_X_PortalAliasGetAll_ByPortalId(int portalId);

		public abstract void ZalneLix_MPUS_X_ShareAutoAssignementRole(int roleID, int portalId);

		public abstract int ZalneLix_MPUS_X_ProfilesInSharedAreaAdd(string PropertyName, int PortalId, int PropertyDefinitionID);
		public abstract void ZalneLix_MPUS_X_ProfilesInSharedAreaUpdate(int MPUS_PropertyDefinitionID, string PropertyName, int PortalId, int PropertyDefinitionID);
		public abstract void ZalneLix_MPUS_X_ProfilesInSharedAreaDelete(int MPUS_PropertyDefinitionID);
		public abstract IDataReader ZalneLix_MPUS_X_ProfilesInSharedAreaGet(int MPUS_PropertyDefinitionID);
		public abstract int ZalneLix_MPUS_X_ProfilesInSharedAreaCountAll();
		public abstract IDataReader ZalneLix_MPUS_X_ProfilesInSharedAreaGetAll();
		public abstract void ZalneLix_MPUS_X_ProfilesInSharedAreaDeleteAll();
		public abstract void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles(int pSourcePortalId);
		public abstract void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_Remove(int pSourcePortalId);
		public abstract void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_FromSA(int pSourcePortalId);
		public abstract void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_RemoveFromSA(int pSourcePortalId);

		/// <summary>
		/// Reports the trigger state that ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable switches,
		/// so callers can read the state before switching it.
		/// </summary>
		public abstract bool ZalneLix_MPUS_X_Profiles_Triggers_Disabled();
		/// <summary>
		/// Takes no argument, so the state it leaves depends on the state it starts from. Read
		/// ZalneLix_MPUS_X_Profiles_Triggers_Disabled first when the outcome matters.
		/// </summary>
		public abstract void ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable();
		#endregion

	}

}
