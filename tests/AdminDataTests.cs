using System;
using System.Data;
using System.Linq;
using System.Web;
using eAIWeb.BO.PO;
using Xunit;
using MobileMenuPO = eAIWeb.Mobile.BO.MenuPO;

namespace Tests
{
    /// <summary>
    /// Rules of the administration data that the screen tests (GroupScreenTests, LanguageScreenTests, FavouritesScreenTests,
    /// MobileMenuScreenTests, GatedWorkTests) don't reach: a user's data-permission groups, a granted mobile menu's deletion check.
    /// </summary>
    public class AdminDataTests
    {
        // no request: the settings are read as the hosted site's (the first read needs a request to have been made once)
        public AdminDataTests() { HttpContext.Current = null; }

        // UserInfo/MUserInfo: the groups of the role's (and its sub-roles') data permissions and those below them,
        // and, when the user has a group, that group and those below it
        [Fact]
        public void DataPermissionGroupsAddTheUsersGroupAndItsSubGroups()
        {
            using (TestRows t = new TestRows())
            {
                // other is neither granted nor below the user's group, so it must never appear.
                Guid granted = t.Group(), own = t.Group(), ownSub = t.Group(own), other = t.Group();
                Guid role = t.Role(), subRole = t.Role(role);
                t.Undo("SysRoleDataPerm", "Role_ID", subRole);
                DataTable groups = new DataTable();
                groups.Columns.Add("Group_ID");
                groups.Rows.Add(granted.ToString());
                sysRolePO.saveRolePrem(subRole.ToString(), groups);

                // The grant sits only on the sub-role, yet the parent role gets it; with no user
                // group given, nothing else is added.
                Assert.Equal(TestRows.Ids(granted), TestRows.Ids(sysRolePO.GetDataPrem(role.ToString()), "Group_ID"));
                Assert.Equal(TestRows.Ids(granted, own, ownSub), TestRows.Ids(sysRolePO.GetDataPrem(role.ToString(), own.ToString()), "Group_ID"));
                // From the sub-role with ownSub as the user's group, own is left out, being above
                // it.
                Assert.Equal(TestRows.Ids(granted, ownSub), TestRows.Ids(sysRolePO.GetDataPrem(subRole.ToString(), ownSub.ToString()), "Group_ID"));
                Assert.DoesNotContain(other.ToString().ToUpper(), TestRows.Ids(sysRolePO.GetDataPrem(role.ToString(), own.ToString()), "Group_ID"));
            }
        }

        // MenuM's btnDel: a mobile menu still granted in PermissionM stays (lblNodel), as one with sub-menus does
        [Fact]
        public void GrantedMobileMenuIsNotDeleted()
        {
            using (TestRows t = new TestRows())
            {
                Guid page = t.Menu("P" + t.Sfx, null, "/Mobile/" + t.Sfx + ".aspx", mobile: true);
                // 0 while no group holds the menu; one grant turns it into 1.
                Assert.Equal(0, MobileMenuPO.checkdeldata(page.ToString()));
                t.Grant(page, t.Group(), "G", mobile: true);
                Assert.Equal(1, MobileMenuPO.checkdeldata(page.ToString()));
            }
        }
    }
}
