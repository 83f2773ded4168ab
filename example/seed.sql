-- The example's data: two portals (aliases localhost:8080 and 127.0.0.1:8080), their users,
-- roles, a role group each and profile properties, and a superuser. Passwords are the user name
-- followed by "pass" (host / hostpass, alice / alicepass ...).
INSERT INTO dbo.HostSettings VALUES ('GUID', '5a3e8f0c-6b1d-4c27-9e4a-2f7d8b9c0a11');

INSERT INTO dbo.Portals (PortalID, PortalName, Description) VALUES
    (0, 'Alpha Portal', 'The portal at localhost:8080'),
    (1, 'Beta Portal', 'The portal at 127.0.0.1:8080');
INSERT INTO dbo.PortalAlias (PortalAliasID, PortalID, HTTPAlias) VALUES
    (1, 0, 'localhost:8080'),
    (2, 1, '127.0.0.1:8080');
INSERT INTO dbo.Tabs (TabID, PortalID, TabName) VALUES (1, 0, 'Home'), (2, 1, 'Home');

INSERT INTO dbo.Users (UserID, Username, FirstName, LastName, DisplayName, Email, IsSuperUser, Password)
SELECT id, name, first, last, first || ' ' || last, name || '@example.org', su, encode(sha256((name || 'pass')::bytea), 'hex')
FROM (VALUES (1, 'host', 'Host', 'Account', true),
             (2, 'alice', 'Alice', 'Archer', false),
             (3, 'bob', 'Bob', 'Baker', false),
             (4, 'carol', 'Carol', 'Cooper', false),
             (5, 'dave', 'Dave', 'Dyer', false)) AS u(id, name, first, last, su);
INSERT INTO dbo.UserPortals (UserId, PortalId) VALUES (2, 0), (3, 0), (4, 1), (5, 1);

INSERT INTO dbo.RoleGroups (RoleGroupID, PortalID, RoleGroupName, Description) VALUES
    (1, 0, 'Staff', 'Alpha staff'),
    (2, 1, 'Partners', 'Beta partners');
INSERT INTO dbo.Roles (RoleID, PortalID, RoleGroupID, RoleName, Description, IsPublic, AutoAssignment) VALUES
    (1, 0, NULL, 'Administrators', 'Alpha administrators', false, false),
    (2, 0, NULL, 'Registered Users', 'Every Alpha user', false, true),
    (3, 0, 1, 'Editors', 'Alpha editors', true, false),
    (4, 0, NULL, 'Translators', 'Alpha translators', true, false),
    (5, 1, NULL, 'Administrators', 'Beta administrators', false, false),
    (6, 1, NULL, 'Registered Users', 'Every Beta user', false, true),
    (7, 1, 2, 'Sales', 'Beta sales', true, false);
INSERT INTO dbo.UserRoles (UserID, RoleID) VALUES
    (2, 1), (2, 2), (2, 3), (3, 2), (3, 4),
    (4, 5), (4, 6), (4, 7), (5, 6);

INSERT INTO dbo.ProfilePropertyDefinition (PortalID, PropertyCategory, PropertyName, Length, ViewOrder) VALUES
    (0, 'Name', 'FirstName', 50, 1), (0, 'Name', 'LastName', 50, 2), (0, 'Contact', 'Phone', 20, 3),
    (1, 'Name', 'FirstName', 50, 1), (1, 'Name', 'LastName', 50, 2), (1, 'Contact', 'Company', 100, 3);

-- New rows take ids from 100 on.
SELECT setval(pg_get_serial_sequence('dbo.' || t, c), 100)
FROM (VALUES ('portals', 'portalid'), ('portalalias', 'portalaliasid'), ('tabs', 'tabid'), ('users', 'userid'),
             ('rolegroups', 'rolegroupid'), ('roles', 'roleid')) AS s(t, c);
