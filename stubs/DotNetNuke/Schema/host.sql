-- Stand-in for the tables of the DotNetNuke host (DNN itself cannot be had here): only what the
-- module and the host stand-in read and write. PostgreSQL, schema dbo; ids are integer.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE dbo.HostSettings (
    SettingName   varchar(50) PRIMARY KEY,
    SettingValue  text
);

CREATE TABLE dbo.Portals (
    PortalID         serial PRIMARY KEY,
    PortalName       varchar(128) NOT NULL,
    Description      varchar(500),
    DefaultLanguage  varchar(10) NOT NULL DEFAULT 'en-US',
    HomeDirectory    varchar(100) NOT NULL DEFAULT '',
    CreatedDate      timestamp NOT NULL DEFAULT now()
);

CREATE TABLE dbo.PortalAlias (
    PortalAliasID  serial PRIMARY KEY,
    PortalID       integer NOT NULL REFERENCES dbo.Portals ON DELETE CASCADE,
    HTTPAlias      varchar(200) NOT NULL UNIQUE
);

CREATE TABLE dbo.Tabs (
    TabID     serial PRIMARY KEY,
    PortalID  integer NOT NULL REFERENCES dbo.Portals ON DELETE CASCADE,
    TabName   varchar(200) NOT NULL
);

CREATE TABLE dbo.Users (
    UserID          serial PRIMARY KEY,
    Username        varchar(100) NOT NULL UNIQUE,
    FirstName       varchar(50) NOT NULL DEFAULT '',
    LastName        varchar(50) NOT NULL DEFAULT '',
    DisplayName     varchar(128) NOT NULL DEFAULT '',
    Email           varchar(256) NOT NULL DEFAULT '',
    IsSuperUser     boolean NOT NULL DEFAULT false,
    UpdatePassword  boolean NOT NULL DEFAULT false,
    -- hex SHA-256 of the password
    Password        varchar(64) NOT NULL,
    CreatedDate     timestamp NOT NULL DEFAULT now()
);

-- A user belongs to each portal linked here; superusers sign in on every portal.
CREATE TABLE dbo.UserPortals (
    UserPortalId  serial PRIMARY KEY,
    UserId        integer NOT NULL REFERENCES dbo.Users ON DELETE CASCADE,
    PortalId      integer NOT NULL REFERENCES dbo.Portals ON DELETE CASCADE,
    Authorised    boolean NOT NULL DEFAULT true,
    CreatedDate   timestamp NOT NULL DEFAULT now(),
    UNIQUE (UserId, PortalId)
);

CREATE TABLE dbo.RoleGroups (
    RoleGroupID    serial PRIMARY KEY,
    PortalID       integer NOT NULL REFERENCES dbo.Portals ON DELETE CASCADE,
    RoleGroupName  varchar(50) NOT NULL,
    Description    varchar(1000) NOT NULL DEFAULT '',
    UNIQUE (PortalID, RoleGroupName)
);

CREATE TABLE dbo.Roles (
    RoleID            serial PRIMARY KEY,
    PortalID          integer NOT NULL REFERENCES dbo.Portals ON DELETE CASCADE,
    RoleGroupID       integer REFERENCES dbo.RoleGroups ON DELETE SET NULL,
    RoleName          varchar(50) NOT NULL,
    Description       varchar(1000) NOT NULL DEFAULT '',
    ServiceFee        real NOT NULL DEFAULT 0,
    BillingFrequency  varchar(1) NOT NULL DEFAULT 'N',
    BillingPeriod     integer NOT NULL DEFAULT 0,
    TrialFee          real NOT NULL DEFAULT 0,
    TrialPeriod       integer NOT NULL DEFAULT 0,
    TrialFrequency    varchar(1) NOT NULL DEFAULT 'N',
    IsPublic          boolean NOT NULL DEFAULT false,
    AutoAssignment    boolean NOT NULL DEFAULT false,
    RSVPCode          varchar(50) NOT NULL DEFAULT '',
    IconFile          varchar(100) NOT NULL DEFAULT '',
    Status            integer NOT NULL DEFAULT 1,
    SecurityMode      integer NOT NULL DEFAULT 0,
    CreatedByUserID   integer,
    UNIQUE (PortalID, RoleName)
);

CREATE TABLE dbo.UserRoles (
    UserRoleID     serial PRIMARY KEY,
    UserID         integer NOT NULL REFERENCES dbo.Users ON DELETE CASCADE,
    RoleID         integer NOT NULL REFERENCES dbo.Roles ON DELETE CASCADE,
    EffectiveDate  timestamp,
    ExpiryDate     timestamp,
    Status         integer NOT NULL DEFAULT 1,
    UNIQUE (UserID, RoleID)
);

CREATE TABLE dbo.ProfilePropertyDefinition (
    PropertyDefinitionID  serial PRIMARY KEY,
    PortalID              integer REFERENCES dbo.Portals ON DELETE CASCADE,
    PropertyCategory      varchar(50) NOT NULL DEFAULT '',
    PropertyName          varchar(50) NOT NULL,
    DataType              integer NOT NULL DEFAULT 0,
    DefaultValue          text,
    Length                integer NOT NULL DEFAULT 0,
    Required              boolean NOT NULL DEFAULT false,
    ViewOrder             integer NOT NULL DEFAULT 0,
    Visible               boolean NOT NULL DEFAULT true,
    Deleted               boolean NOT NULL DEFAULT false
);

-- DNN's GetPortals (database version 6.1 and later take a culture code).
CREATE FUNCTION dbo.GetPortals(p_culture text)
RETURNS TABLE (PortalID integer, PortalName varchar, Description varchar, DefaultLanguage varchar, HomeDirectory varchar)
LANGUAGE sql STABLE AS $$
    SELECT p.PortalID, p.PortalName, p.Description, p.DefaultLanguage, p.HomeDirectory
    FROM dbo.Portals p ORDER BY p.PortalID
$$;
