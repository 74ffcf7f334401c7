/*
 * Tests sysUserPO's counting, paging, adding, editing and deleting of users, and AD's lookups of
 * network accounts, against the live database. Groups, roles and users come from TestRows with
 * names ending in its Sfx suffix, so assertions can tell this test's rows apart from others. Rows
 * written by the code under test are passed to Undo. IdOf and AdOf read the stored user ID and
 * sysAD account back for assertions. The constructor clears HttpContext.Current, so the data
 * classes read settings through the hosting set up when the module loads.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>Users (sysUserPO) with their network accounts (sysAD, AD.QueryAdAccount / QueryIsExist).</summary>
    public class UserTests
    {
        const string Admin = "30000000-0000-0000-0000-000000000001";

        // no request: the settings are read as the hosted site's (the first read needs a request to have been made once)
        public UserTests() { HttpContext.Current = null; }

        static string IdOf(string acunt)
        {
            // Upper-cased so IDs compare equal to the upper-case constants and Guid strings used
            // here.
            return TestRows.Scalar("SELECT ID FROM sysUser WHERE Acunt = @A", "@A", acunt).ToString().ToUpper();
        }

        static object AdOf(string id)
        {
            // Yields null when the user has no sysAD row.
            return TestRows.Scalar("SELECT Acunt FROM sysAD WHERE ID = @ID", "@ID", id);
        }

        // the user list: filters by group, role, a part of the name or account; a page of rows in the chosen order
        [Fact]
        public void UserListPagesThroughTheFilteredUsersInOrder()
        {
            using (TestRows t = new TestRows())
            {
                Guid group = t.Group(), role = t.Role();
                Guid ann = t.User(group, role, "ann" + t.Sfx, name: "Ann" + t.Sfx);
                t.User(group, null, "ben" + t.Sfx, name: "Ben" + t.Sfx);
                t.User(null, role, "cid" + t.Sfx, name: "Cid" + t.Sfx);
                TestRows.Exec("INSERT INTO sysAD (ID, Acunt) VALUES (@ID, @A)", "@ID", ann, "@A", "DOM\\ANN" + t.Sfx.ToUpper());
                t.Undo("sysAD", "ID", ann);

                // Traced with GetDataCount(group, role, name, account): group matches Ann and Ben
                // (2); role matches Ann and Cid (2); name part Sfx matches all three; account
                // cidSfx only Cid; group, role and Sfx together only Ann.
                Assert.Equal(new[] { 2, 2, 3, 1, 1 }, new[] {
                    sysUserPO.GetDataCount(group.ToString(), "", "", ""), sysUserPO.GetDataCount("", role.ToString(), "", ""),
                    sysUserPO.GetDataCount("", "", t.Sfx, ""), sysUserPO.GetDataCount("", "", "", "cid" + t.Sfx),
                    sysUserPO.GetDataCount(group.ToString(), role.ToString(), t.Sfx, "") });

                // GetData(start, end, sort column, direction, group, role, name, account); the
                // calls show start and end are 1-based and inclusive.
                Func<int, int, string, DataRow[]> page = (start, end, sort) =>
                    sysUserPO.GetData(start, end, "Name", sort, "", "", t.Sfx, "").Rows.Cast<DataRow>().ToArray();
                DataRow[] first = page(1, 2, "asc");
                Assert.Equal(new object[] { "Ann" + t.Sfx, "Ben" + t.Sfx }, first.Select(r => r["Name"]));
                // Ann has her group, role, the upper-case network account and On_Work_Flag true;
                // Ben has no role or network account, so those columns are DBNull.
                Assert.Equal(new object[] { "G" + t.Sfx, "R" + t.Sfx, "DOM\\ANN" + t.Sfx.ToUpper(), true },
                    new[] { first[0]["Group_Name"], first[0]["Role_Name"], first[0]["AD_Account"], first[0]["On_Work_Flag"] });
                Assert.Equal(new object[] { "G" + t.Sfx, DBNull.Value, DBNull.Value }, new[] { first[1]["Group_Name"], first[1]["Role_Name"], first[1]["AD_Account"] });
                // Only three users match, so rows 3 to 4 hold Cid alone, and descending order puts
                // Cid first.
                Assert.Equal(new object[] { "Cid" + t.Sfx }, page(3, 4, "asc").Select(r => r["Name"]));
                Assert.Equal(new object[] { "Cid" + t.Sfx }, page(1, 1, "desc").Select(r => r["Name"]));
                // Other users may also match the account part ben, so names are narrowed to this
                // test's suffix.
                Assert.Equal(new object[] { "Ben" + t.Sfx }, sysUserPO.GetData(1, 10, "Name", "asc", group.ToString(), "", "", "ben").Rows.Cast<DataRow>()
                    .Select(r => r["Name"]).Where(n => n.ToString().EndsWith(t.Sfx)));
            }
        }

        // a user is added with or without a network account (stored upper case, one per user), edited, and deleted with it
        [Fact]
        public void UserIsAddedWithANetworkAccountEditedAndDeleted()
        {
            using (TestRows t = new TestRows())
            {
                Guid group = t.Group(), role = t.Role();
                string amy = "amy" + t.Sfx, bob = "bob" + t.Sfx, amyAd = "dom\\amy" + t.Sfx;
                // Adddata returns 2 when given a network account and 1 when given an empty one;
                // Bob also gets an empty role and an unencrypted password.
                Assert.Equal(2, sysUserPO.Adddata("Amy", amy, Security.Encryptor("pw"), group.ToString(), role.ToString(), true, false, Admin, amyAd));
                Assert.Equal(1, sysUserPO.Adddata("Bob", bob, "x", group.ToString(), "", false, true, Admin, ""));
                // Adddata does not hand back the new ID, so it is read by account name.
                string amyId = IdOf(amy), bobId = IdOf(bob);
                foreach (string id in new[] { amyId, bobId })
                {
                    // These rows were made by sysUserPO rather than TestRows, so both the user and
                    // its sysAD row go to Undo.
                    t.Undo("sysUser", "ID", id);
                    t.Undo("sysAD", "ID", id);
                }
                // checkAcunt counts users with exactly that account: 1 for Amy, 0 for an extended
                // name.
                Assert.Equal(1, sysUserPO.checkAcunt(amy));
                Assert.Equal(0, sysUserPO.checkAcunt(amy + "x"));
                // The lower-case network account is stored upper case.
                Assert.Equal(amyAd.ToUpper(), AdOf(amyId));
                Assert.Null(AdOf(bobId));

                // sign-in by network name finds the user whatever the case; an account is taken unless by the user edited
                Assert.Equal(amyId, Assert.Single(AD.QueryAdAccount(amyAd).Rows.Cast<DataRow>())["ID"].ToString().ToUpper());
                Assert.True(AD.QueryIsExist(amyAd));
                // Given a user ID, QueryIsExist asks whether some other user holds the account:
                // true when Bob asks, false for Amy, who holds it.
                Assert.True(AD.QueryIsExist(bobId, amyAd));
                Assert.False(AD.QueryIsExist(amyId, amyAd));
                Assert.False(AD.QueryIsExist("dom\\nobody" + t.Sfx));

                // editing: a network account is added, or replaced
                Assert.Equal(2, sysUserPO.editdata(bobId, "Bobby", bob, "y", "", role.ToString(), true, false, Admin, "dom\\bob" + t.Sfx));
                Assert.Equal(2, sysUserPO.editdata(amyId, "Amy", amy, Security.Encryptor("pw"), group.ToString(), "", true, false, Admin, "dom\\amy2" + t.Sfx));
                DataRow row = TestRows.Table("SELECT * FROM sysUser WHERE ID = @ID", "@ID", bobId).Rows[0];
                // An empty group argument is stored as DBNull, the flags as given, and Modify_ID
                // as the editor's ID.
                Assert.Equal(new object[] { "Bobby", "y", DBNull.Value, role, true, false, new Guid(Admin) },
                    new[] { row["Name"], row["Password"], row["Group_ID"], row["Role_ID"], row["On_Work_Flag"], row["On_Trac_Flag"], row["Modify_ID"] });
                // Modify_Time is set to the current time; the two-minute window allows for clock
                // drift between the database and the test.
                Assert.InRange((DateTime)row["Modify_Time"], DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(2));
                Assert.Equal("DOM\\BOB" + t.Sfx.ToUpper(), AdOf(bobId));
                Assert.Equal(1, (int)TestRows.Scalar("SELECT COUNT(1) FROM sysAD WHERE ID = @ID", "@ID", amyId));
                Assert.Equal("DOM\\AMY2" + t.Sfx.ToUpper(), AdOf(amyId));

                // deldata takes comma-separated IDs and also deletes the users' sysAD rows.
                sysUserPO.deldata(amyId + "," + bobId);
                Assert.Equal(0, sysUserPO.checkAcunt(amy) + sysUserPO.checkAcunt(bob));
                Assert.Null(AdOf(amyId));
                Assert.Null(AdOf(bobId));
            }
        }
    }
}
