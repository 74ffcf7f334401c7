using System;
using System.Data;
using System.Linq;
using System.Web;
using eAIWeb.BO.PO;
using Xunit;

namespace Tests
{
    /// <summary>The site frame's menu and site map (eAIWeb.BO.PO.MenuPO), named in the reader's language.</summary>
    public class MenuTests
    {
        // no request: the settings are read as the hosted site's (the first read needs a request to have been made once)
        public MenuTests() { HttpContext.Current = null; }

        static DataRow Row(DataTable dt, Guid id)
        {
            // Compared upper-cased because the table's Function_ID may not be in the lower case
            // Guid.ToString gives.
            return dt.Rows.Cast<DataRow>().Single(r => r["Function_ID"].ToString().ToUpper() == id.ToString().ToUpper());
        }

        // Menu.ascx: the rows granted to the user, their group or a group below it, their role; names from sysLanguageMenu, else their own
        [Fact]
        public void MenuHoldsThePermittedRowsInTheLanguage()
        {
            using (TestRows t = new TestRows())
            {
                Guid group = t.Group(), subGroup = t.Group(group), role = t.Role();
                Guid user = t.User(group, role);
                // Page C gets no grant, so it must not appear in the menu.
                Guid folder = t.Menu("F" + t.Sfx), byGroup = t.Menu("A" + t.Sfx, folder, "/a.aspx"), byUser = t.Menu("B" + t.Sfx, folder, "/b.aspx", seq: 1);
                t.Menu("C" + t.Sfx, folder, "/c.aspx", seq: 2);
                t.Grant(folder, role, "R");
                // Granted to a group below the user's group, so grants reach the user from lower
                // groups too.
                t.Grant(byGroup, subGroup, "G");
                t.Grant(byUser, user, "U");
                // Only A has a translation; F and B keep their own names in en-US.
                t.Translate("A" + t.Sfx, "en-US", "Page A");

                MenuPO po = new MenuPO();
                DataTable en = po.GetMenu(user.ToString(), "en-US");
                Assert.Equal(TestRows.Ids(folder, byGroup, byUser), TestRows.Ids(en));
                Assert.Equal(new object[] { "F" + t.Sfx, "Page A", "B" + t.Sfx }, new[] { folder, byGroup, byUser }.Select(id => Row(en, id)["Name"]));
                // zh-TW has no translation row, so the name falls back to the row's own.
                Assert.Equal("A" + t.Sfx, Row(po.GetMenu(user.ToString(), "zh-TW"), byGroup)["Name"]);
                // the tree under the folder, in Seq order
                Assert.Equal(TestRows.Ids(folder), en.Select("Parent_ID is null").Select(r => r["Function_ID"].ToString().ToUpper()));
                // Ordered by Seq, so /a.aspx comes before /b.aspx, which has Seq 1.
                Assert.Equal(new object[] { "/a.aspx", "/b.aspx" }, en.Select(string.Format("Parent_ID = '{0}'", folder), "Seq").Select(r => r["Path"]));
            }
        }

        // SiteMap.ascx: from the page by its path up through its parents by id
        [Fact]
        public void SiteMapGoesFromThePageUpInTheLanguage()
        {
            using (TestRows t = new TestRows())
            {
                string path = "/Sys/" + t.Sfx + ".aspx";
                Guid folder = t.Menu("F" + t.Sfx), page = t.Menu("P" + t.Sfx, folder, path);
                t.Translate("F" + t.Sfx, "en-US", "Folder " + t.Sfx);

                MenuPO po = new MenuPO();
                DataRow row = Assert.Single(po.GetMenuItemByPath(path, "en-US").Rows.Cast<DataRow>());
                Assert.Equal(new object[] { page, folder, "P" + t.Sfx }, new[] { row["Function_ID"], row["Parent_ID"], row["Name"] });
                // The next level up is read by the Parent_ID of the row below.
                row = Assert.Single(po.GetMenuItemByID(row["Parent_ID"].ToString(), "en-US").Rows.Cast<DataRow>());
                Assert.Equal(new object[] { "Folder " + t.Sfx, DBNull.Value }, new[] { row["Name"], row["Parent_ID"] });
                Assert.Equal("F" + t.Sfx, po.GetMenuItemByID(folder.ToString(), "zh-TW").Rows[0]["Name"]);
                // Paths match exactly: one extra character gives no rows.
                Assert.Empty(po.GetMenuItemByPath("/Sys/" + t.Sfx + "x.aspx", "en-US").Rows);
            }
        }
    }
}
