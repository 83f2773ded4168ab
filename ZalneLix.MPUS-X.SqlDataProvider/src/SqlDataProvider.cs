/*
 * Maps the add-on's data-access calls onto SQL Server stored procedures through the Data
 * Application Block's SqlHelper. The constructor reads the default "data" provider entry once and
 * normalises the owner and qualifier prefixes. Each method then joins owner, qualifier and
 * procedure name and passes its arguments to SqlHelper, which binds them in the order given. Calls
 * either return a data reader to the caller, discard the affected-row count, or convert a single
 * scalar to int or bool. PortalList calls the platform's own GetPortals procedure, and one count
 * query runs inline SQL text instead of a procedure.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Framework.Providers;

using Microsoft.ApplicationBlocks.Data;

namespace ZalneLix.MPUS.X.Engine
{

	/// <summary>
	/// Runs the add-on's stored procedures through SqlHelper. Every procedure name is formed as
	/// DatabaseOwner + ObjectQualifier + name, so both prefixes must be normalised before any call;
	/// the constructor does this once.
	/// </summary>
	public class SqlDataProvider : DataProvider
	{
		#region  Private Members 
		/// <summary>
		/// Section key passed to ProviderConfiguration.GetProviderConfiguration. Being a const, it
		/// can be read by the instance field initialiser below, which runs before the constructor
		/// body.
		/// </summary>
		private const string providerType = "data";

		/// <summary>
		/// After construction this holds the result of Config.GetConnectionString(). Each data
		/// method passes it to SqlHelper, which opens its own connection from it for that one call.
		/// </summary>
		private string _connectionString;
		/// <summary>
		/// The raw providerPath attribute, read in the constructor without any change. Within this
		/// class it is read only through the ProviderPath property.
		/// </summary>
		private string _providerPath;
		/// <summary>
		/// After construction this is either empty or ends in an underscore, e.g. "dnn_". It sits
		/// between the owner and the procedure name in every call.
		/// </summary>
		private string _objectQualifier;
		/// <summary>
		/// After construction this is either empty or ends in a dot, e.g. "dbo.". It is the first
		/// part of every procedure or table name built in this class.
		/// </summary>
		private string _databaseOwner;
		#endregion 

		#region  Properties 

		/// <summary>
		/// Every data method reads this property rather than the field. There is no setter, so the
		/// value is fixed once the constructor finishes.
		/// </summary>
		public string ConnectionString {
			get { return _connectionString; }
		}

		public string ProviderPath {
			get { return _providerPath; }
		}

		/// <summary>
		/// Already normalised: it is empty or carries its trailing underscore, so callers can
		/// prefix it to a name without adding a separator.
		/// </summary>
		public string ObjectQualifier {
			get { return _objectQualifier; }
		}

		/// <summary>
		/// Already normalised: it is empty or ends in a dot. With an empty owner, names resolve
		/// under the connection's default schema.
		/// </summary>
		public string DatabaseOwner {
			get { return _databaseOwner; }
		}
		#endregion

		#region  Constructors 

		/// <summary>
		/// Initialised before the constructor body runs, so the default provider lookup below can
		/// use it.
		/// </summary>
		private ProviderConfiguration _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(providerType);

		/// <summary>
		/// All four fields are set here and nowhere else, so every data method depends on this
		/// having run. If the default provider name has no entry in the section, the cast yields
		/// null and the first attribute read throws NullReferenceException.
		/// </summary>
		public SqlDataProvider()
		{
			// Takes the default entry under the "data" provider section; its attributes supply the
			// path, qualifier and owner used below.
			Provider objProvider = (Provider)(_providerConfiguration.Providers[_providerConfiguration.DefaultProvider]);

			//Read the configuration specific information for this provider
			if ((objProvider.Attributes["connectionStringName"] != "") && (System.Configuration.ConfigurationManager.AppSettings[objProvider.Attributes["connectionStringName"]] != "")) {
				_connectionString = System.Configuration.ConfigurationManager.AppSettings[objProvider.Attributes["connectionStringName"]];
			} else {
				_connectionString = objProvider.Attributes["connectionString"];
			}

			// The connection string chosen from connectionStringName or connectionString just
			// above is always replaced here by Config.GetConnectionString(), so those two
			// attribute reads only matter if this line changes.
			_connectionString = Config.GetConnectionString();

			// Stored exactly as configured; no separator handling is applied, unlike the qualifier
			// and owner below.
			_providerPath = objProvider.Attributes["providerPath"];
			_objectQualifier = objProvider.Attributes["objectQualifier"];

			// The qualifier is prefixed to every procedure name, so a trailing underscore is added
			// when missing: "dnn" becomes "dnn_" and the call becomes
			// "dnn_ZalneLix_MPUS_X_SAList". An empty qualifier stays empty. The non-short-circuit
			// & still evaluates EndsWith, so a missing attribute (null) throws here rather than
			// being skipped.
			if ((_objectQualifier != "") & !_objectQualifier.EndsWith("_")) {
				_objectQualifier += "_";
			}

			// Read after the qualifier is settled; the two prefixes are handled independently.
			// With an empty owner and qualifier "dnn_", the procedure name becomes
			// "dnn_ZalneLix_MPUS_X_SAList".
			_databaseOwner = objProvider.Attributes["databaseOwner"];

			// The owner is joined directly to the qualifier, so a trailing dot is added when
			// missing: "dbo" becomes "dbo." giving "dbo.dnn_ZalneLix_MPUS_X_SAList". As above, &
			// evaluates both sides, so a null owner throws.
			if ((_databaseOwner != "") & !_databaseOwner.EndsWith(".")) {
				_databaseOwner += ".";
			}
		}
		#endregion 

		#region ZalneLix_MPUS_X_SharedAreaList
		/// <summary>
		/// Takes no arguments, so the procedure is executed with no parameter values bound. The
		/// reader's rows come straight from the procedure's result set.
		/// </summary>
		public override IDataReader SharedAreasList()
		{
			// Readers returned by these methods hold an open connection until the caller closes or
			// disposes them.
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SAList");
		}
		#endregion

		#region ZalneLix_MPUS_X_PoralAliasList
		/// <summary>
		/// Binds the single portal id to the procedure's one expected parameter. The procedure it
		/// calls is ZalneLix_MPUS_X_PortalAliasList.
		/// </summary>
		public override IDataReader PoralAliasList(int PortalID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasList", PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalListByUserID
		/// <summary>
		/// Filters by user: the user id is the only value passed, and the rows come back as a
		/// reader.
		/// </summary>
		public override IDataReader PortalListByUserID(int UserID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalListByUserID", UserID);
		}
		#endregion

		#region ZalneLix_MPUS_X_SAEdit
		/// <summary>
		/// Values go in the order id, name, description. That order must match the SAEdit
		/// procedure's parameters, because SqlHelper assigns them by position.
		/// </summary>
		public override void SharedAreaEdit(int sharedAreaId, string sharedAreaName, string sharedAreaDescription)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SAEdit", sharedAreaId, sharedAreaName, sharedAreaDescription);
		}
		#endregion

		#region ZalneLix_MPUS_X_SAAdd
		/// <summary>
		/// The affected-row count from ExecuteNonQuery is discarded, so this returns nothing about
		/// the new row. A caller needing the result must re-read it, for example through
		/// SharedAreasList.
		/// </summary>
		public override void SharedAreaAdd(string name, string comment)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SAAdd", name, comment);
		}
		#endregion

		#region ZalneLix_MPUS_X_SADelete
		/// <summary>
		/// Deletes by shared area id alone. Any clean-up of rows that reference that area is left
		/// to the procedure.
		/// </summary>
		public override void SharedAreaDelete(int SharedAreaID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SADelete", SharedAreaID);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalList
		/// <summary>
		/// Unlike the other members, this calls the platform's GetPortals rather than an add-on
		/// procedure. On older databases CultureCode is simply not sent.
		/// </summary>
		public override IDataReader PortalList(string CultureCode)
		{
			// From database version 6.1.0 GetPortals takes a culture code, and older versions take
			// none; passing an extra positional value to the older procedure would not match its
			// parameters, so the call is split on the version.
			if (Globals.DataBaseVersion < new Version(6, 1, 0)) {
				return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "GetPortals");
			} else {
				return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "GetPortals", CultureCode);
			}
		}
		#endregion

		#region ZalneLix_MPUS_X_CheckDuplicatedUser
		/// <summary>
		/// Takes no input; whatever rows the CheckDuplicates procedure selects are returned
		/// unfiltered to the caller.
		/// </summary>
		public override IDataReader CheckDuplicatedUser()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_CheckDuplicates");
		}
		#endregion

		#region ZalneLix_MPUS_X_AssignedSharedAreaGet
		/// <summary>
		/// Reads the shared-area assignment for one portal from the PortalAssignedGet procedure.
		/// </summary>
		public override IDataReader AssignedSharedAreaGet(int PortalID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAssignedGet", PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_AssignedSharedAreaSet
		/// <summary>
		/// Both sharing options are passed as ints rather than bools, in the order area, portal,
		/// portal-user flag, area-user flag.
		/// </summary>
		public override void AssignedSharedAreaSet(int SharedAreaID, int PortalID, int SharePortalUser, int ShareSAUser)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAssignedSet", SharedAreaID, PortalID, SharePortalUser, ShareSAUser);
		}
		#endregion

		#region ZalneLix_MPUS_X_AssignedSharedAreaRemove
		public override void AssignedSharedAreaRemove(int SharedAreaID, int PortalID)
		{
			// The procedure receives PortalID first and SharedAreaID second, the reverse of this
			// method's parameter order; SqlHelper binds these values by position, so the order
			// here must match the procedure's parameter list, not the method signature.
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAssignedRemove", PortalID, SharedAreaID);
		}
		#endregion

		#region ZalneLix_MPUS_X_AssignedSharedAreaCheck
		/// <summary>
		/// The reader's rows show whether the pair exists; callers decide by reading rows, not from
		/// a return code.
		/// </summary>
		public override IDataReader AssignedSharedAreaCheck(int SharedAreaID, int PortalID)
		{
			// Same reversed order as AssignedSharedAreaRemove: PortalID is passed before
			// SharedAreaID to match the procedure's positional parameters.
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAssignedCheck", PortalID, SharedAreaID);
		}
		#endregion

		#region ZalneLix_MPUS_X_SaveOryginalUserData
		/// <summary>
		/// Values go in the order UserID, UserName, PortalID. The matching remove call below sends
		/// the first two the other way round.
		/// </summary>
		public override void SaveOryginalUserData(int UserID, string UserName, int PortalID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaAdd", UserID, UserName, PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_RemoveOryginalUserData
		public override void RemoveOryginalUserData(int UserID, string UserName, int PortalId)
		{
			// UserName goes before UserID here, unlike SaveOryginalUserData; the values are bound
			// by position, so this order follows the remove procedure's own parameter list.
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaRemove", UserName, UserID, PortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_ClearOryginalUserData
		/// <summary>
		/// Clears by user and portal only; unlike the remove call, no user name is sent.
		/// </summary>
		public override void ClearOryginalUserData(int UserID, int PortalID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaClear", UserID, PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GetOryginalUserData
		/// <summary>
		/// Overload chosen when a string is passed. It looks the user up by name.
		/// </summary>
		public override IDataReader GetOryginalUserData(string UserName)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaGet_ByUserName", UserName);
		}
		#endregion

		#region ZalneLix_MPUS_X_GetOryginalUserDataByID
		/// <summary>
		/// Looks up by user id. It has its own name because GetOryginalUserData(int) already means
		/// a portal lookup.
		/// </summary>
		public override IDataReader GetOryginalUserDataByID(int UserID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaGet_ByUserID", UserID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GetOryginalUserData_ByPortalID
		/// <summary>
		/// Overload chosen for an int argument. GetOryginalUserData(5) therefore reads portal 5's
		/// rows, not user 5's; use GetOryginalUserDataByID for a user id.
		/// </summary>
		public override IDataReader GetOryginalUserData(int PortalID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaGet_ByPortalID", PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GetPortalsInSharedArea
		/// <summary>
		/// The three PortalsInSharedArea readers take the same single area id. They differ only in
		/// which procedure runs, and so in the rows returned.
		/// </summary>
		public override IDataReader GetPortalsInSharedArea(int SharedAreaID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalsInSharedArea", SharedAreaID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GetPortalsInSharedArea_WithSA
		public override IDataReader GetPortalsInSharedArea_WithSA(int SharedAreaID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalsInSharedArea_WithSA", SharedAreaID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GetPortalsInSharedArea_WithPortal
		public override IDataReader GetPortalsInSharedArea_WithPortal(int SharedAreaID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalsInSharedArea_WithPortal", SharedAreaID);
		}
		#endregion

		#region ZalneLix_MPUS_X_UserToPortalAdd
		/// <summary>
		/// Authorised is passed as a .NET bool and assigned to the procedure's third parameter.
		/// UserId comes before PortalId.
		/// </summary>
		public override void UserToPortalAdd(int UserId, int PortalId, bool Authorised)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserToPortalAdd", UserId, PortalId, Authorised);
		}
		#endregion

		#region ZalneLix_MPUS_X_UserToPortalRemove
		public override void UserToPortalRemove(int UserId, int PortalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserToPortalRemove", UserId, PortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalSettingsSet
		/// <summary>
		/// Same four values, in the same order, as PortalSettingsUpdate. Only the procedure
		/// differs.
		/// </summary>
		public override void PortalSettingsSet(int PortalID, int ShareRole, int ShareGroup, int ShareUserInRole)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalSettingsSet", PortalID, ShareRole, ShareGroup, ShareUserInRole);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalSettingsGet
		public override IDataReader PortalSettingsGet(int PortalID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalSettingsGet", PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalSettingsUpdate
		/// <summary>
		/// Takes exactly the arguments of PortalSettingsSet. Callers pick between the two by which
		/// procedure they need to run.
		/// </summary>
		public override void PortalSettingsUpdate(int PortalID, int ShareRole, int ShareGroup, int ShareUserInRole)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalSettingsUpdate", PortalID, ShareRole, ShareGroup, ShareUserInRole);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalSettingsRemove
		/// <summary>
		/// Removes by portal id alone.
		/// </summary>
		public override void PortalSettingsRemove(int PortalID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalSettingsRemove", PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_RoleInSharedAreaSet
		/// <summary>
		/// RoleName is sent first and RoleId fourth. The same five-value order is used by
		/// RoleInSharedAreaUpdate.
		/// </summary>
		public override void RoleInSharedAreaSet(string RoleName, int PortalId, int SharedRole, int RoleId, int SharedUsersRole)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_RoleInSharedAreaSet", RoleName, PortalId, SharedRole, RoleId, SharedUsersRole);
		}
		#endregion

		#region ZalneLix_MPUS_X_RoleInSharedAreaGet
		public override IDataReader RoleInSharedAreaGet(int PortalID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_RoleInSharedAreaGet", PortalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_RoleInAllSharedAreaGet
		/// <summary>
		/// Reads the role sharing rows without a portal filter, unlike RoleInSharedAreaGet.
		/// </summary>
		public override IDataReader RoleInAllSharedAreaGet()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_RoleInAllSharedAreaGet");
		}
		#endregion

		#region ZalneLix_MPUS_X_RoleInSharedAreaUpdate
		public override void RoleInSharedAreaUpdate(string RoleName, int PortalId, int SharedRole, int RoleId, int SharedUsersRole)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_RoleInSharedAreaUpdate", RoleName, PortalId, SharedRole, RoleId, SharedUsersRole);
		}
		#endregion

		#region ZalneLix_MPUS_X_RoleInSharedAreaRemove
		/// <summary>
		/// Removes by role id only; no portal is sent.
		/// </summary>
		public override void RoleInSharedAreaRemove(int RoleID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_RoleInSharedAreaRemove", RoleID);
		}
		#endregion

		#region ZalneLix_MPUS_X_RoleAdd
		/// <summary>
		/// Fourteen values are passed in exactly the parameter order, from PortalId through
		/// IconFile. ServiceFee and TrialFee go as float, and IsPublic and AutoAssignment go as
		/// bool.
		/// </summary>
		public override int RoleAdd(int PortalId, int RoleGroupId, string RoleName, string Description, float ServiceFee, string BillingPeriod, string BillingFrequency, float TrialFee, int TrialPeriod, string TrialFrequency, bool IsPublic, bool AutoAssignment, string RSVPCode, string IconFile)
		{
			// Any failure while adding the role, including a database error or a result that
			// cannot convert to an integer, is swallowed and reported as -1, so callers must treat
			// -1 as "not created" rather than as an id.
			try {
				return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_RoleAdd", PortalId, RoleGroupId, RoleName, Description, ServiceFee, BillingPeriod, BillingFrequency, TrialFee, TrialPeriod, TrialFrequency, IsPublic, AutoAssignment, RSVPCode, IconFile));
			} catch {
				return -1;
			}
		}
		#endregion

		#region ZalneLix_MPUS_X_GroupInSharedArea_Add
		/// <summary>
		/// Add and Set take identical arguments in the same order: group name, portal, group id,
		/// shared flag.
		/// </summary>
		public override void GroupInSharedArea_Add(string groupName, int portalID, int groupId, int sharedGroup)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_GroupInSharedArea_Add", groupName, portalID, groupId, sharedGroup);
		}
		#endregion

		#region ZalneLix_MPUS_X_GroupInSharedArea_Set
		public override void GroupInSharedArea_Set(string groupName, int portalID, int groupId, int sharedGroup)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_GroupInSharedArea_Set", groupName, portalID, groupId, sharedGroup);
		}
		#endregion

		#region ZalneLix_MPUS_X_GroupInSharedArea_Get
		public override IDataReader GroupInSharedArea_Get(int portalID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_GroupInSharedArea_Get", portalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GroupInSharedArea_Delete
		/// <summary>
		/// Deletes every group row for a portal. GroupInSharedArea_DeleteByGroup narrows by group
		/// id instead.
		/// </summary>
		public override void GroupInSharedArea_Delete(int portalID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_GroupInSharedArea_Delete", portalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GroupInSharedArea_DeleteByGroup
		public override void GroupInSharedArea_DeleteByGroup(int groupID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_GroupInSharedArea_DeleteByGroup", groupID);
		}
		#endregion

		#region ZalneLix_MPUS_X_GroupInSharedArea_GetByGroup
		public override IDataReader GroupInSharedArea_GetByGroup(int groupID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_GroupInSharedArea_GetByGroup", groupID);
		}
		#endregion

		#region ZalneLix_MPUS_X_RoleInSharedArea_GetByRole
		/// <summary>
		/// The method name ends in GetByRole, but the procedure it calls is
		/// RoleInSharedAreaGetByID; the role id is its only value.
		/// </summary>
		public override IDataReader RoleInSharedArea_GetByRole(int roleID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_RoleInSharedAreaGetByID", roleID);
		}
		#endregion

		#region ZalneLix_MPUS_X_ShareUserInSelectedRole_Bulk
		/// <summary>
		/// Five values in order: role name, role id, main portal, temporary portal, shared area.
		/// </summary>
		public override void ZalneLix_MPUS_X_ShareUserInSelectedRole_Bulk(string roleName, int roleId, int MainPortalID, int tempPortalID, int SharedAreaID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ShareUserInSelectedRole_Bulk", roleName, roleId, MainPortalID, tempPortalID, SharedAreaID);
		}
		#endregion

		#region ZalneLix_MPUS_X_UserInSharedAreaBulkAdd
		/// <summary>
		/// Two values, portal then shared area. The matching bulk remove below takes only the
		/// portal.
		/// </summary>
		public override void ZalneLix_MPUS_X_UserInSharedAreaBulkAdd(int portalID, int sharedAreaId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaBulkAdd", portalID, sharedAreaId);
		}
		#endregion

		#region ZalneLix_MPUS_X_UserInSharedAreaBulkRemove
		public override void ZalneLix_MPUS_X_UserInSharedAreaBulkRemove(int portalID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInSharedAreaBulkRemove", portalID);
		}
		#endregion

		#region ZalneLix_MPUS_X_UserInRolesInSharedAreaBulkRemove
		/// <summary>
		/// The portal being cleared comes first and the main portal last, with the role id between
		/// them.
		/// </summary>
		public override void ZalneLix_MPUS_X_UserInRolesInSharedAreaBulkRemove(int portalID, int roleId, int mainPortalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserInRolesInSharedAreaBulkRemove", portalID, roleId, mainPortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_UserToPortalBulkAdd
		/// <summary>
		/// The third value is the shared area id. The next two bulk calls pass a creating user id
		/// in that position instead.
		/// </summary>
		public override void ZalneLix_MPUS_X_UserToPortalBulkAdd(int sourcePortalId, int destinationPortalId, int sharedAreaId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserToPortalBulkAdd", sourcePortalId, destinationPortalId, sharedAreaId);
		}
		#endregion

		#region ZalneLix_MPUS_X_UserRoleToPortalBulkAdd
		/// <summary>
		/// Same signature as ZalneLix_MPUS_X_AutoAssignmentRole, and the same value order into a
		/// different procedure.
		/// </summary>
		public override void ZalneLix_MPUS_X_UserRoleToPortalBulkAdd(int sourcePortalId, int destinationPortalId, int createByUser)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_UserRoleToPortalBulkAdd", sourcePortalId, destinationPortalId, createByUser);
		}
		#endregion

		#region ZalneLix_MPUS_X_AutoAssignmentRole
		public override void ZalneLix_MPUS_X_AutoAssignmentRole(int sourcePortalId, int destinationPortalId, int createByUser)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_AutoAssignmentRole", sourcePortalId, destinationPortalId, createByUser);
		}
		#endregion



		#region ZalneLix_MPUS_X_SharedRolesAdd
		/// <summary>
		/// Unlike RoleAdd, no try/catch wraps this call, so any database error reaches the caller.
		/// </summary>
		public override int ZalneLix_MPUS_X_SharedRolesAdd(int PortalId, int RoleId, int SharedAreaId)
		{
			// The scalar returned by the add procedure is converted to int; a null result converts
			// to 0, and a non-numeric one throws.
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesAdd", PortalId, RoleId, SharedAreaId));
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesUpdate
		/// <summary>
		/// The existing shared-role id comes first, followed by the same three values that the add
		/// call takes.
		/// </summary>
		public override void ZalneLix_MPUS_X_SharedRolesUpdate(int SharedRoleId, int PortalId, int RoleId, int SharedAreaId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesUpdate", SharedRoleId, PortalId, RoleId, SharedAreaId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesDelete
		public override void ZalneLix_MPUS_X_SharedRolesDelete(int SharedRoleId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesDelete", SharedRoleId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesGet
		public override IDataReader ZalneLix_MPUS_X_SharedRolesGet(int SharedRoleId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesGet", SharedRoleId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesGet_BySharedArea
		public override IDataReader ZalneLix_MPUS_X_SharedRolesGet_BySharedArea(int SharedAreaId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesGet_BySharedArea", SharedAreaId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesCountAll
		/// <summary>
		/// ExecuteScalar returns the first column of the first row. With no rows it returns null,
		/// which Convert.ToInt32 turns into 0.
		/// </summary>
		public override int ZalneLix_MPUS_X_SharedRolesCountAll()
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesCountAll"));
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesGetAll
		public override IDataReader ZalneLix_MPUS_X_SharedRolesGetAll()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesGetAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesDeleteAll
		/// <summary>
		/// Sends no arguments, so nothing in this call limits which rows the procedure deletes.
		/// </summary>
		public override void ZalneLix_MPUS_X_SharedRolesDeleteAll()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesDeleteAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal
		/// <summary>
		/// Order is SharedAreaId then PortalId. The shared-groups counterpart below sends PortalId
		/// first, and each must match its own procedure.
		/// </summary>
		public override void ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal(int SharedAreaId, int PortalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal", SharedAreaId, PortalId);
		}
		#endregion



		#region ZalneLix_MPUS_X_SharedRolesCountByPortalId
		/// <summary>
		/// count(*) always yields a single row, so the scalar is 0 when no rows match rather than
		/// null.
		/// </summary>
		public override int ZalneLix_MPUS_X_SharedRolesCountByPortalId(int portalId)
		{
			// Unlike the other members this runs inline SQL; the table name is built from owner
			// and qualifier, while the portal id is passed as a parameter, not concatenated. The
			// count comes back as a scalar and is converted to int.
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "select count(*) from " + DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedRoles where portalid = @PortalId", new SqlParameter("@PortalId", portalId)));
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalListInSAByPortalID
		public override IDataReader ZalneLix_MPUS_X_PortalListInSAByPortalID(int PortalId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalListInSAByPortalID", PortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsAdd
		/// <summary>
		/// Returns the procedure's first scalar as int. A SQL NULL arrives as DBNull, which
		/// Convert.ToInt32 rejects with InvalidCastException.
		/// </summary>
		public override int ZalneLix_MPUS_X_SharedGroupsAdd(int PortalId, int GroupId, int SharedAreaId)
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsAdd", PortalId, GroupId, SharedAreaId));
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsUpdate
		/// <summary>
		/// The existing shared-group id comes first, then portal, group and shared area, mirroring
		/// the shared-roles update.
		/// </summary>
		public override void ZalneLix_MPUS_X_SharedGroupsUpdate(int SharedGroupId, int PortalId, int GroupId, int SharedAreaId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsUpdate", SharedGroupId, PortalId, GroupId, SharedAreaId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsDelete
		public override void ZalneLix_MPUS_X_SharedGroupsDelete(int SharedGroupId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsDelete", SharedGroupId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsGet
		public override IDataReader ZalneLix_MPUS_X_SharedGroupsGet(int SharedGroupId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsGet", SharedGroupId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsCountAll
		/// <summary>
		/// A count with no arguments. It converts the scalar the same way as the other CountAll
		/// methods.
		/// </summary>
		public override int ZalneLix_MPUS_X_SharedGroupsCountAll()
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsCountAll"));
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsGetAll
		public override IDataReader ZalneLix_MPUS_X_SharedGroupsGetAll()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsGetAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsDeleteAll
		public override void ZalneLix_MPUS_X_SharedGroupsDeleteAll()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsDeleteAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsDelete_BySAAndPortal
		/// <summary>
		/// PortalId comes before SharedAreaId here, the opposite of
		/// ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal.
		/// </summary>
		public override void ZalneLix_MPUS_X_SharedGroupsDelete_BySAAndPortal(int PortalId, int SharedAreaId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsDelete_BySAAndPortal", PortalId, SharedAreaId);
		}
		#endregion

		#region ZalneLix_MPUS_X_SharedGroupsGet_BySA
		/// <summary>
		/// Filters by shared area id alone and returns the rows as a reader.
		/// </summary>
		public override IDataReader ZalneLix_MPUS_X_SharedGroupsGet_BySA(int SharedAreaId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_SharedGroupsGet_BySA", SharedAreaId);
		}

		#endregion

		#region ZalneLix_MPUS_X_LicenseDomainsAdd
		/// <summary>
		/// LastCheck and DomainStatus are passed as strings, with no parsing or formatting here.
		/// Their format is left to the caller and the procedure.
		/// </summary>
		public override int ZalneLix_MPUS_X_LicenseDomainsAdd(string Domain, string LastCheck, string DomainStatus)
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_LicenseDomainsAdd", Domain, LastCheck, DomainStatus));
		}
		#endregion

		#region ZalneLix_MPUS_X_LicenseDomainsUpdate
		/// <summary>
		/// Keyed by DomainLicId, followed by the three values that the add call takes, in the same
		/// order.
		/// </summary>
		public override void ZalneLix_MPUS_X_LicenseDomainsUpdate(int DomainLicId, string Domain, string LastCheck, string DomainStatus)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_LicenseDomainsUpdate", DomainLicId, Domain, LastCheck, DomainStatus);
		}
		#endregion

		#region ZalneLix_MPUS_X_LicenseDomainsDelete
		public override void ZalneLix_MPUS_X_LicenseDomainsDelete(int DomainLicId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_LicenseDomainsDelete", DomainLicId);
		}
		#endregion

		#region ZalneLix_MPUS_X_LicenseDomainsGet
		public override IDataReader ZalneLix_MPUS_X_LicenseDomainsGet(int DomainLicId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_LicenseDomainsGet", DomainLicId);
		}
		#endregion

		#region ZalneLix_MPUS_X_LicenseDomainsCountAll
		/// <summary>
		/// With no rows the scalar is null and the result is 0.
		/// </summary>
		public override int ZalneLix_MPUS_X_LicenseDomainsCountAll()
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_LicenseDomainsCountAll"));
		}
		#endregion

		#region ZalneLix_MPUS_X_LicenseDomainsGetAll
		public override IDataReader ZalneLix_MPUS_X_LicenseDomainsGetAll()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_LicenseDomainsGetAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_LicenseDomainsDeleteAll
		public override void ZalneLix_MPUS_X_LicenseDomainsDeleteAll()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_LicenseDomainsDeleteAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_GetDomainAliasByTabs
		/// <summary>
		/// Takes no arguments; the rows are whatever the GetDomainAliasByTabs procedure selects.
		/// </summary>
		public override IDataReader ZalneLix_MPUS_X_GetDomainAliasByTabs()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_GetDomainAliasByTabs");
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasAdd
		/// <summary>
		/// IsAliasShared is sent as a bool; the procedure's first scalar is returned as int.
		/// </summary>
		public override int ZalneLix_MPUS_X_PortalAliasAdd(int PortalId, int PortalAliasID, bool IsAliasShared)
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasAdd", PortalId, PortalAliasID, IsAliasShared));
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasUpdate
		/// <summary>
		/// SharedAliasId comes first, then the three values that the add call takes.
		/// </summary>
		public override void ZalneLix_MPUS_X_PortalAliasUpdate(int SharedAliasId, int PortalId, int PortalAliasID, bool IsAliasShared)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasUpdate", SharedAliasId, PortalId, PortalAliasID, IsAliasShared);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasDelete
		public override void ZalneLix_MPUS_X_PortalAliasDelete(int SharedAliasId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasDelete", SharedAliasId);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasGet
		public override IDataReader ZalneLix_MPUS_X_PortalAliasGet(int SharedAliasId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasGet", SharedAliasId);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasCountAll
		public override int ZalneLix_MPUS_X_PortalAliasCountAll()
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasCountAll"));
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasGetAll
		public override IDataReader ZalneLix_MPUS_X_PortalAliasGetAll()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasGetAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasDeleteAll
		public override void ZalneLix_MPUS_X_PortalAliasDeleteAll()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasDeleteAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasGet_ByPortalAliasID
		/// <summary>
		/// Looks up by PortalAliasID, whereas ZalneLix_MPUS_X_PortalAliasGet looks up by
		/// SharedAliasId.
		/// </summary>
		public override IDataReader ZalneLix_MPUS_X_PortalAliasGet_ByPortalAliasID(int PortalAliasID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasGet_ByPortalAliasID", PortalAliasID);
		}
		#endregion

		#region ZalneLix_MPUS_X_PortalAliasGetAll_ByPortalId
		/// <summary>
		/// Returns the rows for one portal, the portal id being its only value.
		/// </summary>
		public override IDataReader ZalneLix_MPUS_X_PortalAliasGetAll_ByPortalId(int portalId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_PortalAliasGetAll_ByPortalId", portalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_ShareAutoAssignementRole
		/// <summary>
		/// Role id comes before portal id.
		/// </summary>
		public override void ZalneLix_MPUS_X_ShareAutoAssignementRole(int roleID, int portalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ShareAutoAssignementRole", roleID, portalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedAreaAdd
		/// <summary>
		/// PropertyName comes before PortalId and PropertyDefinitionID; the scalar result is
		/// converted to int.
		/// </summary>
		public override int ZalneLix_MPUS_X_ProfilesInSharedAreaAdd(string PropertyName, int PortalId, int PropertyDefinitionID)
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedAreaAdd", PropertyName, PortalId, PropertyDefinitionID));
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedAreaUpdate
		/// <summary>
		/// MPUS_PropertyDefinitionID is sent first and PropertyDefinitionID last; these are two
		/// separate values.
		/// </summary>
		public override void ZalneLix_MPUS_X_ProfilesInSharedAreaUpdate(int MPUS_PropertyDefinitionID, string PropertyName, int PortalId, int PropertyDefinitionID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedAreaUpdate", MPUS_PropertyDefinitionID, PropertyName, PortalId, PropertyDefinitionID);
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedAreaDelete
		public override void ZalneLix_MPUS_X_ProfilesInSharedAreaDelete(int MPUS_PropertyDefinitionID)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedAreaDelete", MPUS_PropertyDefinitionID);
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedAreaGet
		public override IDataReader ZalneLix_MPUS_X_ProfilesInSharedAreaGet(int MPUS_PropertyDefinitionID)
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedAreaGet", MPUS_PropertyDefinitionID);
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedAreaCountAll
		/// <summary>
		/// With no rows the null scalar converts to 0.
		/// </summary>
		public override int ZalneLix_MPUS_X_ProfilesInSharedAreaCountAll()
		{
			return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedAreaCountAll"));
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedAreaGetAll
		public override IDataReader ZalneLix_MPUS_X_ProfilesInSharedAreaGetAll()
		{
			return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedAreaGetAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedAreaDeleteAll
		public override void ZalneLix_MPUS_X_ProfilesInSharedAreaDeleteAll()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedAreaDeleteAll");
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles
		/// <summary>
		/// These four profile-list calls each send only a source portal id; they differ only in
		/// which procedure runs.
		/// </summary>
		public override void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles(int pSourcePortalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles", pSourcePortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_Remove
		public override void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_Remove(int pSourcePortalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_Remove", pSourcePortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_FromSA
		public override void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_FromSA(int pSourcePortalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_FromSA", pSourcePortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_RemoveFromSA
		public override void ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_RemoveFromSA(int pSourcePortalId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_RemoveFromSA", pSourcePortalId);
		}
		#endregion

		#region ZalneLix_MPUS_X_Profiles_Triggers_Disabled
		/// <summary>
		/// A non-zero numeric scalar gives true. A string scalar must read "True" or "False", or
		/// Convert.ToBoolean throws FormatException.
		/// </summary>
		public override bool ZalneLix_MPUS_X_Profiles_Triggers_Disabled()
		{
			// A null scalar converts to false.
			return Convert.ToBoolean(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_Profiles_Triggers_Disabled"));
		}
		#endregion

		#region ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable
		/// <summary>
		/// Sends no arguments, so which state change happens is decided inside the procedure.
		/// ZalneLix_MPUS_X_Profiles_Triggers_Disabled can read the state before or after this call.
		/// </summary>
		public override void ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable");
		}
		#endregion
	}
}
