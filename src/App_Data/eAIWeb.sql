-- eAIWeb database (SQL Server, T-SQL): the tables and columns the program's SQL uses, and the seed rows it starts from.

CREATE TABLE sysGroup (
    Group_ID        uniqueidentifier NOT NULL PRIMARY KEY,
    Group_Name      nvarchar(50)     NOT NULL,
    Parent_Group_ID uniqueidentifier NULL,            -- NULL = top-level group
    Lev             int              NOT NULL DEFAULT 0,
    Seq             int              NOT NULL DEFAULT 0
);

CREATE TABLE sysRole (
    Role_ID        uniqueidentifier NOT NULL PRIMARY KEY,
    Parent_Role_ID uniqueidentifier NULL,             -- NULL = top-level role
    Role_Name      nvarchar(50)     NOT NULL,
    Role_Depiction nvarchar(200)    NULL,
    Seq            int              NOT NULL DEFAULT 0
);

CREATE TABLE SysRoleDataPerm (
    Role_ID            uniqueidentifier NOT NULL,
    Child_Control_Type nvarchar(1)      NOT NULL,     -- 'G'
    Child_Control_ID   uniqueidentifier NOT NULL
);

CREATE TABLE sysUser (
    ID           uniqueidentifier NOT NULL PRIMARY KEY,
    Name         nvarchar(50)     NOT NULL,
    Acunt        nvarchar(50)     NOT NULL,
    Password     nvarchar(200)    NOT NULL,            -- Security.Encryptor(password)
    Group_ID     uniqueidentifier NULL,
    Role_ID      uniqueidentifier NULL,
    On_Work_Flag bit              NOT NULL DEFAULT 0,
    On_Trac_Flag bit              NOT NULL DEFAULT 0,
    Create_ID    uniqueidentifier NULL,
    Modify_ID    uniqueidentifier NULL,
    Modify_Time  datetime         NULL
);

CREATE TABLE sysAD (
    ID    uniqueidentifier NOT NULL PRIMARY KEY,       -- sysUser.ID
    Acunt nvarchar(50)     NOT NULL                    -- network account, upper case
);

CREATE TABLE sysUserTrack (
    User_ID      uniqueidentifier NOT NULL,
    IP           nvarchar(50)     NULL,
    Message_Data nvarchar(1000)   NULL,
    Time         datetime         NOT NULL DEFAULT getdate()
);

CREATE TABLE sysMenu (
    Function_ID uniqueidentifier NOT NULL PRIMARY KEY,
    Parent_ID   uniqueidentifier NULL,                 -- NULL = top level
    Path        nvarchar(200)    NULL,                 -- NULL or '' = folder
    Name        nvarchar(50)     NOT NULL,             -- also sysLanguageMenu.KeyValue
    Seq         int              NOT NULL DEFAULT 0,
    Data_Perm   nvarchar(2)      NULL,                 -- NULL/'N', 'U', 'G', 'UG'
    Create_Time datetime         NOT NULL DEFAULT getdate()
);

CREATE TABLE sysPermission (
    Function_ID  uniqueidentifier NOT NULL,
    Control_ID   uniqueidentifier NOT NULL,            -- sysUser.ID, sysGroup.Group_ID or sysRole.Role_ID
    Control_Type nvarchar(1)      NOT NULL,            -- 'U', 'G', 'R'
    New_Flag     bit              NOT NULL DEFAULT 0,
    Delete_Flag  bit              NOT NULL DEFAULT 0,
    Modify_Flag  bit              NOT NULL DEFAULT 0,
    Export_Flag  bit              NOT NULL DEFAULT 0,
    Create_ID    uniqueidentifier NULL,
    Modify_ID    uniqueidentifier NULL,
    PRIMARY KEY (Function_ID, Control_ID)
);

CREATE TABLE sysFavoritesMenu (
    User_ID     uniqueidentifier NOT NULL,
    Function_ID uniqueidentifier NOT NULL,
    Seq         int              NOT NULL DEFAULT 0,
    PRIMARY KEY (User_ID, Function_ID)
);

CREATE TABLE sysLanguageList (
    CultureValue nvarchar(10) NOT NULL PRIMARY KEY,
    CultureText  nvarchar(50) NOT NULL
);

CREATE TABLE sysLanguageMenu (
    KeyValue     nvarchar(50)  NOT NULL,               -- sysMenu.Name / MenuM.Name
    CultureValue nvarchar(10)  NOT NULL,
    Text         nvarchar(100) NOT NULL
);

CREATE TABLE sysLanguageCulture (
    CultureValue nvarchar(10) NOT NULL
);

CREATE TABLE NotifyQueue (
    ID       uniqueidentifier NOT NULL PRIMARY KEY,
    ref      nvarchar(50)     NULL,
    MailTo   nvarchar(200)    NULL,
    Subject  nvarchar(200)    NULL,
    Content1 nvarchar(max)    NULL
);

CREATE TABLE MenuM (
    Function_ID uniqueidentifier NOT NULL PRIMARY KEY,
    Parent_ID   uniqueidentifier NULL,
    Path        nvarchar(200)    NULL,
    Pic_Path    nvarchar(200)    NULL,
    Name        nvarchar(50)     NOT NULL,
    Seq         int              NOT NULL DEFAULT 0,
    Data_Perm   nvarchar(2)      NULL,
    Create_Time datetime         NOT NULL DEFAULT getdate()
);

CREATE TABLE PermissionM (
    Function_ID  uniqueidentifier NOT NULL,
    Control_ID   uniqueidentifier NOT NULL,
    Control_Type nvarchar(1)      NOT NULL,            -- 'U', 'G'
    PRIMARY KEY (Function_ID, Control_ID)
);

-- Seed rows ------------------------------------------------------------------

INSERT INTO sysGroup (Group_ID, Group_Name, Parent_Group_ID, Lev, Seq) VALUES ('10000000-0000-0000-0000-000000000001', N'總公司', NULL, 0, 0);
INSERT INTO sysGroup (Group_ID, Group_Name, Parent_Group_ID, Lev, Seq) VALUES ('10000000-0000-0000-0000-000000000002', N'資訊部', '10000000-0000-0000-0000-000000000001', 1, 0);

INSERT INTO sysRole (Role_ID, Parent_Role_ID, Role_Name, Role_Depiction, Seq) VALUES ('20000000-0000-0000-0000-000000000001', NULL, N'系統管理員', N'Administrators', 0);

INSERT INTO SysRoleDataPerm (Role_ID, Child_Control_Type, Child_Control_ID) VALUES ('20000000-0000-0000-0000-000000000001', 'G', '10000000-0000-0000-0000-000000000002');

-- admin / admin (on work, not tracked); leaver / leaver (off work, for the sign-in refusal)
INSERT INTO sysUser (ID, Name, Acunt, Password, Group_ID, Role_ID, On_Work_Flag, On_Trac_Flag) VALUES ('30000000-0000-0000-0000-000000000001', N'Administrator', N'admin', N'sJhk51C/tv6/WTvSX66Ljg==', '10000000-0000-0000-0000-000000000001', '20000000-0000-0000-0000-000000000001', 1, 0);
INSERT INTO sysUser (ID, Name, Acunt, Password, Group_ID, Role_ID, On_Work_Flag, On_Trac_Flag) VALUES ('30000000-0000-0000-0000-000000000002', N'Former Employee', N'leaver', N'FwhwAA79%mtkut7KGbeaKw==', '10000000-0000-0000-0000-000000000002', NULL, 0, 0);

INSERT INTO sysAD (ID, Acunt) VALUES ('30000000-0000-0000-0000-000000000001', N'ADMIN');

INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000001', NULL, '/default.aspx', N'首頁', 0);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000002', NULL, NULL, N'系統管理', 1);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000003', '40000000-0000-0000-0000-000000000002', '/Sys/S002.aspx', N'部門管理', 0);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000004', '40000000-0000-0000-0000-000000000002', '/Sys/sysRole.aspx', N'角色管理', 1);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000005', '40000000-0000-0000-0000-000000000002', '/Sys/sysMenut.aspx', N'選單管理', 2);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000006', '40000000-0000-0000-0000-000000000002', '/Sys/sysPermission.aspx', N'權限管理', 3);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000007', '40000000-0000-0000-0000-000000000002', '/Sys/S003.aspx', N'語系管理', 4);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000008', '40000000-0000-0000-0000-000000000002', '/Sys/sysFavoritesMenu.aspx', N'我的最愛', 5);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-000000000009', '40000000-0000-0000-0000-000000000002', '/Sys/SystemSetting.aspx', N'系統設定', 6);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-00000000000A', NULL, NULL, N'行動版管理', 2);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-00000000000B', '40000000-0000-0000-0000-00000000000A', '/Mobile/MenuM.aspx', N'行動選單管理', 0);
INSERT INTO sysMenu (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('40000000-0000-0000-0000-00000000000C', '40000000-0000-0000-0000-00000000000A', '/Mobile/PermissionM.aspx', N'行動權限管理', 1);

-- every menu row (folders too: the menu trees only show permitted rows) granted to the admin role with all flags
INSERT INTO sysPermission (Function_ID, Control_ID, Control_Type, New_Flag, Delete_Flag, Modify_Flag, Export_Flag, Create_ID)
    SELECT Function_ID, '20000000-0000-0000-0000-000000000001', 'R', 1, 1, 1, 1, '30000000-0000-0000-0000-000000000001' FROM sysMenu;

INSERT INTO sysLanguageList (CultureValue, CultureText) VALUES ('zh-TW', N'繁體中文');
INSERT INTO sysLanguageList (CultureValue, CultureText) VALUES ('en-US', N'English');

INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'首頁', 'en-US', N'Home');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'系統管理', 'en-US', N'System');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'部門管理', 'en-US', N'Groups');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'角色管理', 'en-US', N'Roles');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'選單管理', 'en-US', N'Menus');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'權限管理', 'en-US', N'Permissions');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'語系管理', 'en-US', N'Languages');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'我的最愛', 'en-US', N'Favourites');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'系統設定', 'en-US', N'System Settings');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'行動版管理', 'en-US', N'Mobile');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'行動選單管理', 'en-US', N'Mobile Menus');
INSERT INTO sysLanguageMenu (KeyValue, CultureValue, Text) VALUES (N'行動權限管理', 'en-US', N'Mobile Permissions');

-- mobile menu: a folder and a page, granted to the admin user
INSERT INTO MenuM (Function_ID, Parent_ID, Path, Pic_Path, Name, Seq) VALUES ('50000000-0000-0000-0000-000000000001', NULL, NULL, NULL, N'行動作業', 0);
INSERT INTO MenuM (Function_ID, Parent_ID, Path, Pic_Path, Name, Seq) VALUES ('50000000-0000-0000-0000-000000000002', '50000000-0000-0000-0000-000000000001', '/Mobile/Home.aspx', NULL, N'行動首頁', 0);

INSERT INTO PermissionM (Function_ID, Control_ID, Control_Type) VALUES ('50000000-0000-0000-0000-000000000001', '30000000-0000-0000-0000-000000000001', 'U');
INSERT INTO PermissionM (Function_ID, Control_ID, Control_Type) VALUES ('50000000-0000-0000-0000-000000000002', '30000000-0000-0000-0000-000000000001', 'U');
