using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using eAIWeb.BO;
using Xunit;
using static Tests.Screen;

namespace Tests
{
    /// <summary>
    /// Favourites screen /Sys/sysFavoritesMenu.aspx, through its own buttons, for a user of its own
    /// (permitted 首頁, 系統管理 > 部門管理 and 我的最愛 by user permissions) so that the admin's favourites stay as they are.
    /// </summary>
    public class FavouritesScreenTests : IDisposable
    {
        /// <summary>
        /// Seed function ids. Groups (部門管理) and Favourites (我的最愛) sit under Sys (系統管理).
        /// </summary>
        const string Home = "40000000-0000-0000-0000-000000000001", Sys = "40000000-0000-0000-0000-000000000002",
            Groups = "40000000-0000-0000-0000-000000000003", Favourites = "40000000-0000-0000-0000-000000000008";
        readonly TestRows t = new TestRows();
        readonly Guid user;
        readonly Browser b;

        public FavouritesScreenTests()
        {
            // A user of its own, so the admin's favourites stay as they are.
            user = t.User(null, null, "fav" + t.Sfx, Security.Encryptor("pw"));
            // Recorded after the user's own undo, so this runs first and the favourites go before
            // the user.
            t.Undo("sysFavoritesMenu", "User_ID", user);
            foreach (string f in new[] { Home, Sys, Groups, Favourites })
                t.Grant(new Guid(f), user, "U");
            b = new Browser(Site.LoginInfo("fav" + t.Sfx, Security.Encryptor("pw")));
        }

        public void Dispose() { t.Dispose(); }

        /// <summary>The user's favourites: Function_ID (upper case) to Seq.</summary>
        Dictionary<string, int> Saved()
        {
            // Keys are upper case to match the constants; Seq is an int.
            return Sql("SELECT Function_ID, Seq FROM sysFavoritesMenu WHERE User_ID = @p0", user).Rows.Cast<DataRow>()
                .ToDictionary(r => r[0].ToString().ToUpper(), r => (int)r[1]);
        }

        /// <summary>The name of a node's check box, found by its text.</summary>
        string Box(string tree, string text)
        {
            // NodeArgument gives, for example, "sel|0_1_0". Dropping "sel|" leaves the node path
            // that the check box name ends with.
            return "ctl00_ContentPlaceHolder1_" + tree + "_cs_" + NodeArgument(b.Html, tree, text).Substring(4);
        }

        bool Ticked(string tree, string text)
        {
            // This depends on the attributes being rendered in this order.
            return b.Html.Contains("name=\"" + Box(tree, text) + "\" type=\"checkbox\" checked=\"checked\"");
        }

        [Fact]
        public void AddCheckedFunctionsMoveAndDeleteChecked()
        {
            b.Get("/Sys/sysFavoritesMenu.aspx");
            // ticking a folder posts back (the tree's onclick) and ticks its functions; clicking a function's text
            // ticks it and enables 加入我的最愛, which adds the ticked functions with their folders
            Submit(b, "__EVENTTARGET", "ctl00_ContentPlaceHolder1_TreePermMenu", "__EVENTARGUMENT", "", Box("TreePermMenu", "系統管理"), "on");
            Assert.True(Ticked("TreePermMenu", "部門管理") && Ticked("TreePermMenu", "我的最愛") && !Ticked("TreePermMenu", "首頁"));
            SelectNode(b, "TreePermMenu", "首頁");
            Click(b, "btnEdit", "加入我的最愛");
            // Seq counts within each level: Home 0 and Sys 1 at the top; Groups 0 and Favourites 1
            // under Sys.
            Assert.Equal(new Dictionary<string, int> { { Home, 0 }, { Sys, 1 }, { Groups, 0 }, { Favourites, 1 } }, Saved());
            NodeArgument(b.Html, "TreeFavorMenu", "我的最愛");

            SelectNode(b, "TreeFavorMenu", "我的最愛");
            Click(b, "btnUp", "上移");
            // 上移 swaps Seq with the sibling above.
            Assert.Equal(0, Saved()[Favourites]);
            Assert.Equal(1, Saved()[Groups]);
            // The node's path follows its new place.
            Assert.Equal("sel|0_1_0", NodeArgument(b.Html, "TreeFavorMenu", "我的最愛"));
            Click(b, "btnDown", "下移");
            Assert.Equal(1, Saved()[Favourites]);
            Assert.Equal(0, Saved()[Groups]);

            // 刪除 removes the ticked ones (here 首頁 and 我的最愛)
            SelectNode(b, "TreeFavorMenu", "首頁");
            Click(b, "btnDel", "刪除", Box("TreeFavorMenu", "我的最愛"), "on", Box("TreeFavorMenu", "部門管理"), null);
            Assert.Equal(new[] { Sys, Groups }, Saved().Keys.OrderBy(k => k));
        }

        [Fact]
        public void RemovesFavouritesTheUserMayNoLongerOpen()
        {
            // Seq counts within each level here as well: Groups is first under Sys.
            Exec("INSERT INTO sysFavoritesMenu (User_ID, Function_ID, Seq) VALUES (@p0, @p1, 0)", user, Home);
            Exec("INSERT INTO sysFavoritesMenu (User_ID, Function_ID, Seq) VALUES (@p0, @p1, 1)", user, Sys);
            Exec("INSERT INTO sysFavoritesMenu (User_ID, Function_ID, Seq) VALUES (@p0, @p1, 0)", user, Groups);
            b.Get("/Sys/sysFavoritesMenu.aspx");
            // While every favourite is permitted, 刪除無權限的項目 is disabled.
            Assert.Contains("disabled=\"disabled\" id=\"ctl00_ContentPlaceHolder1_btnDelNoPrem\"", b.Html);

            // Taking back 部門管理's grant makes that favourite show in red, marked (無權限).
            Exec("DELETE FROM sysPermission WHERE Control_ID = @p0 AND Function_ID = @p1", user, Groups);
            b.Get("/Sys/sysFavoritesMenu.aspx");
            NodeArgument(b.Html, "TreeFavorMenu", "<font color='red'>部門管理(無權限)</font>");
            Click(b, "btnDelNoPrem", "刪除無權限的項目");
            Assert.Equal(new[] { Home, Sys }, Saved().Keys.OrderBy(k => k));
            // Searches only from the favourites tree onward, not the permitted-menu tree above it.
            Assert.DoesNotContain("部門管理", b.Html.Substring(b.Html.IndexOf("<div id=\"ctl00_ContentPlaceHolder1_TreeFavorMenu\"")));
        }
    }
}
