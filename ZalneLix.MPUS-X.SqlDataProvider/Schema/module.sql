-- The module's tables and procedures on PostgreSQL, in schema dbo beside the host's tables
-- (stubs/DotNetNuke/Schema/host.sql). Every procedure SqlDataProvider calls is a function taking
-- its values in the order SqlDataProvider passes them (int integer, string text, bool boolean,
-- float real) and returning the columns the module reads. One procedure name is longer than
-- PostgreSQL's 63 characters: it is cut, and so is the name in the call, so the two meet.
SET client_min_messages = warning;

CREATE TABLE dbo.ZalneLix_MPUS_X_SharedAreas (
    SharedAreaId  serial PRIMARY KEY,
    Name          varchar(100) NOT NULL UNIQUE,
    Comment       text
);

-- A portal in a shared area. SharePortalUser = 1: it shares its users, roles, groups, memberships
-- and profile lists with the area; ShareSAUser = 1: it takes those the other portals share.
CREATE TABLE dbo.ZalneLix_MPUS_X_PortalAssigned (
    SharedAreaId     integer NOT NULL REFERENCES dbo.ZalneLix_MPUS_X_SharedAreas,
    PortalId         integer NOT NULL,
    SharePortalUser  integer NOT NULL,
    ShareSAUser      integer NOT NULL,
    PRIMARY KEY (SharedAreaId, PortalId)
);

-- The portal each user comes from; a copy of the user in another portal is not recorded.
CREATE TABLE dbo.ZalneLix_MPUS_X_UserInSharedArea (
    UserID    integer PRIMARY KEY,
    UserName  varchar(100) NOT NULL,
    PortalID  integer NOT NULL
);

CREATE TABLE dbo.ZalneLix_MPUS_X_PortalSettings (
    PortalID         integer PRIMARY KEY,
    ShareRole        integer NOT NULL,
    ShareGroup       integer NOT NULL,
    ShareUserInRole  integer NOT NULL
);

-- A portal's own roles, with whether the role and its users are shared.
CREATE TABLE dbo.ZalneLix_MPUS_X_RoleInSharedArea (
    MPUS_RoleId      serial PRIMARY KEY,
    RoleName         varchar(50) NOT NULL,
    PortalId         integer NOT NULL,
    SharedRole       integer,
    RoleId           integer NOT NULL,
    SharedUsersRole  integer
);

-- A portal's own role groups, with whether the group is shared.
CREATE TABLE dbo.ZalneLix_MPUS_X_GroupInSharedArea (
    MPUS_GroupId  serial PRIMARY KEY,
    GroupName     varchar(50) NOT NULL,
    PortalID      integer NOT NULL,
    GroupId       integer NOT NULL,
    SharedGroup   integer NOT NULL
);

-- The roles and groups a portal gives to a shared area.
CREATE TABLE dbo.ZalneLix_MPUS_X_SharedRoles (
    SharedRoleId  serial PRIMARY KEY,
    PortalId      integer NOT NULL,
    RoleId        integer NOT NULL,
    SharedAreaId  integer NOT NULL
);

CREATE TABLE dbo.ZalneLix_MPUS_X_SharedGroups (
    SharedGroupId  serial PRIMARY KEY,
    PortalId       integer NOT NULL,
    GroupId        integer NOT NULL,
    SharedAreaId   integer NOT NULL
);

-- Whether a portal alias takes part in single sign-on.
CREATE TABLE dbo.ZalneLix_MPUS_X_PortalAlias (
    SharedAliasId  serial PRIMARY KEY,
    PortalId       integer NOT NULL,
    PortalAliasID  integer NOT NULL,
    IsAliasShared  boolean NOT NULL
);

-- Stored encrypted by the module.
CREATE TABLE dbo.ZalneLix_MPUS_X_LicenseDomains (
    DomainLicId   serial PRIMARY KEY,
    Domain        text,
    LastCheck     text,
    DomainStatus  text
);

-- The profile property definitions copied by profile list sharing: PropertyDefinitionID is the
-- copy, PortalId the portal it was copied from.
CREATE TABLE dbo.ZalneLix_MPUS_X_ProfilesInSharedArea (
    MPUS_PropertyDefinitionID  serial PRIMARY KEY,
    PropertyName               varchar(50) NOT NULL,
    PortalId                   integer NOT NULL,
    PropertyDefinitionID       integer NOT NULL REFERENCES dbo.ProfilePropertyDefinition ON DELETE CASCADE
);

-- Shared areas and the portals in them

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SAList() RETURNS SETOF dbo.ZalneLix_MPUS_X_SharedAreas LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_SharedAreas ORDER BY SharedAreaId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SAAdd(p_name text, p_comment text) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_SharedAreas (Name, Comment) VALUES (p_name, p_comment)
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SAEdit(p_id integer, p_name text, p_comment text) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_SharedAreas SET Name = p_name, Comment = p_comment WHERE SharedAreaId = p_id
$$;

-- An area still holding portals is not deleted (its assignments refer to it).
CREATE FUNCTION dbo.ZalneLix_MPUS_X_SADelete(p_id integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_SharedAreas WHERE SharedAreaId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAssignedGet(p_portal integer)
RETURNS TABLE (SharedAreaID integer, Name varchar, SharePortalUser integer, ShareSAUser integer) LANGUAGE sql STABLE AS $$
    SELECT a.SharedAreaId, s.Name, a.SharePortalUser, a.ShareSAUser
    FROM dbo.ZalneLix_MPUS_X_PortalAssigned a JOIN dbo.ZalneLix_MPUS_X_SharedAreas s ON s.SharedAreaId = a.SharedAreaId
    WHERE a.PortalId = p_portal ORDER BY a.SharedAreaId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAssignedCheck(p_portal integer, p_area integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAssigned LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAssigned WHERE PortalId = p_portal AND SharedAreaId = p_area
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAssignedRemove(p_portal integer, p_area integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_PortalAssigned WHERE PortalId = p_portal AND SharedAreaId = p_area
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalsInSharedArea(p_area integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAssigned LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAssigned WHERE SharedAreaId = p_area ORDER BY PortalId
$$;

-- The portals of the area that take the area's users.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalsInSharedArea_WithSA(p_area integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAssigned LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAssigned WHERE SharedAreaId = p_area AND ShareSAUser = 1 ORDER BY PortalId
$$;

-- The portals of the area that share their users.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalsInSharedArea_WithPortal(p_area integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAssigned LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAssigned WHERE SharedAreaId = p_area AND SharePortalUser = 1 ORDER BY PortalId
$$;

-- The portals sharing an area with the portal, the portal included.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalListInSAByPortalID(p_portal integer) RETURNS TABLE (PortalID integer) LANGUAGE sql STABLE AS $$
    SELECT DISTINCT b.PortalId FROM dbo.ZalneLix_MPUS_X_PortalAssigned a JOIN dbo.ZalneLix_MPUS_X_PortalAssigned b ON b.SharedAreaId = a.SharedAreaId
    WHERE a.PortalId = p_portal ORDER BY 1
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalListByUserID(p_user integer) RETURNS TABLE (PortalID integer) LANGUAGE sql STABLE AS $$
    SELECT PortalId FROM dbo.UserPortals WHERE UserId = p_user ORDER BY PortalId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasList(p_portal integer) RETURNS TABLE (PortalAliasID integer, PortalID integer, HTTPAlias varchar) LANGUAGE sql STABLE AS $$
    SELECT PortalAliasID, PortalID, HTTPAlias FROM dbo.PortalAlias WHERE PortalID = p_portal ORDER BY PortalAliasID
$$;

-- Each tab with the first alias of its portal.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_GetDomainAliasByTabs() RETURNS TABLE (TabID integer, DomainAlias varchar) LANGUAGE sql STABLE AS $$
    SELECT DISTINCT ON (t.TabID) t.TabID, a.HTTPAlias FROM dbo.Tabs t JOIN dbo.PortalAlias a ON a.PortalID = t.PortalID ORDER BY t.TabID, a.PortalAliasID
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalSettingsSet(p_portal integer, p_role integer, p_group integer, p_userinrole integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_PortalSettings VALUES (p_portal, p_role, p_group, p_userinrole)
    ON CONFLICT (PortalID) DO UPDATE SET ShareRole = p_role, ShareGroup = p_group, ShareUserInRole = p_userinrole
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalSettingsUpdate(p_portal integer, p_role integer, p_group integer, p_userinrole integer) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_PortalSettings SET ShareRole = p_role, ShareGroup = p_group, ShareUserInRole = p_userinrole WHERE PortalID = p_portal
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalSettingsGet(p_portal integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalSettings LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalSettings WHERE PortalID = p_portal
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalSettingsRemove(p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_PortalSettings WHERE PortalID = p_portal
$$;

-- Users: their original portals and their copies in other portals

CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaAdd(p_user integer, p_name text, p_portal integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_UserInSharedArea VALUES (p_user, p_name, p_portal) ON CONFLICT (UserID) DO NOTHING
$$;

-- Records the portal's users that are not recorded yet (users copied in are recorded already).
CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaBulkAdd(p_portal integer, p_area integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_UserInSharedArea SELECT u.UserID, u.Username, p_portal
    FROM dbo.UserPortals up JOIN dbo.Users u ON u.UserID = up.UserId WHERE up.PortalId = p_portal ON CONFLICT (UserID) DO NOTHING
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaRemove(p_name text, p_user integer, p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE UserID = p_user AND PortalID = p_portal
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaBulkRemove(p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE PortalID = p_portal
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaGet_ByUserName(p_name text) RETURNS SETOF dbo.ZalneLix_MPUS_X_UserInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE UserName = p_name
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaGet_ByUserID(p_user integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_UserInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE UserID = p_user
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaGet_ByPortalID(p_portal integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_UserInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE PortalID = p_portal ORDER BY UserID
$$;

-- User names recorded from more than one portal.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_CheckDuplicates() RETURNS TABLE (UserName varchar, Portals bigint) LANGUAGE sql STABLE AS $$
    SELECT UserName, count(*) FROM dbo.ZalneLix_MPUS_X_UserInSharedArea GROUP BY UserName HAVING count(*) > 1
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserToPortalAdd(p_user integer, p_portal integer, p_authorised boolean) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.UserPortals (UserId, PortalId, Authorised) VALUES (p_user, p_portal, p_authorised) ON CONFLICT (UserId, PortalId) DO NOTHING
$$;

-- Takes a user, with the user's memberships there, out of a portal the user does not come from.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserToPortalRemove(p_user integer, p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.UserRoles WHERE UserID = p_user AND RoleID IN (SELECT RoleID FROM dbo.Roles WHERE PortalID = p_portal)
        AND NOT EXISTS (SELECT FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE UserID = p_user AND PortalID = p_portal);
    DELETE FROM dbo.UserPortals WHERE UserId = p_user AND PortalId = p_portal
        AND NOT EXISTS (SELECT FROM dbo.ZalneLix_MPUS_X_UserInSharedArea WHERE UserID = p_user AND PortalID = p_portal);
$$;

-- Clears the copy of a user held in a portal.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInSharedAreaClear(p_user integer, p_portal integer) RETURNS void LANGUAGE sql AS $$
    SELECT dbo.ZalneLix_MPUS_X_UserToPortalRemove(p_user, p_portal)
$$;

-- Copies the users that come from the source portal into the destination portal.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserToPortalBulkAdd(p_source integer, p_destination integer, p_area integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.UserPortals (UserId, PortalId, Authorised)
    SELECT up.UserId, p_destination, up.Authorised FROM dbo.UserPortals up
    JOIN dbo.ZalneLix_MPUS_X_UserInSharedArea o ON o.UserID = up.UserId AND o.PortalID = p_source
    WHERE up.PortalId = p_source ON CONFLICT (UserId, PortalId) DO NOTHING
$$;

-- Gives the users from the source portal, now in the destination portal, its auto-assigned roles
-- whose names are recorded for the source portal (as Engine.AutoAssignmentRole does for one user).
CREATE FUNCTION dbo.ZalneLix_MPUS_X_AutoAssignmentRole(p_source integer, p_destination integer, p_createdby integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.UserRoles (UserID, RoleID)
    SELECT o.UserID, r.RoleID FROM dbo.ZalneLix_MPUS_X_UserInSharedArea o
    JOIN dbo.UserPortals up ON up.UserId = o.UserID AND up.PortalId = p_destination
    JOIN dbo.Roles r ON r.PortalID = p_destination AND r.AutoAssignment
        AND r.RoleName IN (SELECT RoleName FROM dbo.ZalneLix_MPUS_X_RoleInSharedArea WHERE PortalId = p_source)
    WHERE o.PortalID = p_source ON CONFLICT (UserID, RoleID) DO NOTHING
$$;

-- Gives every user of the portal a new auto-assigned role.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_ShareAutoAssignementRole(p_role integer, p_portal integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.UserRoles (UserID, RoleID) SELECT UserId, p_role FROM dbo.UserPortals WHERE PortalId = p_portal
    ON CONFLICT (UserID, RoleID) DO NOTHING
$$;

-- Copies the memberships the users from the source portal hold there to the roles of the same
-- name in the destination portal.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserRoleToPortalBulkAdd(p_source integer, p_destination integer, p_createdby integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.UserRoles (UserID, RoleID, EffectiveDate, ExpiryDate, Status)
    SELECT ur.UserID, d.RoleID, ur.EffectiveDate, ur.ExpiryDate, ur.Status FROM dbo.UserRoles ur
    JOIN dbo.Roles s ON s.RoleID = ur.RoleID AND s.PortalID = p_source
    JOIN dbo.Roles d ON d.PortalID = p_destination AND d.RoleName = s.RoleName
    JOIN dbo.ZalneLix_MPUS_X_UserInSharedArea o ON o.UserID = ur.UserID AND o.PortalID = p_source
    JOIN dbo.UserPortals up ON up.UserId = ur.UserID AND up.PortalId = p_destination
    ON CONFLICT (UserID, RoleID) DO NOTHING
$$;

-- The users from the main portal in its role of this name join the role given (of the
-- temporary portal) and, where missing, the temporary portal with its auto-assigned roles.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_ShareUserInSelectedRole_Bulk(p_rolename text, p_role integer, p_main integer, p_temp integer, p_area integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.UserRoles (UserID, RoleID, EffectiveDate, ExpiryDate, Status)
    SELECT ur.UserID, p_role, ur.EffectiveDate, ur.ExpiryDate, ur.Status FROM dbo.UserRoles ur
    JOIN dbo.Roles r ON r.RoleID = ur.RoleID AND r.PortalID = p_main AND r.RoleName = p_rolename
    JOIN dbo.ZalneLix_MPUS_X_UserInSharedArea o ON o.UserID = ur.UserID AND o.PortalID = p_main
    ON CONFLICT (UserID, RoleID) DO NOTHING;
    INSERT INTO dbo.UserPortals (UserId, PortalId, Authorised)
    SELECT up.UserId, p_temp, up.Authorised FROM dbo.UserPortals up JOIN dbo.UserRoles ur ON ur.UserID = up.UserId AND ur.RoleID = p_role
    WHERE up.PortalId = p_main ON CONFLICT (UserId, PortalId) DO NOTHING;
    SELECT dbo.ZalneLix_MPUS_X_AutoAssignmentRole(p_main, p_temp, -1);
$$;

-- Takes the users from the main portal out of the role; main portal -1 stands for every portal
-- but the role's own.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_UserInRolesInSharedAreaBulkRemove(p_portal integer, p_role integer, p_main integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.UserRoles ur WHERE ur.RoleID = p_role AND EXISTS (SELECT FROM dbo.ZalneLix_MPUS_X_UserInSharedArea o
        WHERE o.UserID = ur.UserID AND o.PortalID <> p_portal AND p_main IN (-1, o.PortalID))
$$;

-- Roles and groups

CREATE FUNCTION dbo.ZalneLix_MPUS_X_RoleAdd(p_portal integer, p_group integer, p_name text, p_description text, p_servicefee real, p_billingperiod text,
    p_billingfrequency text, p_trialfee real, p_trialperiod integer, p_trialfrequency text, p_ispublic boolean, p_autoassignment boolean, p_rsvpcode text, p_iconfile text)
RETURNS integer LANGUAGE sql AS $$
    INSERT INTO dbo.Roles (PortalID, RoleGroupID, RoleName, Description, ServiceFee, BillingPeriod, BillingFrequency, TrialFee, TrialPeriod, TrialFrequency,
        IsPublic, AutoAssignment, RSVPCode, IconFile)
    VALUES (p_portal, nullif(p_group, -1), p_name, p_description, p_servicefee, p_billingperiod::integer, p_billingfrequency, p_trialfee, p_trialperiod, p_trialfrequency,
        p_ispublic, p_autoassignment, p_rsvpcode, p_iconfile)
    RETURNING RoleID
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_RoleInSharedAreaSet(p_name text, p_portal integer, p_shared integer, p_role integer, p_sharedusers integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_RoleInSharedArea (RoleName, PortalId, SharedRole, RoleId, SharedUsersRole) VALUES (p_name, p_portal, p_shared, p_role, p_sharedusers)
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_RoleInSharedAreaUpdate(p_name text, p_portal integer, p_shared integer, p_role integer, p_sharedusers integer) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_RoleInSharedArea SET RoleName = p_name, PortalId = p_portal, SharedRole = p_shared, SharedUsersRole = p_sharedusers WHERE RoleId = p_role
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_RoleInSharedAreaGet(p_portal integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_RoleInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_RoleInSharedArea WHERE PortalId = p_portal ORDER BY MPUS_RoleId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_RoleInAllSharedAreaGet() RETURNS SETOF dbo.ZalneLix_MPUS_X_RoleInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_RoleInSharedArea ORDER BY MPUS_RoleId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_RoleInSharedAreaGetByID(p_role integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_RoleInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_RoleInSharedArea WHERE RoleId = p_role
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_RoleInSharedAreaRemove(p_role integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_RoleInSharedArea WHERE RoleId = p_role
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_GroupInSharedArea_Add(p_name text, p_portal integer, p_group integer, p_shared integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_GroupInSharedArea (GroupName, PortalID, GroupId, SharedGroup) VALUES (p_name, p_portal, p_group, p_shared)
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_GroupInSharedArea_Set(p_name text, p_portal integer, p_group integer, p_shared integer) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_GroupInSharedArea SET GroupName = p_name, PortalID = p_portal, SharedGroup = p_shared WHERE GroupId = p_group
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_GroupInSharedArea_Get(p_portal integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_GroupInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_GroupInSharedArea WHERE PortalID = p_portal ORDER BY MPUS_GroupId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_GroupInSharedArea_GetByGroup(p_group integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_GroupInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_GroupInSharedArea WHERE GroupId = p_group
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_GroupInSharedArea_Delete(p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_GroupInSharedArea WHERE PortalID = p_portal
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_GroupInSharedArea_DeleteByGroup(p_group integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_GroupInSharedArea WHERE GroupId = p_group
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesAdd(p_portal integer, p_role integer, p_area integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_SharedRoles (PortalId, RoleId, SharedAreaId) VALUES (p_portal, p_role, p_area) RETURNING SharedRoleId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesUpdate(p_id integer, p_portal integer, p_role integer, p_area integer) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_SharedRoles SET PortalId = p_portal, RoleId = p_role, SharedAreaId = p_area WHERE SharedRoleId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesDelete(p_id integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_SharedRoles WHERE SharedRoleId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesGet(p_id integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_SharedRoles LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_SharedRoles WHERE SharedRoleId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesGet_BySharedArea(p_area integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_SharedRoles LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_SharedRoles WHERE SharedAreaId = p_area ORDER BY SharedRoleId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesCountAll() RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT count(*)::integer FROM dbo.ZalneLix_MPUS_X_SharedRoles
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesGetAll() RETURNS SETOF dbo.ZalneLix_MPUS_X_SharedRoles LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_SharedRoles ORDER BY SharedRoleId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesDeleteAll() RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_SharedRoles
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedRolesDeleteBySaAndPortal(p_area integer, p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_SharedRoles WHERE SharedAreaId = p_area AND PortalId = p_portal
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsAdd(p_portal integer, p_group integer, p_area integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_SharedGroups (PortalId, GroupId, SharedAreaId) VALUES (p_portal, p_group, p_area) RETURNING SharedGroupId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsUpdate(p_id integer, p_portal integer, p_group integer, p_area integer) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_SharedGroups SET PortalId = p_portal, GroupId = p_group, SharedAreaId = p_area WHERE SharedGroupId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsDelete(p_id integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_SharedGroups WHERE SharedGroupId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsGet(p_id integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_SharedGroups LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_SharedGroups WHERE SharedGroupId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsGet_BySA(p_area integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_SharedGroups LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_SharedGroups WHERE SharedAreaId = p_area ORDER BY SharedGroupId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsCountAll() RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT count(*)::integer FROM dbo.ZalneLix_MPUS_X_SharedGroups
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsGetAll() RETURNS SETOF dbo.ZalneLix_MPUS_X_SharedGroups LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_SharedGroups ORDER BY SharedGroupId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsDeleteAll() RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_SharedGroups
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_SharedGroupsDelete_BySAAndPortal(p_portal integer, p_area integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_SharedGroups WHERE PortalId = p_portal AND SharedAreaId = p_area
$$;

-- Single sign-on aliases and licence domains

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasAdd(p_portal integer, p_alias integer, p_shared boolean) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_PortalAlias (PortalId, PortalAliasID, IsAliasShared) VALUES (p_portal, p_alias, p_shared) RETURNING SharedAliasId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasUpdate(p_id integer, p_portal integer, p_alias integer, p_shared boolean) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_PortalAlias SET PortalId = p_portal, PortalAliasID = p_alias, IsAliasShared = p_shared WHERE SharedAliasId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasDelete(p_id integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_PortalAlias WHERE SharedAliasId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasGet(p_id integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAlias LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAlias WHERE SharedAliasId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasGet_ByPortalAliasID(p_alias integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAlias LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAlias WHERE PortalAliasID = p_alias ORDER BY SharedAliasId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasGetAll_ByPortalId(p_portal integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAlias LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAlias WHERE PortalId = p_portal ORDER BY SharedAliasId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasCountAll() RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT count(*)::integer FROM dbo.ZalneLix_MPUS_X_PortalAlias
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasGetAll() RETURNS SETOF dbo.ZalneLix_MPUS_X_PortalAlias LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_PortalAlias ORDER BY SharedAliasId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAliasDeleteAll() RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_PortalAlias
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_LicenseDomainsAdd(p_domain text, p_lastcheck text, p_status text) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_LicenseDomains (Domain, LastCheck, DomainStatus) VALUES (p_domain, p_lastcheck, p_status) RETURNING DomainLicId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_LicenseDomainsUpdate(p_id integer, p_domain text, p_lastcheck text, p_status text) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_LicenseDomains SET Domain = p_domain, LastCheck = p_lastcheck, DomainStatus = p_status WHERE DomainLicId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_LicenseDomainsDelete(p_id integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_LicenseDomains WHERE DomainLicId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_LicenseDomainsGet(p_id integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_LicenseDomains LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_LicenseDomains WHERE DomainLicId = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_LicenseDomainsCountAll() RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT count(*)::integer FROM dbo.ZalneLix_MPUS_X_LicenseDomains
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_LicenseDomainsGetAll() RETURNS SETOF dbo.ZalneLix_MPUS_X_LicenseDomains LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_LicenseDomains ORDER BY DomainLicId
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_LicenseDomainsDeleteAll() RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_LicenseDomains
$$;

-- Profile lists

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedAreaAdd(p_name text, p_portal integer, p_definition integer) RETURNS integer LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_ProfilesInSharedArea (PropertyName, PortalId, PropertyDefinitionID) VALUES (p_name, p_portal, p_definition)
    RETURNING MPUS_PropertyDefinitionID
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedAreaUpdate(p_id integer, p_name text, p_portal integer, p_definition integer) RETURNS void LANGUAGE sql AS $$
    UPDATE dbo.ZalneLix_MPUS_X_ProfilesInSharedArea SET PropertyName = p_name, PortalId = p_portal, PropertyDefinitionID = p_definition
    WHERE MPUS_PropertyDefinitionID = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedAreaDelete(p_id integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea WHERE MPUS_PropertyDefinitionID = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedAreaGet(p_id integer) RETURNS SETOF dbo.ZalneLix_MPUS_X_ProfilesInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea WHERE MPUS_PropertyDefinitionID = p_id
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedAreaCountAll() RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT count(*)::integer FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedAreaGetAll() RETURNS SETOF dbo.ZalneLix_MPUS_X_ProfilesInSharedArea LANGUAGE sql STABLE AS $$
    SELECT * FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea ORDER BY MPUS_PropertyDefinitionID
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedAreaDeleteAll() RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea
$$;

-- Copies the profile property definitions of a sharing portal (p_source, or any when null) to
-- each portal of its areas that takes from it (p_target, or any) and has no property of that
-- name. Each copy is recorded under the portal it comes from; copies are not copied on.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesCopy(p_source integer, p_target integer) RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    r record;
    v_id integer;
BEGIN
    -- The sharing trigger leaves these copies alone.
    PERFORM set_config('mpusx.copying', 'on', true);
    FOR r IN
        SELECT DISTINCT ON (t.PortalId, d.PropertyName) t.PortalId AS Target, d.*
        FROM dbo.ZalneLix_MPUS_X_PortalAssigned s
        JOIN dbo.ZalneLix_MPUS_X_PortalAssigned t ON t.SharedAreaId = s.SharedAreaId AND t.PortalId <> s.PortalId AND t.ShareSAUser = 1
        JOIN dbo.ProfilePropertyDefinition d ON d.PortalID = s.PortalId AND NOT d.Deleted
        WHERE s.SharePortalUser = 1 AND s.PortalId = coalesce(p_source, s.PortalId) AND t.PortalId = coalesce(p_target, t.PortalId)
            AND d.PropertyDefinitionID NOT IN (SELECT PropertyDefinitionID FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea)
            AND NOT EXISTS (SELECT FROM dbo.ProfilePropertyDefinition e WHERE e.PortalID = t.PortalId AND e.PropertyName = d.PropertyName AND NOT e.Deleted)
        ORDER BY t.PortalId, d.PropertyName, d.PropertyDefinitionID
    LOOP
        INSERT INTO dbo.ProfilePropertyDefinition (PortalID, PropertyCategory, PropertyName, DataType, DefaultValue, Length, Required, ViewOrder, Visible)
        VALUES (r.Target, r.PropertyCategory, r.PropertyName, r.DataType, r.DefaultValue, r.Length, r.Required, r.ViewOrder, r.Visible)
        RETURNING PropertyDefinitionID INTO v_id;
        INSERT INTO dbo.ZalneLix_MPUS_X_ProfilesInSharedArea (PropertyName, PortalId, PropertyDefinitionID) VALUES (r.PropertyName, r.PortalID, v_id);
    END LOOP;
    PERFORM set_config('mpusx.copying', 'off', true);
END $$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles(p_portal integer) RETURNS void LANGUAGE sql AS $$
    SELECT dbo.ZalneLix_MPUS_X_ProfilesCopy(p_portal, NULL)
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_FromSA(p_portal integer) RETURNS void LANGUAGE sql AS $$
    SELECT dbo.ZalneLix_MPUS_X_ProfilesCopy(NULL, p_portal)
$$;

-- Deletes the copies made from the portal's profile list.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_Remove(p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ProfilePropertyDefinition WHERE PropertyDefinitionID IN (SELECT PropertyDefinitionID FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea WHERE PortalId = p_portal)
$$;

-- Deletes the copies the portal holds.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesInSharedArea_ShareListProfiles_RemoveFromSA(p_portal integer) RETURNS void LANGUAGE sql AS $$
    DELETE FROM dbo.ProfilePropertyDefinition WHERE PortalID = p_portal AND PropertyDefinitionID IN (SELECT PropertyDefinitionID FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea)
$$;

CREATE FUNCTION dbo.ZalneLix_MPUS_X_Profiles_Triggers_Disabled() RETURNS boolean LANGUAGE sql STABLE AS $$
    SELECT tgenabled = 'D' FROM pg_trigger WHERE tgrelid = 'dbo.ProfilePropertyDefinition'::regclass AND tgname = 'zalnelix_mpus_x_profiles'
$$;

-- A portal joining an area (or changing its flags) gives its profile list and takes the others',
-- while profile list sharing is on.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_PortalAssignedSet(p_area integer, p_portal integer, p_shareportaluser integer, p_sharesauser integer) RETURNS void LANGUAGE sql AS $$
    INSERT INTO dbo.ZalneLix_MPUS_X_PortalAssigned VALUES (p_area, p_portal, p_shareportaluser, p_sharesauser)
    ON CONFLICT (SharedAreaId, PortalId) DO UPDATE SET SharePortalUser = p_shareportaluser, ShareSAUser = p_sharesauser;
    SELECT dbo.ZalneLix_MPUS_X_ProfilesCopy(p_portal, NULL), dbo.ZalneLix_MPUS_X_ProfilesCopy(NULL, p_portal)
    WHERE NOT dbo.ZalneLix_MPUS_X_Profiles_Triggers_Disabled();
$$;

-- Profile list sharing trigger: a change to a portal's own profile property definitions reaches
-- the copies in the portals taking from it.
CREATE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesShare() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    IF current_setting('mpusx.copying', true) = 'on' THEN
        RETURN NULL;
    END IF;
    IF TG_OP <> 'INSERT' THEN
        DELETE FROM dbo.ProfilePropertyDefinition WHERE PropertyDefinitionID IN
            (SELECT PropertyDefinitionID FROM dbo.ZalneLix_MPUS_X_ProfilesInSharedArea WHERE PortalId = OLD.PortalID AND PropertyName = OLD.PropertyName);
    END IF;
    IF TG_OP <> 'DELETE' THEN
        PERFORM dbo.ZalneLix_MPUS_X_ProfilesCopy(NEW.PortalID, NULL);
    END IF;
    RETURN NULL;
END $$;

CREATE TRIGGER ZalneLix_MPUS_X_Profiles AFTER INSERT OR UPDATE OR DELETE ON dbo.ProfilePropertyDefinition
    FOR EACH ROW EXECUTE FUNCTION dbo.ZalneLix_MPUS_X_ProfilesShare();

CREATE FUNCTION dbo.ZalneLix_MPUS_X_Profiles_Triggers_DisableEnable() RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF dbo.ZalneLix_MPUS_X_Profiles_Triggers_Disabled() THEN
        ALTER TABLE dbo.ProfilePropertyDefinition ENABLE TRIGGER ZalneLix_MPUS_X_Profiles;
    ELSE
        ALTER TABLE dbo.ProfilePropertyDefinition DISABLE TRIGGER ZalneLix_MPUS_X_Profiles;
    END IF;
END $$;
