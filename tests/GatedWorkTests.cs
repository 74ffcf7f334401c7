using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using eAIWeb.BO;
using eAIWeb.BO.PO;
using Xunit;
using MobileMenuPO = eAIWeb.Mobile.BO.MenuPO;

namespace Tests
{
    /// <summary>
    /// The work behind the licence-gated screens (menus, roles, permissions, system settings, mobile permissions),
    /// through the PO/BO calls their handlers make, on the shared database.
    /// </summary>
    public class GatedWorkTests
    {
        const string Admin = "30000000-0000-0000-0000-000000000001";
        const string TopGroup = "10000000-0000-0000-0000-000000000001", SubGroup = "10000000-0000-0000-0000-000000000002";
        const string SysFolder = "40000000-0000-0000-0000-000000000002";

        public GatedWorkTests()
        {
            HttpContext.Current = null;
        }

        #region helpers

        static string Uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>A table as the handlers build it from tree nodes: the values fill its rows in order.</summary>
        static DataTable Table(string[] columns, params string[] values)
        {
            DataTable dt = new DataTable();
            foreach (string c in columns) dt.Columns.Add(c);
            for (int i = 0; i < values.Length; i += columns.Length) dt.Rows.Add(values.Skip(i).Take(columns.Length).ToArray());
            return dt;
        }

        static readonly string[] F = { "Function_ID" }, FC = { "Function_ID", "Control_ID" };

        static string[] Col(DataTable dt, string column)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r[column].ToString().ToUpper()).OrderBy(s => s).ToArray();
        }

        static string[] Ids(params string[] ids) { return ids.OrderBy(s => s).ToArray(); }

        static DataRow Row(DataTable dt, string functionId)
        {
            return dt.Rows.Cast<DataRow>().Single(r => r["Function_ID"].ToString().ToUpper() == functionId);
        }

        static object[] Flags(DataRow r) { return new[] { r["New_Flag"], r["Delete_Flag"], r["Modify_Flag"], r["Export_Flag"] }; }

        /// <summary>A menu's names per language (getLangMenuList).</summary>
        static string[] Names(string menu)
        {
            return LanguagePO.GetMenuData(menu).Rows.Cast<DataRow>().Select(r => r["CultureValue"] + ":" + r["text"]).OrderBy(s => s).ToArray();
        }

        static string MenuId(string name)
        {
            return sysMenuPO.GetMenu().Rows.Cast<DataRow>().Single(r => (string)r["Name"] == name)["Function_ID"].ToString().ToUpper();
        }

        static string Insert(string sql, params object[] parms)
        {
            string id = Guid.NewGuid().ToString().ToUpper();
            TestRows.Db(new object[] { "@ID", id }.Concat(parms).ToArray()).ExecuteNonQuery(sql);
            return id;
        }

        static string NewGroup(string name, string parent)
        {
            return Insert("INSERT INTO sysGroup (Group_ID, Group_Name, Parent_Group_ID, Lev, Seq) VALUES (@ID, @N, " + (parent == null ? "NULL" : "@P") + ", 0, 0)", "@N", name, "@P", parent ?? "");
        }

        static string NewRole(string name, string parent, int seq = 0)
        {
            string id = Guid.NewGuid().ToString().ToUpper();
            Assert.Equal(1, sysRolePO.ADDRoledata(id, parent ?? "", name, "", seq.ToString()));
            return id;
        }

        static string NewUser(string name, string group, string role)
        {
            return Insert("INSERT INTO sysUser (ID, Name, Acunt, Password, Group_ID, Role_ID, On_Work_Flag, On_Trac_Flag) VALUES (@ID, @N, @A, 'x', "
                + (group == null ? "NULL" : "@G") + ", " + (role == null ? "NULL" : "@R") + ", 1, 0)", "@N", name, "@A", name.ToLower(), "@G", group ?? "", "@R", role ?? "");
        }

        static string NewMenu(string table, string name, string parent)
        {
            return Insert("INSERT INTO " + table + " (Function_ID, Parent_ID, Path, Name, Seq) VALUES (@ID, " + (parent == null ? "NULL" : "@P") + ", @Path, @N, 0)",
                "@P", parent ?? "", "@Path", "/" + name + ".aspx", "@N", name);
        }

        /// <summary>Removes the rows a test made, by their ids.</summary>
        static void Drop(params string[] ids)
        {
            foreach (string id in ids.Where(i => i != null))
            {
                TestRows.Db("@ID", id).ExecuteNonQuery("DELETE FROM sysPermission WHERE Function_ID = @ID OR Control_ID = @ID; DELETE FROM PermissionM WHERE Function_ID = @ID OR Control_ID = @ID; "
                    + "DELETE FROM SysRoleDataPerm WHERE Role_ID = @ID; DELETE FROM sysUser WHERE ID = @ID; DELETE FROM sysRole WHERE Role_ID = @ID; "
                    + "DELETE FROM sysGroup WHERE Group_ID = @ID; DELETE FROM sysMenu WHERE Function_ID = @ID; DELETE FROM MenuM WHERE Function_ID = @ID");
            }
        }

        #endregion

        #region menus (sysMenut)

        [Fact]
        public void MenuIsAddedNamedPerLanguageEditedAndDeleted()
        {
            string name = "M" + Uid(), renamed = name + "x", id = null;
            try
            {
                // btnAdd under a folder, then btnSave (add)
                int seq = sysMenuPO.countseq(SysFolder);
                Assert.Equal(0, sysMenuPO.checkFunction_Name(name, SysFolder));
                Assert.Equal(1, sysMenuPO.ADDdata(SysFolder, "/" + name + ".aspx", name, seq.ToString(), "G"));
                id = MenuId(name);

                // btnLang, btnAdd0, btnLSave: a name per language
                Assert.True(LanguagePO.CheckMenuData(name, "en-US"));
                Assert.Equal(1, LanguagePO.InsertMeanData(name, "en-US", "Menu " + name));
                Assert.Equal(1, LanguagePO.InsertMeanData(name, "zh-TW", "選單" + name));

                // btnEdit, btnSave (edit): the names per language follow the menu's new name
                Assert.Equal(3, sysMenuPO.Editdata(id, SysFolder, "/" + renamed + ".aspx", renamed, seq.ToString(), "U", name));
                DataRow menu = sysMenuPO.GetNodeData(id).Rows[0];
                Assert.Equal(new object[] { renamed, SysFolder, "/" + renamed + ".aspx", seq, "U" },
                    new[] { menu["Name"], menu["Parent_ID"].ToString(), menu["Path"], menu["Seq"], menu["Data_Perm"] });
                Assert.Equal(new[] { "en-US:Menu " + name, "zh-TW:選單" + name }, Names(renamed));
                Assert.Empty(LanguagePO.GetMenuData(name).Rows);
                // the menus show the name of the reader's language, else the menu's own
                Assert.Equal("Menu " + name, Row(sysMenuPO.GetMenu("en-US"), id)["Name"]);
                Assert.Equal(renamed, Row(sysMenuPO.GetMenu("fr-FR"), id)["Name"]);

                // btnDel: a menu without sub-menus or permissions goes, with its names
                Assert.Equal(0, sysMenuPO.checkdeldata(id));
                sysMenuPO.deldata(id, renamed);
                Assert.Empty(sysMenuPO.GetNodeData(id).Rows);
                Assert.Empty(LanguagePO.GetMenuData(renamed).Rows);
            }
            finally
            {
                Drop(id);
                TestRows.Db("@A", name, "@B", renamed).ExecuteNonQuery("DELETE FROM sysLanguageMenu WHERE KeyValue = @A OR KeyValue = @B");
            }
        }

        [Fact]
        public void FolderWithMenusStaysAFolderAndKeepsNamesUniqueAndOrdered()
        {
            string u = Uid(), folder = null, a = null, b = null;
            try
            {
                // a folder: no path, no data permission
                Assert.Equal(1, sysMenuPO.ADDdata("", "", "F" + u, sysMenuPO.countseq("").ToString(), ""));
                folder = MenuId("F" + u);
                Assert.Equal(1, sysMenuPO.ADDdata(folder, "/a.aspx", "A" + u, sysMenuPO.countseq(folder).ToString(), "N"));
                Assert.Equal(1, sysMenuPO.ADDdata(folder, "/b.aspx", "B" + u, sysMenuPO.countseq(folder).ToString(), "N"));
                a = MenuId("A" + u);
                b = MenuId("B" + u);

                // folders, not pages, are offered as parents
                Assert.Contains(folder, Col(sysMenuPO.ddlParent_ID(), "Value"));
                Assert.DoesNotContain(a, Col(sysMenuPO.ddlParent_ID(), "Value"));
                // a name is taken within its folder only (lblcheckName)
                Assert.Equal(1, sysMenuPO.checkFunction_Name("A" + u, folder));
                Assert.Equal(0, sysMenuPO.checkFunction_Name("A" + u, ""));
                // a folder with menus can neither become a page (lblnodechange) nor go (lblNodel); nor can a granted page
                Assert.Equal(2, sysMenuPO.checknodechange(folder));
                Assert.Equal(2, sysMenuPO.checkdeldata(folder));
                TestRows.Db("@F", a, "@C", Admin).ExecuteNonQuery("INSERT INTO sysPermission (Function_ID, Control_ID, Control_Type) VALUES (@F, @C, 'U')");
                Assert.Equal(1, sysMenuPO.checkdeldata(a));

                // btnDown on the first: it swaps places with the next
                sysMenuPO.changnodeseq(a, 1, b, 0);
                Assert.Equal(new[] { "B" + u, "A" + u }, sysMenuPO.GetMenu().Rows.Cast<DataRow>()
                    .Where(r => r["Parent_ID"].ToString().ToUpper() == folder).OrderBy(r => (int)r["Seq"]).Select(r => r["Name"]));
            }
            finally
            {
                Drop(a, b, folder);
            }
        }

        [Fact]
        public void MenuHasOneNamePerLanguageEditedAndDeletedByLanguage()
        {
            string key = "K" + Uid();
            try
            {
                LanguagePO.InsertMeanData(key, "en-US", "One");
                LanguagePO.InsertMeanData(key, "zh-TW", "一");
                // a second name in a language is refused (lbllangcheckerr)
                Assert.False(LanguagePO.CheckMenuData(key, "en-US"));
                // grdlanguage's selected row, then btnLSave
                Assert.Equal(1, LanguagePO.UpdateMenuData(key, "en-US", "Uno"));
                // btnDel0 with one row checked
                LanguagePO.DeleteMENUData(key, "zh-TW");
                Assert.Equal(new[] { "en-US:Uno" }, Names(key));
            }
            finally
            {
                TestRows.Db("@K", key).ExecuteNonQuery("DELETE FROM sysLanguageMenu WHERE KeyValue = @K");
            }
        }

        #endregion

        #region roles (sysRole)

        [Fact]
        public void RoleIsAddedWithDataPermissionsEditedAndDeleted()
        {
            string name = "R" + Uid(), id = Guid.NewGuid().ToString().ToUpper();
            try
            {
                // btnAdd, btnSave (add) with a group checked in the data-permission tree: it brings its sub-groups
                Assert.Equal(0, sysRolePO.checkRoleName(name));
                Assert.Equal(1, sysRolePO.ADDRoledata(id, "", name, "first", sysRolePO.countseq("").ToString()));
                sysRolePO.saveRolePrem(id, Table(new[] { "Group_ID" }, TopGroup));
                Assert.Equal(Ids(TopGroup, SubGroup), Col(sysRolePO.GetDataPrem(id), "Group_ID"));
                Assert.Equal(1, sysRolePO.checkRoleName(name));

                // btnEdit, btnSave (edit): the checks replace the old ones
                Assert.Equal(1, sysRolePO.EditRoledata(id, "", name + "x", "second"));
                sysRolePO.saveRolePrem(id, Table(new[] { "Group_ID" }, SubGroup));
                Assert.Equal(new[] { SubGroup }, Col(sysRolePO.GetDataPrem(id), "Group_ID"));
                DataRow role = sysRolePO.GetNodeData(id).Rows[0];
                Assert.Equal(new object[] { name + "x", "second" }, new[] { role["Role_Name"], role["Role_Depiction"] });

                // btnDel: an unused role goes, with its data permissions
                Assert.Equal(0, sysRolePO.sysRoleDelcheck(id));
                sysRolePO.deldata(id);
                Assert.Empty(sysRolePO.GetNodeData(id).Rows);
                Assert.Equal(0, (int)TestRows.Db("@ID", id).DBExecuteScalar("SELECT COUNT(1) FROM SysRoleDataPerm WHERE Role_ID = @ID"));
            }
            finally
            {
                Drop(id);
            }
        }

        [Fact]
        public void ParentRoleShowsSubRolesDataPermissionsAndUsedRoleStays()
        {
            string u = Uid(), parent = NewRole("P" + u, null), child = null, next = null, user = null;
            try
            {
                child = NewRole("C" + u, parent, sysRolePO.countseq(parent));
                next = NewRole("N" + u, parent, sysRolePO.countseq(parent));
                Assert.Equal(Ids(parent, child, next, ""), Col(sysRolePO.ddlParent_Role(), "Value").Where(v => v == "" || v == parent || v == child || v == next));
                sysRolePO.saveRolePrem(child, Table(new[] { "Group_ID" }, TopGroup));

                // the parent's tree marks the sub-role's groups with its name (ExPreochecknode), and the parent reaches them
                Assert.Equal(new[] { SubGroup + ":C" + u, TopGroup + ":C" + u }.OrderBy(s => s),
                    sysRolePO.GetChildDataPrem(parent).Rows.Cast<DataRow>().Select(r => r["Group_ID"].ToString().ToUpper() + ":" + r["name"]).OrderBy(s => s));
                Assert.Empty(sysRolePO.GetChildDataPrem(child).Rows);
                Assert.Equal(Ids(TopGroup, SubGroup), Col(sysRolePO.GetDataPrem(parent), "Group_ID"));

                // btnDown on the first sub-role
                sysRolePO.changnodeseq(child, 1, next, 0);
                Assert.Equal(new object[] { 1, 0 }, new[] { sysRolePO.GetNodeData(child).Rows[0]["Seq"], sysRolePO.GetNodeData(next).Rows[0]["Seq"] });

                // a role granted a menu, or given to a user, stays (lblRoleMsg)
                TestRows.Db("@F", SysFolder, "@C", child).ExecuteNonQuery("INSERT INTO sysPermission (Function_ID, Control_ID, Control_Type) VALUES (@F, @C, 'R')");
                Assert.Equal(1, sysRolePO.sysRoleDelcheck(child));
                user = NewUser("U" + u, null, parent);
                Assert.Equal(1, sysRolePO.sysRoleDelcheck(parent));
            }
            finally
            {
                Drop(user, child, next, parent);
            }
        }

        #endregion

        #region permissions (sysPermission)

        [Fact]
        public void MenuIsGrantedWithFlagsChangedAndRevoked()
        {
            string u = Uid(), role = NewRole("R" + u, null), folder = NewMenu("sysMenu", "F" + u, null), page = NewMenu("sysMenu", "P" + u, folder);
            try
            {
                // ddlControl_Typef R offers the role
                Assert.Contains(role, Col(sysPermissionPO.ddlControl_ID("R"), "Value"));
                // btnEdit with the page checked in the menu tree: the page and its folder are granted
                Assert.Equal(2, sysPermissionPO.ADDdata(Table(F, page, folder), role, "R", true, false, true, false, Admin));
                Assert.Equal(Ids(folder, page), Col(sysMenuPO.GetMenu(role, "R", "zh-TW"), "Function_ID"));
                Assert.Equal(new object[] { true, false, true, false }, Flags(sysPermissionPO.getFunctionData(page, role, "R").Rows.Cast<DataRow>().Single()));

                // the page selected in the granted tree, btnEdit: its flags change
                Assert.Equal(1, sysPermissionPO.Editdata(Table(F, page), role, false, true, false, true, Admin));
                Assert.Equal(new object[] { false, true, false, true }, Flags(Row(sysMenuPO.GetPremList(role, "R"), page)));

                // btnDel with both checked in the granted tree
                sysPermissionPO.deldata(Table(FC, page, role, folder, role));
                Assert.Empty(sysMenuPO.GetMenu(role, "R", "zh-TW").Rows);
            }
            finally
            {
                Drop(page, folder, role);
            }
        }

        [Fact]
        public void UserSeesGrantsOfTheirGroupsAndRoleMarkedAsInherited()
        {
            string u = Uid(), group = NewGroup("G" + u, null), sub = NewGroup("S" + u, group), role = NewRole("R" + u, null), user = NewUser("U" + u, group, role);
            string byGroup = NewMenu("sysMenu", "A" + u, null), bySub = NewMenu("sysMenu", "B" + u, null), byRole = NewMenu("sysMenu", "C" + u, null),
                byUser = NewMenu("sysMenu", "D" + u, null), none = NewMenu("sysMenu", "E" + u, null);
            try
            {
                sysPermissionPO.ADDdata(Table(F, byGroup), group, "G", true, true, true, true, Admin);
                sysPermissionPO.ADDdata(Table(F, bySub), sub, "G", true, true, true, true, Admin);
                sysPermissionPO.ADDdata(Table(F, byRole), role, "R", true, true, true, true, Admin);
                sysPermissionPO.ADDdata(Table(F, byUser), user, "U", true, true, true, true, Admin);

                // the user's granted tree holds all four; those from groups and the role are marked (checknode) and can't be changed here
                Assert.Equal(Ids(byGroup, bySub, byRole, byUser), Col(sysMenuPO.GetMenu(user, "U", ""), "Function_ID"));
                DataTable list = sysMenuPO.GetPremList(user, "U");
                Assert.Equal(new[] { "G", "G", "R", "U" }, new[] { byGroup, bySub, byRole, byUser }.Select(f => Row(list, f)["Control_Type"]));
                Assert.Single(sysPermissionPO.getFunctionData(byRole, user, "U").Rows);
                Assert.Empty(sysPermissionPO.getFunctionData(none, user, "U").Rows);

                // a group's tree shows its sub-groups' grants by their name, and a sub-group doesn't see its parent's
                Assert.Equal(new object[] { "G" + u, "S" + u }, new[] { byGroup, bySub }.Select(f => Row(sysMenuPO.GetPremList(group, "G"), f)["Group_Name"]));
                Assert.Equal(Ids(bySub), Col(sysMenuPO.GetPremList(sub, "G"), "Function_ID"));
            }
            finally
            {
                Drop(byGroup, bySub, byRole, byUser, none, user, role, sub, group);
            }
        }

        [Fact]
        public void UserListFindsUsersByGroupNameAndAccount()
        {
            string u = Uid(), group = NewGroup("G" + u, null), role = NewRole("R" + u, null), amy = NewUser("Amy" + u, group, role), bob = NewUser("Bob" + u, null, null);
            try
            {
                Func<DataTable, string[]> texts = dt => dt.Rows.Cast<DataRow>().Select(r => (string)r["Text"]).Where(t => t.Contains(u)).ToArray();
                // TreeUserGroup: a group, or "no group"; txtNamef and txtAcuntf: a part of the name or account
                Assert.Equal(new[] { "Amy" + u + " amy" + u }, texts(sysPermissionPO.getUserList(group, "", "")));
                Assert.Equal(new[] { "Bob" + u + " bob" + u }, texts(sysPermissionPO.getUserList("Null", "", "")));
                Assert.Equal(new[] { "Bob" + u + " bob" + u }, texts(sysPermissionPO.getUserList("", "ob" + u, "")));
                Assert.Equal(new[] { "Amy" + u + " amy" + u }, texts(sysPermissionPO.getUserList("", "", "my" + u)));
                Assert.Equal(amy, sysPermissionPO.getUserList("", "", "amy" + u).Rows[0]["Value"].ToString().ToUpper());

                // lstUser: the chosen user's group and role
                DataRow data = sysPermissionPO.getUserData(amy).Rows[0];
                Assert.Equal(new object[] { "G" + u, "R" + u }, new[] { data["GroupName"], data["roleName"] });
                Assert.Equal(DBNull.Value, sysPermissionPO.getUserData(bob).Rows[0]["GroupName"]);
            }
            finally
            {
                Drop(amy, bob, role, group);
            }
        }

        #endregion

        #region system settings (SystemSetting)

        [Fact]
        public void SettingsAreSavedEncryptedAndReadBack()
        {
            Site.Context("Sys/SystemSetting.aspx");
            string file = Path.Combine(Site.AppDir, "SysSet.xml");
            try
            {
                File.Delete(file);
                SysSetInfo.SysSet set = new SysSetInfo.SysSet
                {
                    WebSystemMail = "web@localhost", SystemMail = "admin@localhost", SMTP = "127.0.0.1", EnableAuth = true,
                    MailUser = "mailer", MailPWD = "mail#1", ADDomain = "127.0.0.1", ADAccount = "ADAdmin", ADPWD = "ADAdmin#1"
                };
                Func<SysSetInfo.SysSet, object[]> values = s => new object[] { s.WebSystemMail, s.SystemMail, s.SMTP, s.EnableAuth, s.MailUser, s.MailPWD, s.ADDomain, s.ADAccount, s.ADPWD };

                // btnSave writes the file; Page_Load reads it
                SysSetInfo.SetSysSet(set);
                XmlDocument xml = new XmlDocument();
                xml.Load(file);
                Assert.Equal(Security.Encryptor("ADAdmin#1"), xml.SelectSingleNode("/SysSet/AD/PWD").InnerText);
                Assert.Equal(Security.Encryptor("1"), xml.SelectSingleNode("/SysSet/Mail/EnableAuth").InnerText);
                Assert.DoesNotContain("mail#1", File.ReadAllText(file));
                Assert.Equal(values(set), values(SysSetInfo.GetSysSet()));

                // saving again replaces the values
                set.EnableAuth = false;
                set.MailPWD = "";
                SysSetInfo.SetSysSet(set);
                Assert.Equal(values(set), values(SysSetInfo.GetSysSet()));
            }
            finally
            {
                File.Delete(file);
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void DamagedSettingsFileIsRebuiltEmpty()
        {
            Site.Context("Sys/SystemSetting.aspx");
            string file = Path.Combine(Site.AppDir, "SysSet.xml");
            try
            {
                File.WriteAllText(file, "<SysSet><Mail>");
                SysSetInfo.SysSet set = SysSetInfo.GetSysSet();
                Assert.Equal(new object[] { "", "", false, "" }, new object[] { set.SMTP, set.MailUser, set.EnableAuth, set.ADDomain });
                XmlDocument xml = new XmlDocument();
                xml.Load(file);
                Assert.Equal("<SysSet />", xml.DocumentElement.OuterXml);
            }
            finally
            {
                File.Delete(file);
                HttpContext.Current = null;
            }
        }

        #endregion

        #region mobile permissions (PermissionM)

        [Fact]
        public void MobileMenuIsGrantedToAGroupAndRevoked()
        {
            string u = Uid(), group = NewGroup("G" + u, null), folder = NewMenu("MenuM", "F" + u, null), page = NewMenu("MenuM", "P" + u, folder);
            try
            {
                // btnEdit with the page checked: the page and its folder are granted
                Assert.Equal(2, MobileMenuPO.ADDdata(Table(F, page, folder), group, "G"));
                Assert.Equal(Ids(folder, page), Col(MobileMenuPO.GetMenu(group, "G"), "Function_ID"));
                Assert.Equal(new[] { "G" + u, "G" + u }, MobileMenuPO.GetPremList(group, "G").Rows.Cast<DataRow>().Select(r => r["Group_Name"]));
                Assert.Single(MobileMenuPO.getFunctionData(page, group, "G").Rows);

                // btnDel with the page checked in the granted tree
                MobileMenuPO.deldata(Table(FC, page, group));
                Assert.Empty(MobileMenuPO.getFunctionData(page, group, "G").Rows);
                Assert.Equal(Ids(folder), Col(MobileMenuPO.GetMenu(group, "G"), "Function_ID"));
            }
            finally
            {
                Drop(page, folder, group);
            }
        }

        [Fact]
        public void MobileUserSeesGrantsOfTheirGroupsMarkedAsInherited()
        {
            string u = Uid(), group = NewGroup("G" + u, null), sub = NewGroup("S" + u, group), user = NewUser("U" + u, group, null);
            string byGroup = NewMenu("MenuM", "A" + u, null), bySub = NewMenu("MenuM", "B" + u, null), byUser = NewMenu("MenuM", "C" + u, null), none = NewMenu("MenuM", "D" + u, null);
            try
            {
                MobileMenuPO.ADDdata(Table(F, byGroup), group, "G");
                MobileMenuPO.ADDdata(Table(F, bySub), sub, "G");
                MobileMenuPO.ADDdata(Table(F, byUser), user, "U");

                // the user's granted tree: group grants are marked "(部門)" and can't be changed here (checknode)
                Assert.Equal(Ids(byGroup, bySub, byUser), Col(MobileMenuPO.GetMenu(user, "U"), "Function_ID"));
                DataTable list = MobileMenuPO.GetPremList(user, "U");
                Assert.Equal(new[] { "G", "G", "U" }, new[] { byGroup, bySub, byUser }.Select(f => Row(list, f)["Control_Type"]));
                Assert.Single(MobileMenuPO.getFunctionData(byUser, user, "U").Rows);
                Assert.Empty(MobileMenuPO.getFunctionData(none, user, "U").Rows);

                // a group's tree shows its sub-groups' grants by their name
                Assert.Equal(new object[] { "G" + u, "S" + u }, new[] { byGroup, bySub }.Select(f => Row(MobileMenuPO.GetPremList(group, "G"), f)["Group_Name"]));
            }
            finally
            {
                Drop(byGroup, bySub, byUser, none, user, sub, group);
            }
        }

        #endregion
    }
}
