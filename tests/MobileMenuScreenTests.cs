/*
 * Drives the mobile menu screen through posted forms as a browser would, then checks the MenuM
 * table directly. Names carry a random eight-character suffix, so rows can be found by name and
 * removed in finally whatever state a test stopped in. The tests cover adding folders and pages,
 * editing, moving by Seq and deleting. They also cover the screen's refusals (a duplicate name, a
 * missing path, deleting a folder with children) and the add button staying disabled for a user
 * without that right.
 */
using System;
using System.Data;
using Xunit;
using static Tests.Screen;

namespace Tests
{
    /// <summary>Mobile menus screen /Mobile/MenuM.aspx (MenuM), through its own buttons.</summary>
    public class MobileMenuScreenTests
    {
        static DataRow Menu(string name)
        {
            DataTable dt = Sql("SELECT * FROM MenuM WHERE Name = @p0", name);
            // Null when the name is absent, and also when the name matches more than one row.
            return dt.Rows.Count == 1 ? dt.Rows[0] : null;
        }

        /// <summary>Selects the root ("0") or a folder by name, clicks 新增 and saves a folder (path null) or a page.</summary>
        static string Add(Browser b, string under, string name, string path)
        {
            // "sel|0" selects the tree's root; any other parent is found by its displayed text.
            if (under == null) Event(b, "TreeView1", "sel|0"); else SelectNode(b, "TreeView1", under);
            Click(b, "btnAdd", "新增");
            if (path == null)
                Event(b, "cbxlblfuntype", "", "cbxlblfuntype", "on");
            // A folder sends an empty path rather than leaving the field out.
            return Click(b, "btnSave", "儲存", "txtName", name, "txtPath", path ?? "");
        }

        [Fact]
        public void AddFolderAndPagesEditMoveAndDelete()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string f = "F" + id, p1 = "P1" + id, p2 = "P2" + id, e1 = "E1" + id;
            try
            {
                Browser b = Browser.Admin();
                b.Get("/Mobile/MenuM.aspx");
                // The Seq expected for a new root item is one past the highest root Seq, or 0 when
                // there are no roots. For example, roots numbered 0 to 4 give 5.
                int rootSeq = (int)Sql("SELECT ISNULL(MAX(Seq)+1,0) FROM MenuM WHERE Parent_ID IS NULL").Rows[0][0];
                Add(b, null, f, null);
                DataRow folder = Menu(f);
                Assert.Equal(DBNull.Value, folder["Parent_ID"]);
                Assert.Equal("", folder["Path"].ToString());
                Assert.Equal(rootSeq, folder["Seq"]);

                Add(b, f, p1, "/Mobile/P1.aspx");
                Add(b, f, p2, "/Mobile/P2.aspx");
                Assert.Equal(folder["Function_ID"], Menu(p1)["Parent_ID"]);
                Assert.Equal("/Mobile/P2.aspx", Menu(p2)["Path"]);
                // Children are numbered from 0 within their folder, in the order they were added.
                Assert.Equal(new object[] { 0, 1 }, new[] { Menu(p1)["Seq"], Menu(p2)["Seq"] });

                SelectNode(b, "TreeView1", p1);
                Click(b, "btnEdit", "修改");
                Click(b, "btnSave", "儲存", "txtName", e1, "txtPath", "/Mobile/E1.aspx", "txtPicPath", "e1.png");
                // The old name is gone, while Parent_ID and Seq 0 are kept, so the same position
                // is edited.
                Assert.Null(Menu(p1));
                Assert.Equal(new object[] { "/Mobile/E1.aspx", "e1.png", folder["Function_ID"], 0 }, new[] { Menu(e1)["Path"], Menu(e1)["Pic_Path"], Menu(e1)["Parent_ID"], Menu(e1)["Seq"] });

                SelectNode(b, "TreeView1", p2);
                Click(b, "btnUp", "上移");
                // Moving P2 up swaps the two Seq values, and the rendered tree lists P2 before E1.
                // Moving it down swaps them back.
                Assert.Equal(new object[] { 0, 1 }, new[] { Menu(p2)["Seq"], Menu(e1)["Seq"] });
                Assert.True(b.Html.IndexOf(">" + p2 + "</a>") < b.Html.IndexOf(">" + e1 + "</a>"));
                Click(b, "btnDown", "下移");
                Assert.Equal(new object[] { 1, 0 }, new[] { Menu(p2)["Seq"], Menu(e1)["Seq"] });

                // Children go first, since the screen refuses to delete a folder that still has
                // children.
                foreach (string n in new[] { e1, p2, f })
                {
                    SelectNode(b, "TreeView1", n);
                    Click(b, "btnDel", "刪除");
                    Assert.Null(Menu(n));
                }
            }
            finally
            {
                // Deleting every name the test used covers whatever state it stopped in.
                foreach (string n in new[] { p1, e1, p2, f }) Exec("DELETE FROM MenuM WHERE Name = @p0", n);
            }
        }

        [Fact]
        public void RefusesDuplicateNamesInAFolderAndDeletingAFolderWithChildren()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string f = "F" + id, p = "P" + id;
            try
            {
                Browser b = Browser.Admin();
                b.Get("/Mobile/MenuM.aspx");
                Add(b, null, f, null);
                Add(b, f, p, "/Mobile/P.aspx");

                // a name taken in the same folder, and the name of the folder selected when 新增 was clicked when taken there
                Assert.Equal("同一目錄下名稱重複", Label(Add(b, f, p, "/Mobile/Q.aspx"), "lblmsg"));
                Click(b, "btnCancel", "取消");
                Exec("UPDATE MenuM SET Name = @p0 WHERE Name = @p1", f, p);
                Assert.Equal("同一目錄下名稱重複", Label(Add(b, f, f, "/Mobile/Q.aspx"), "lblmsg"));
                Click(b, "btnCancel", "取消");
                // Neither refused add created a row: exactly the folder and the renamed page carry
                // its name. The next line renames the page back, picking it by its non-null
                // parent.
                Assert.Equal(2, Sql("SELECT COUNT(1) FROM MenuM WHERE Name = @p0", f).Rows[0][0]);
                Exec("UPDATE MenuM SET Name = @p0 WHERE Name = @p1 AND Parent_ID IS NOT NULL", p, f);

                // a page needs a path
                SelectNode(b, "TreeView1", f);
                Click(b, "btnAdd", "新增");
                // This message is looked for anywhere in the page rather than in lblmsg, and no
                // row may be created.
                Assert.Contains("請輸入路徑", Click(b, "btnSave", "儲存", "txtName", "Q" + id, "txtPath", ""));
                Assert.Null(Menu("Q" + id));
                Click(b, "btnCancel", "取消");

                SelectNode(b, "TreeView1", f);
                // The folder still holds its page, so the delete is refused and the row stays.
                Assert.Equal("此項目仍有下層項目或權限，無法刪除", Label(Click(b, "btnDel", "刪除"), "lblmsg"));
                Assert.NotNull(Menu(f));
            }
            finally
            {
                foreach (string n in new[] { "Q" + id, p, f }) Exec("DELETE FROM MenuM WHERE Name = @p0", n);
            }
        }

        // 取消, 儲存 and 刪除 reset the buttons: 新增 comes back only with the right to add
        [Fact]
        public void UserWithoutAddRightGetsNoAddButtonBack()
        {
            using (TestRows t = new TestRows())
            {
                t.Menu("N" + t.Sfx, mobile: true);
                Browser b = UserWithoutAddRight(t, "/Mobile/MenuM.aspx");
                b.Get("/Mobile/MenuM.aspx");
                SelectNode(b, "TreeView1", "N" + t.Sfx);
                Click(b, "btnEdit", "修改");
                Assert.False(Enabled(Click(b, "btnCancel", "取消"), "btnAdd"));
            }
        }
    }
}
