/*
 * Drives the groups page through a browser session of tree selections and button clicks, then
 * checks the sysGroup rows directly with SQL. Each test makes its names unique with a short GUID
 * suffix and removes them by name in a finally block, so a failed assertion leaves no groups
 * behind. Add always selects a node before clicking 新增 and then 儲存, because the selected node
 * becomes the new group's parent.
 */
using System;
using System.Data;
using Xunit;
using static Tests.Screen;

namespace Tests
{
    /// <summary>Groups screen /Sys/S002.aspx (sysGroupt), through its own buttons.</summary>
    public class GroupScreenTests
    {
        const string Page = "/Sys/S002.aspx";

        static DataRow Group(string name)
        {
            DataTable dt = Sql("SELECT * FROM sysGroup WHERE Group_Name = @p0", name);
            // Null unless exactly one row matches, so Assert.Null(Group(n)) holds once the name is
            // gone.
            return dt.Rows.Count == 1 ? dt.Rows[0] : null;
        }

        /// <summary>Selects the node (the root "0" or a group's name), clicks 新增 and saves the name.</summary>
        static string Add(Browser b, string under, string name)
        {
            // The root is selected by posting the tree event "sel|0"; a group is selected by its
            // name.
            if (under == null) Event(b, "TreeView1", "sel|0"); else SelectNode(b, "TreeView1", under);
            Click(b, "btnAdd", "新增");
            // Returns the page after saving, so callers can read messages such as lblmsg from it.
            return Click(b, "btnSave", "儲存", "txtGroup_Name", name);
        }

        static void Clean(params string[] names)
        {
            // Callers pass children before their parents.
            foreach (string n in names) Exec("DELETE FROM sysGroup WHERE Group_Name = @p0", n);
        }

        [Fact]
        public void AddAtRootAndUnderEditMoveAndDelete()
        {
            // Eight hex characters from a new GUID keep the names distinct between runs.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string a = "A" + id, b1 = "B" + id, c = "C" + id, b2 = "B2" + id;
            try
            {
                Browser b = Browser.Admin();
                b.Get(Page);
                // The next root position is read before adding: MAX(Seq)+1, or 0 when there are no
                // root groups. If root groups hold Seq 0 to 4, the new group should get 5.
                int rootSeq = (int)Sql("SELECT ISNULL(MAX(Seq)+1,0) FROM sysGroup WHERE Parent_Group_ID IS NULL").Rows[0][0];
                Add(b, null, a);
                DataRow ra = Group(a);
                Assert.Equal(DBNull.Value, ra["Parent_Group_ID"]);
                Assert.Equal(0, ra["Lev"]);
                Assert.Equal(rootSeq, ra["Seq"]);

                Add(b, a, b1);
                Add(b, a, c);
                Assert.Equal(ra["Group_ID"], Group(b1)["Parent_Group_ID"]);
                // c is a's second child, so it sits at level 1 with Seq 1, after b1 at Seq 0.
                Assert.Equal(new object[] { 1, 0, 1 }, new[] { Group(c)["Lev"], Group(b1)["Seq"], Group(c)["Seq"] });
                Assert.Contains(">" + c + "</a>", b.Html);

                SelectNode(b, "TreeView1", b1);
                Click(b, "btnEdit", "修改");
                Click(b, "btnSave", "儲存", "txtGroup_Name", b2);
                Assert.Null(Group(b1));
                // Renaming keeps the group's place.
                Assert.Equal(0, Group(b2)["Seq"]);

                SelectNode(b, "TreeView1", c);
                // Moving c up swaps its Seq with b2's, and the tree's HTML lists c first.
                Click(b, "btnUp", "上移");
                Assert.Equal(new object[] { 0, 1 }, new[] { Group(c)["Seq"], Group(b2)["Seq"] });
                Assert.True(b.Html.IndexOf(">" + c + "</a>") < b.Html.IndexOf(">" + b2 + "</a>"));
                Click(b, "btnDown", "下移");
                Assert.Equal(new object[] { 1, 0 }, new[] { Group(c)["Seq"], Group(b2)["Seq"] });

                // Children are deleted before a, because a group with sub-groups is refused.
                foreach (string n in new[] { b2, c, a })
                {
                    SelectNode(b, "TreeView1", n);
                    Click(b, "btnDel", "刪除");
                    Assert.Null(Group(n));
                }
                Assert.DoesNotContain(">" + a + "</a>", b.Html);
            }
            finally
            {
                // Both b1 and b2 are listed, since the rename may not have happened if the test
                // stopped early.
                Clean(b2, c, b1, a);
            }
        }

        [Fact]
        public void RefusesDuplicateNamesAndDeletingGroupsWithChildrenOrUsers()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string p = "P" + id, q = "Q" + id;
            Guid user = Guid.NewGuid();
            try
            {
                Browser b = Browser.Admin();
                b.Get(Page);
                Add(b, null, p);
                Add(b, p, q);

                // the name of another group, and the name of the group selected when 新增 was clicked
                Assert.Equal("群組名稱重複", Label(Add(b, null, q), "lblmsg"));
                // Adding under p with p's own name collides with the group selected for 新增.
                Assert.Equal("群組名稱重複", Label(Add(b, p, p), "lblmsg"));
                // Cancelling leaves add mode before the edit below.
                Click(b, "btnCancel", "取消");
                // editing keeps its own name; a blank name is refused
                SelectNode(b, "TreeView1", q);
                Click(b, "btnEdit", "修改");
                // A name of a single space counts as blank.
                Assert.Contains("請輸入群組名稱", Click(b, "btnSave", "儲存", "txtGroup_Name", " "));
                // Saving q under its unchanged name gives an empty message, so a group's own name
                // is not a duplicate.
                Assert.Equal("", Label(Click(b, "btnSave", "儲存", "txtGroup_Name", q), "lblmsg"));
                Assert.Equal(1, Sql("SELECT COUNT(1) FROM sysGroup WHERE Group_Name = @p0", q).Rows[0][0]);

                SelectNode(b, "TreeView1", p);
                // p still has q under it, so the delete is refused.
                Assert.Equal("此群組仍有使用者、下層群組或權限，無法刪除", Label(Click(b, "btnDel", "刪除"), "lblmsg"));
                Assert.NotNull(Group(p));

                // q has no sub-groups, so its refusal below comes only from this user row.
                Exec("INSERT INTO sysUser (ID, Name, Acunt, Password, Group_ID, On_Work_Flag) VALUES (@p0, @p1, @p1, 'x', @p2, 1)", user, "u" + id, Group(q)["Group_ID"]);
                SelectNode(b, "TreeView1", q);
                Assert.Equal("此群組仍有使用者、下層群組或權限，無法刪除", Label(Click(b, "btnDel", "刪除"), "lblmsg"));
                Assert.NotNull(Group(q));

                Exec("DELETE FROM sysUser WHERE ID = @p0", user);
                SelectNode(b, "TreeView1", q);
                Click(b, "btnDel", "刪除");
                Assert.Null(Group(q));
                SelectNode(b, "TreeView1", p);
                Click(b, "btnDel", "刪除");
                Assert.Null(Group(p));
            }
            finally
            {
                // Repeated here in case the test stopped before the user was removed.
                Exec("DELETE FROM sysUser WHERE ID = @p0", user);
                Clean(q, p);
            }
        }

        // 取消, 儲存 and 刪除 reset the buttons: 新增 comes back only with the right to add
        [Fact]
        public void UserWithoutAddRightGetsNoAddButtonBack()
        {
            // Disposing TestRows removes the group it added.
            using (TestRows t = new TestRows())
            {
                t.Group(name: "N" + t.Sfx);
                Browser b = UserWithoutAddRight(t, Page);
                b.Get(Page);
                SelectNode(b, "TreeView1", "N" + t.Sfx);
                Click(b, "btnEdit", "修改");
                Assert.False(Enabled(Click(b, "btnCancel", "取消"), "btnAdd"));
            }
        }
    }
}
