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
    public class GatedWorkTests : IDisposable
    {
        /// <summary>
        /// Seed rows: the admin user, TopGroup with SubGroup below it, and the 系統管理 folder.
        /// </summary>
        static readonly Guid Admin = new Guid("30000000-0000-0000-0000-000000000001");
        static readonly Guid TopGroup = new Guid("10000000-0000-0000-0000-000000000001"), SubGroup = new Guid("10000000-0000-0000-0000-000000000002");
        static readonly Guid SysFolder = new Guid("40000000-0000-0000-0000-000000000002");
        readonly TestRows t = new TestRows();

        public GatedWorkTests()
        {
            // No request: settings are read as the hosted site's.
            HttpContext.Current = null;
        }

        public void Dispose() { t.Dispose(); }

        #region helpers

        /// <summary>A table as the handlers build it from tree nodes: the values fill its rows in order.</summary>
        static DataTable Table(string[] columns, params object[] values)
        {
            DataTable dt = new DataTable();
            foreach (string c in columns) dt.Columns.Add(c);
            // Values are taken columns.Length at a time and turned into text, so FC with (page, r,
            // folder, r) gives two rows. A trailing short group makes a short row.
            for (int i = 0; i < values.Length; i += columns.Length) dt.Rows.Add(values.Skip(i).Take(columns.Length).Select(v => v.ToString()).ToArray());
            return dt;
        }

        static readonly string[] F = { "Function_ID" }, FC = { "Function_ID", "Control_ID" };

        static DataRow Row(DataTable dt, Guid functionId)
        {
            // Exactly one row per function is expected; none or two throw.
            return dt.Rows.Cast<DataRow>().Single(r => r["Function_ID"].ToString().ToUpper() == functionId.ToString().ToUpper());
        }

        static object[] Flags(DataRow r) { return new[] { r["New_Flag"], r["Delete_Flag"], r["Modify_Flag"], r["Export_Flag"] }; }

        /// <summary>A menu's names per language (getLangMenuList).</summary>
        static string[] Names(string menu)
        {
            // Language names are keyed by the menu's name, not its id.
            return LanguagePO.GetMenuData(menu).Rows.Cast<DataRow>().Select(r => r["CultureValue"] + ":" + r["text"]).OrderBy(s => s).ToArray();
        }

        /// <summary>A menu sysMenuPO.ADDdata made, found by its name; removed with its grants and names at the end.</summary>
        Guid MenuId(string name)
        {
            // Names carry Sfx, so Single finds only this test's menu. The undos run newest first:
            // names, then grants, then the menu.
            Guid id = new Guid(sysMenuPO.GetMenu().Rows.Cast<DataRow>().Single(r => (string)r["Name"] == name)["Function_ID"].ToString());
            t.Undo("sysMenu", "Function_ID", id);
            t.Undo("sysPermission", "Function_ID", id);
            t.Undo("sysLanguageMenu", "KeyValue", name);
            return id;
        }

        /// <summary>A role as sysRole's btnSave adds it (sysRolePO.ADDRoledata), removed with its data permissions at the end.</summary>
        Guid Role(string name, Guid? parent, int seq = 0)
        {
            // The id is made here because ADDRoledata takes it. The undo is recorded first, so the
            // role goes even if the insert assertion fails.
            Guid id = Guid.NewGuid();
            t.Undo("sysRole", "Role_ID", id);
            t.Undo("SysRoleDataPerm", "Role_ID", id);
            // A null parent is passed as "" and makes a top-level role.
            Assert.Equal(1, sysRolePO.ADDRoledata(id.ToString(), parent == null ? "" : parent.ToString(), name, "", seq.ToString()));
            return id;
        }

        /// <summary>Removes at the end what the permission screens grant to a user, group or role.</summary>
        Guid Granted(Guid control)
        {
            // Recorded after the control's own undo, so its grants go before the user, group or
            // role itself.
            t.Undo("sysPermission", "Control_ID", control);
            t.Undo("PermissionM", "Control_ID", control);
            return control;
        }

        #endregion

        #region menus (sysMenut)

        [Fact]
        public void MenuIsAddedNamedPerLanguageEditedAndDeleted()
        {
            string name = "M" + t.Sfx, renamed = name + "x", folder = SysFolder.ToString().ToUpper();
            t.Undo("sysLanguageMenu", "KeyValue", renamed);
            // btnAdd under a folder, then btnSave (add)
            int seq = sysMenuPO.countseq(folder);
            // 0 means the name is free in that folder.
            Assert.Equal(0, sysMenuPO.checkFunction_Name(name, folder));
            Assert.Equal(1, sysMenuPO.ADDdata(folder, "/" + name + ".aspx", name, seq.ToString(), "G"));
            string id = MenuId(name).ToString();

            // btnLang, btnAdd0, btnLSave: a name per language
            Assert.True(LanguagePO.CheckMenuData(name, "en-US"));
            Assert.Equal(1, LanguagePO.InsertMeanData(name, "en-US", "Menu " + name));
            Assert.Equal(1, LanguagePO.InsertMeanData(name, "zh-TW", "選單" + name));

            // btnEdit, btnSave (edit): the names per language follow the menu's new name
            Assert.Equal(3, sysMenuPO.Editdata(id, folder, "/" + renamed + ".aspx", renamed, seq.ToString(), "U", name));
            DataRow menu = sysMenuPO.GetNodeData(id).Rows[0];
            // Parent_ID is compared in upper case; Seq comes back as an int.
            Assert.Equal(new object[] { renamed, folder, "/" + renamed + ".aspx", seq, "U" },
                new[] { menu["Name"], menu["Parent_ID"].ToString().ToUpper(), menu["Path"], menu["Seq"], menu["Data_Perm"] });
            Assert.Equal(new[] { "en-US:Menu " + name, "zh-TW:選單" + name }, Names(renamed));
            // No names remain under the old name.
            Assert.Empty(LanguagePO.GetMenuData(name).Rows);
            // the menus show the name of the reader's language, else the menu's own
            Assert.Equal("Menu " + name, Row(sysMenuPO.GetMenu("en-US"), new Guid(id))["Name"]);
            // fr-FR has no name, so the menu's own name is shown.
            Assert.Equal(renamed, Row(sysMenuPO.GetMenu("fr-FR"), new Guid(id))["Name"]);

            // btnDel: a menu without sub-menus or permissions goes, with its names
            Assert.Equal(0, sysMenuPO.checkdeldata(id));
            // The name is passed so its language names go with it.
            sysMenuPO.deldata(id, renamed);
            Assert.Empty(sysMenuPO.GetNodeData(id).Rows);
            Assert.Empty(LanguagePO.GetMenuData(renamed).Rows);
        }

        [Fact]
        public void FolderWithMenusStaysAFolderAndKeepsNamesUniqueAndOrdered()
        {
            string u = t.Sfx;
            // a folder: no path, no data permission
            Assert.Equal(1, sysMenuPO.ADDdata("", "", "F" + u, sysMenuPO.countseq("").ToString(), ""));
            string folder = MenuId("F" + u).ToString();
            Assert.Equal(1, sysMenuPO.ADDdata(folder, "/a.aspx", "A" + u, sysMenuPO.countseq(folder).ToString(), "N"));
            Assert.Equal(1, sysMenuPO.ADDdata(folder, "/b.aspx", "B" + u, sysMenuPO.countseq(folder).ToString(), "N"));
            Guid a = MenuId("A" + u), b = MenuId("B" + u);

            // folders, not pages, are offered as parents
            Assert.Contains(folder.ToUpper(), TestRows.Ids(sysMenuPO.ddlParent_ID(), "Value"));
            Assert.DoesNotContain(a.ToString().ToUpper(), TestRows.Ids(sysMenuPO.ddlParent_ID(), "Value"));
            // a name is taken within its folder only (lblcheckName)
            Assert.Equal(1, sysMenuPO.checkFunction_Name("A" + u, folder));
            // The same name is free outside that folder.
            Assert.Equal(0, sysMenuPO.checkFunction_Name("A" + u, ""));
            // a folder with menus can neither become a page (lblnodechange) nor go (lblNodel); nor can a granted page
            Assert.Equal(2, sysMenuPO.checknodechange(folder));
            Assert.Equal(2, sysMenuPO.checkdeldata(folder));
            t.Grant(a, Admin, "U");
            Assert.Equal(1, sysMenuPO.checkdeldata(a.ToString()));

            // btnDown on the first: it swaps places with the next
            sysMenuPO.changnodeseq(a.ToString(), 1, b.ToString(), 0);
            Assert.Equal(new[] { "B" + u, "A" + u }, sysMenuPO.GetMenu().Rows.Cast<DataRow>()
                .Where(r => r["Parent_ID"].ToString().ToUpper() == folder.ToUpper()).OrderBy(r => (int)r["Seq"]).Select(r => r["Name"]));
        }

        [Fact]
        public void MenuHasOneNamePerLanguageEditedAndDeletedByLanguage()
        {
            string key = "K" + t.Sfx;
            t.Undo("sysLanguageMenu", "KeyValue", key);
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

        #endregion

        #region roles (sysRole)

        [Fact]
        public void RoleIsAddedWithDataPermissionsEditedAndDeleted()
        {
            string name = "R" + t.Sfx;
            // btnAdd, btnSave (add) with a group checked in the data-permission tree: it brings its sub-groups
            Assert.Equal(0, sysRolePO.checkRoleName(name));
            // countseq("") gives the next top-level Seq.
            string id = Role(name, null, sysRolePO.countseq("")).ToString();
            // Only TopGroup is passed; its sub-groups are stored as well.
            sysRolePO.saveRolePrem(id, Table(new[] { "Group_ID" }, TopGroup));
            Assert.Equal(TestRows.Ids(TopGroup, SubGroup), TestRows.Ids(sysRolePO.GetDataPrem(id), "Group_ID"));
            Assert.Equal(1, sysRolePO.checkRoleName(name));

            // btnEdit, btnSave (edit): the checks replace the old ones
            Assert.Equal(1, sysRolePO.EditRoledata(id, "", name + "x", "second"));
            // The new checks replace the old: TopGroup is gone and only SubGroup remains.
            sysRolePO.saveRolePrem(id, Table(new[] { "Group_ID" }, SubGroup));
            Assert.Equal(TestRows.Ids(SubGroup), TestRows.Ids(sysRolePO.GetDataPrem(id), "Group_ID"));
            DataRow role = sysRolePO.GetNodeData(id).Rows[0];
            Assert.Equal(new object[] { name + "x", "second" }, new[] { role["Role_Name"], role["Role_Depiction"] });

            // btnDel: an unused role goes, with its data permissions
            Assert.Equal(0, sysRolePO.sysRoleDelcheck(id));
            sysRolePO.deldata(id);
            Assert.Empty(sysRolePO.GetNodeData(id).Rows);
            // The role's data permissions go with it.
            Assert.Equal(0, (int)TestRows.Scalar("SELECT COUNT(1) FROM SysRoleDataPerm WHERE Role_ID = @ID", "@ID", id));
        }

        [Fact]
        public void ParentRoleShowsSubRolesDataPermissionsAndUsedRoleStays()
        {
            string u = t.Sfx;
            Guid parent = Role("P" + u, null);
            Guid child = Role("C" + u, parent, sysRolePO.countseq(parent.ToString()));
            Guid next = Role("N" + u, parent, sysRolePO.countseq(parent.ToString()));
            string[] mine = TestRows.Ids(parent, child, next);
            // The list offers "" for no parent; it is filtered to this test's roles.
            Assert.Equal(mine.Concat(new[] { "" }).OrderBy(v => v), TestRows.Ids(sysRolePO.ddlParent_Role(), "Value").Where(v => v == "" || mine.Contains(v)));
            sysRolePO.saveRolePrem(child.ToString(), Table(new[] { "Group_ID" }, TopGroup));

            // the parent's tree marks the sub-role's groups with its name (ExPreochecknode), and the parent reaches them
            Assert.Equal(TestRows.Ids(SubGroup, TopGroup).Select(g => g + ":C" + u),
                sysRolePO.GetChildDataPrem(parent.ToString()).Rows.Cast<DataRow>().Select(r => r["Group_ID"].ToString().ToUpper() + ":" + r["name"]).OrderBy(s => s));
            // A role without sub-roles gets nothing here.
            Assert.Empty(sysRolePO.GetChildDataPrem(child.ToString()).Rows);
            Assert.Equal(TestRows.Ids(TopGroup, SubGroup), TestRows.Ids(sysRolePO.GetDataPrem(parent.ToString()), "Group_ID"));

            // btnDown on the first sub-role
            sysRolePO.changnodeseq(child.ToString(), 1, next.ToString(), 0);
            Assert.Equal(new object[] { 1, 0 }, new[] { sysRolePO.GetNodeData(child.ToString()).Rows[0]["Seq"], sysRolePO.GetNodeData(next.ToString()).Rows[0]["Seq"] });

            // a role granted a menu, or given to a user, stays (lblRoleMsg)
            t.Grant(SysFolder, child, "R");
            // 1 means the role is in use: here it is granted a menu.
            Assert.Equal(1, sysRolePO.sysRoleDelcheck(child.ToString()));
            t.User(null, parent);
            // A role given to a user is in use as well.
            Assert.Equal(1, sysRolePO.sysRoleDelcheck(parent.ToString()));
        }

        #endregion

        #region permissions (sysPermission)

        [Fact]
        public void MenuIsGrantedWithFlagsChangedAndRevoked()
        {
            string u = t.Sfx;
            Guid role = Granted(Role("R" + u, null)), folder = t.Menu("F" + u), page = t.Menu("P" + u, folder, "/P" + u + ".aspx");
            string r = role.ToString();
            // ddlControl_Typef R offers the role
            Assert.Contains(r.ToUpper(), TestRows.Ids(sysPermissionPO.ddlControl_ID("R"), "Value"));
            // btnEdit with the page checked in the menu tree: the page and its folder are granted
            Assert.Equal(2, sysPermissionPO.ADDdata(Table(F, page, folder), r, "R", true, false, true, false, Admin.ToString()));
            // GetMenu takes the control, its type and a culture.
            Assert.Equal(TestRows.Ids(folder, page), TestRows.Ids(sysMenuPO.GetMenu(r, "R", "zh-TW")));
            Assert.Equal(new object[] { true, false, true, false }, Flags(sysPermissionPO.getFunctionData(page.ToString(), r, "R").Rows.Cast<DataRow>().Single()));

            // the page selected in the granted tree, btnEdit: its flags change
            Assert.Equal(1, sysPermissionPO.Editdata(Table(F, page), r, false, true, false, true, Admin.ToString()));
            Assert.Equal(new object[] { false, true, false, true }, Flags(Row(sysMenuPO.GetPremList(r, "R"), page)));

            // btnDel with both checked in the granted tree
            sysPermissionPO.deldata(Table(FC, page, r, folder, r));
            Assert.Empty(sysMenuPO.GetMenu(r, "R", "zh-TW").Rows);
        }

        [Fact]
        public void UserSeesGrantsOfTheirGroupsAndRoleMarkedAsInherited()
        {
            string u = t.Sfx;
            // The user is in group and role, not in sub, yet gets sub's grants because sub sits
            // below group.
            Guid group = Granted(t.Group()), sub = Granted(t.Group(group, "S" + u)), role = Granted(Role("R" + u, null)), user = Granted(t.User(group, role));
            Guid byGroup = t.Menu("A" + u), bySub = t.Menu("B" + u), byRole = t.Menu("C" + u), byUser = t.Menu("D" + u), none = t.Menu("E" + u);
            sysPermissionPO.ADDdata(Table(F, byGroup), group.ToString(), "G", true, true, true, true, Admin.ToString());
            sysPermissionPO.ADDdata(Table(F, bySub), sub.ToString(), "G", true, true, true, true, Admin.ToString());
            sysPermissionPO.ADDdata(Table(F, byRole), role.ToString(), "R", true, true, true, true, Admin.ToString());
            sysPermissionPO.ADDdata(Table(F, byUser), user.ToString(), "U", true, true, true, true, Admin.ToString());

            // the user's granted tree holds all four; those from groups and the role are marked (checknode) and can't be changed here
            Assert.Equal(TestRows.Ids(byGroup, bySub, byRole, byUser), TestRows.Ids(sysMenuPO.GetMenu(user.ToString(), "U", "")));
            DataTable list = sysMenuPO.GetPremList(user.ToString(), "U");
            // Control_Type shows where a grant came from: G for the group and its sub-group, R for
            // the role, U for the user.
            Assert.Equal(new[] { "G", "G", "R", "U" }, new[] { byGroup, bySub, byRole, byUser }.Select(f => Row(list, f)["Control_Type"]));
            // A function granted through the role is found for the user.
            Assert.Single(sysPermissionPO.getFunctionData(byRole.ToString(), user.ToString(), "U").Rows);
            Assert.Empty(sysPermissionPO.getFunctionData(none.ToString(), user.ToString(), "U").Rows);
            // checkPrem gives 1 for every route and 0 for none.
            Assert.Equal(new[] { 1, 1, 1, 1, 0 }, new[] { byGroup, bySub, byRole, byUser, none }.Select(f => sysPermissionPO.checkPrem(user.ToString(), f.ToString())));

            // a group's tree shows its sub-groups' grants by their name, and a sub-group doesn't see its parent's
            Assert.Equal(new object[] { "G" + u, "S" + u }, new[] { byGroup, bySub }.Select(f => Row(sysMenuPO.GetPremList(group.ToString(), "G"), f)["Group_Name"]));
            // A sub-group doesn't see its parent's grants.
            Assert.Equal(TestRows.Ids(bySub), TestRows.Ids(sysMenuPO.GetPremList(sub.ToString(), "G")));
        }

        [Fact]
        public void UserListFindsUsersByGroupNameAndAccount()
        {
            string u = t.Sfx;
            Guid group = t.Group(), role = Role("R" + u, null);
            Guid amy = t.User(group, role, "amy" + u, name: "Amy" + u), bob = t.User(null, null, "bob" + u, name: "Bob" + u);
            Func<DataTable, string[]> texts = dt => dt.Rows.Cast<DataRow>().Select(r => (string)r["Text"]).Where(s => s.Contains(u)).ToArray();
            // TreeUserGroup: a group, or "no group"; txtNamef and txtAcuntf: a part of the name or account
            Assert.Equal(new[] { "Amy" + u + " amy" + u }, texts(sysPermissionPO.getUserList(group.ToString(), "", "")));
            // The text "Null" selects users without a group.
            Assert.Equal(new[] { "Bob" + u + " bob" + u }, texts(sysPermissionPO.getUserList("Null", "", "")));
            Assert.Equal(new[] { "Bob" + u + " bob" + u }, texts(sysPermissionPO.getUserList("", "ob" + u, "")));
            Assert.Equal(new[] { "Amy" + u + " amy" + u }, texts(sysPermissionPO.getUserList("", "", "my" + u)));
            // Value is the user's id.
            Assert.Equal(TestRows.Ids(amy), TestRows.Ids(sysPermissionPO.getUserList("", "", "amy" + u), "Value"));

            // lstUser: the chosen user's group and role
            DataRow data = sysPermissionPO.getUserData(amy.ToString()).Rows[0];
            Assert.Equal(new object[] { "G" + u, "R" + u }, new[] { data["GroupName"], data["roleName"] });
            // A user without a group gives DBNull for GroupName.
            Assert.Equal(DBNull.Value, sysPermissionPO.getUserData(bob.ToString()).Rows[0]["GroupName"]);
        }

        #endregion

        #region system settings (SystemSetting)

        [Fact]
        public void SettingsAreSavedEncryptedAndReadBack()
        {
            // A request is needed to write SysSet.xml under the app folder.
            Site.Context("Sys/SystemSetting.aspx");
            string file = Path.Combine(Site.AppDir, "SysSet.xml");
            try
            {
                // Start with no file.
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
                // Passwords are stored as Encryptor text, and so is EnableAuth ("1" for true).
                Assert.Equal(Security.Encryptor("ADAdmin#1"), xml.SelectSingleNode("/SysSet/AD/PWD").InnerText);
                Assert.Equal(Security.Encryptor("1"), xml.SelectSingleNode("/SysSet/Mail/EnableAuth").InnerText);
                // The plain mail password never appears in the file.
                Assert.DoesNotContain("mail#1", File.ReadAllText(file));
                Assert.Equal(values(set), values(SysSetInfo.GetSysSet()));

                // saving again replaces the values
                set.EnableAuth = false;
                // An empty password is saved and read back as empty.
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
                // A truncated file that cannot be parsed.
                File.WriteAllText(file, "<SysSet><Mail>");
                SysSetInfo.SysSet set = SysSetInfo.GetSysSet();
                // Reading gives empty strings and false instead of throwing, and the file is
                // rewritten as an empty root.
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
            string u = t.Sfx;
            Guid group = Granted(t.Group()), folder = t.Menu("F" + u, mobile: true), page = t.Menu("P" + u, folder, "/P" + u + ".aspx", true);
            string g = group.ToString();
            // btnEdit with the page checked: the page and its folder are granted
            Assert.Equal(2, MobileMenuPO.ADDdata(Table(F, page, folder), g, "G"));
            Assert.Equal(TestRows.Ids(folder, page), TestRows.Ids(MobileMenuPO.GetMenu(g, "G")));
            // Both rows carry the name of the group holding them.
            Assert.Equal(new[] { "G" + u, "G" + u }, MobileMenuPO.GetPremList(g, "G").Rows.Cast<DataRow>().Select(r => r["Group_Name"]));
            Assert.Single(MobileMenuPO.getFunctionData(page.ToString(), g, "G").Rows);

            // btnDel with the page checked in the granted tree
            MobileMenuPO.deldata(Table(FC, page, g));
            Assert.Empty(MobileMenuPO.getFunctionData(page.ToString(), g, "G").Rows);
            // Taking back the page leaves the folder's grant.
            Assert.Equal(TestRows.Ids(folder), TestRows.Ids(MobileMenuPO.GetMenu(g, "G")));
        }

        [Fact]
        public void MobileUserSeesGrantsOfTheirGroupsMarkedAsInherited()
        {
            string u = t.Sfx;
            // The user is in group but not in sub, and has no role.
            Guid group = Granted(t.Group()), sub = Granted(t.Group(group, "S" + u)), user = Granted(t.User(group, null));
            Guid byGroup = t.Menu("A" + u, mobile: true), bySub = t.Menu("B" + u, mobile: true), byUser = t.Menu("C" + u, mobile: true), none = t.Menu("D" + u, mobile: true);
            MobileMenuPO.ADDdata(Table(F, byGroup), group.ToString(), "G");
            MobileMenuPO.ADDdata(Table(F, bySub), sub.ToString(), "G");
            MobileMenuPO.ADDdata(Table(F, byUser), user.ToString(), "U");

            // the user's granted tree: group grants are marked "(部門)" and can't be changed here (checknode)
            Assert.Equal(TestRows.Ids(byGroup, bySub, byUser), TestRows.Ids(MobileMenuPO.GetMenu(user.ToString(), "U")));
            DataTable list = MobileMenuPO.GetPremList(user.ToString(), "U");
            Assert.Equal(new[] { "G", "G", "U" }, new[] { byGroup, bySub, byUser }.Select(f => Row(list, f)["Control_Type"]));
            Assert.Single(MobileMenuPO.getFunctionData(byUser.ToString(), user.ToString(), "U").Rows);
            Assert.Empty(MobileMenuPO.getFunctionData(none.ToString(), user.ToString(), "U").Rows);

            // a group's tree shows its sub-groups' grants by their name
            Assert.Equal(new object[] { "G" + u, "S" + u }, new[] { byGroup, bySub }.Select(f => Row(MobileMenuPO.GetPremList(group.ToString(), "G"), f)["Group_Name"]));
        }

        #endregion
    }
}
