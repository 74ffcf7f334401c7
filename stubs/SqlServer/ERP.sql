-- ERP catalog for the SQL Server stand-in: the Sybase ERP tables that Mobile MenuPO (getErpUser,
-- getERPGroup, checkErpUser) reads through SybaseAccess and the OleDb shim.
CREATE TABLE pc_user_def (user_id varchar(20) NOT NULL PRIMARY KEY, last_name varchar(40), first_name varchar(40))
CREATE TABLE sys_group (group_id varchar(20) NOT NULL PRIMARY KEY, group_name varchar(60))
CREATE TABLE sys_grpmbr (group_id varchar(20) NOT NULL, user_id varchar(20) NOT NULL, PRIMARY KEY (group_id, user_id))
GO
INSERT INTO pc_user_def (user_id, last_name, first_name) VALUES ('E001', 'Chen', 'Amy')
INSERT INTO pc_user_def (user_id, last_name, first_name) VALUES ('E002', 'Lin', 'Bob')
INSERT INTO pc_user_def (user_id, last_name, first_name) VALUES ('E003', 'Wang', 'Cathy')
INSERT INTO pc_user_def (user_id, last_name, first_name) VALUES ('E004', 'Huang', 'David')
INSERT INTO sys_group (group_id, group_name) VALUES ('SALES', 'Sales')
INSERT INTO sys_group (group_id, group_name) VALUES ('MIS', 'Information Systems')
INSERT INTO sys_group (group_id, group_name) VALUES ('AUDIT', 'Audit')
INSERT INTO sys_grpmbr (group_id, user_id) VALUES ('SALES', 'E001')
INSERT INTO sys_grpmbr (group_id, user_id) VALUES ('SALES', 'E002')
INSERT INTO sys_grpmbr (group_id, user_id) VALUES ('MIS', 'E002')
INSERT INTO sys_grpmbr (group_id, user_id) VALUES ('MIS', 'E003')
GO
