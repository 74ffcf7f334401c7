/*
 * Exercises the running site over HTTP through Browser sessions. It covers sign-in without a
 * licence, the language switch, the admin's banner, menu and site map, the permission redirect
 * with visit tracking, and the not-found redirect. Browser.Admin carries a remember-me LoginInfo
 * cookie for admin, so those tests are signed in without posting the sign-in form. One test writes
 * a user, a permission row and track rows directly through DBAccess and deletes them in a finally
 * block, so the shared database is left as it was found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>The site over HTTP: sign-in, frame, home, error and not-found pages.</summary>
    public class SiteTests
    {
        [Fact]
        public void SignInPageWithoutLicenceShowsMessageAndDisablesSignIn()
        {
            // A fresh Browser sends no cookie, so the page renders for an anonymous visitor; the
            // no-licence message and the disabled inputs are matched in the raw HTML.
            string html = new Browser().Get("/Sys/Login.aspx");
            Assert.Contains("<span id=\"lblMsg\" style=\"color:Red;\">找不到合法的授權檔，無法登入系統</span>", html);
            Assert.Matches("name=\"txtAccount\" disabled=\"disabled\"", html);
            Assert.Matches("name=\"txtPwd\" disabled=\"disabled\"", html);
            Assert.Matches("name=\"btnLogin\" value=\"登入\" disabled=\"disabled\"", html);
        }

        [Fact]
        public void SignInPostedWithoutLicenceDoesNotSignIn()
        {
            Browser browser = new Browser();
            browser.Get("/Sys/Login.aspx");
            // Post resends the page's hidden fields (view state included) with the account,
            // password and the button's name and text, so WebForms treats it as a click on
            // btnLogin.
            browser.Post(new Dictionary<string, string> { { "txtAccount", "admin" }, { "txtPwd", "admin" }, { "btnLogin", "登入" } });
            // Path is the URL after any redirects, so staying on Login.aspx, and being sent there
            // again for default.aspx, shows no signed-in session was made.
            Assert.Equal("/Sys/Login.aspx", browser.Path);
            browser.Get("/default.aspx");
            Assert.Equal("/Sys/Login.aspx", browser.Path);
        }

        [Fact]
        public void LanguageSwitchOnSignInPageChangesTheMenuLanguage()
        {
            Browser browser = Browser.Admin();
            browser.Get("/Sys/Login.aspx");
            // __EVENTTARGET names the drop-down, so the postback runs its change handler instead
            // of a button click.
            string html = browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlLanguage" }, { "ddlLanguage", "en-US" } });
            Assert.Contains("<option selected=\"selected\" value=\"en-US\">", html);
            // The chosen language carries over to the next request, so the menu and site map come
            // back in English.
            html = browser.Get("/default.aspx");
            Assert.Contains(">Groups</a>", html);
            Assert.Contains("<span id=\"ctl00_SiteMap_lblSiteMap\">Home</span>", html);
        }

        [Fact]
        public void RememberedAdminSeesBannerMenuAndSiteMap()
        {
            Browser browser = Browser.Admin();
            string html = browser.Get("/Default.aspx");
            Assert.Equal("/Default.aspx", browser.Path);
            Assert.Contains(">Administrator</span>", html);
            Assert.Contains("eAIWeb</span>", html);
            // Each entry pairs the href with its link text, so both the target and the menu label
            // are checked.
            foreach (string link in new[] { "default.aspx\">首頁", "Sys/S002.aspx\">部門管理", "Sys/sysRole.aspx\">角色管理", "Mobile/PermissionM.aspx\">行動權限管理" })
            {
                Assert.Contains("href=\"" + link + "</a>", html);
            }
            Assert.Contains("<span id=\"ctl00_SiteMap_lblSiteMap\">首頁</span>", html);
            Assert.Contains("V4.001 Build:140320", html);

            // A sub-page's site map shows the parent node, then the page, joined by an encoded >.
            html = browser.Get("/Sys/S002.aspx");
            Assert.Contains(">系統管理 &gt; 部門管理</span>", html);
        }

        [Fact]
        public void UserWithoutPermissionGoesHomeAndTrackedVisitsAreWritten()
        {
            // The upper-case GUID keys every row; its first 8 characters make an account name that
            // differs between runs.
            string id = Guid.NewGuid().ToString().ToUpper();
            DBAccess db = new DBAccess();
            db.AddParameter("@ID", id);
            db.AddParameter("@Acunt", "visitor" + id.Substring(0, 8));
            // The visitor has On_Work_Flag and On_Trac_Flag set to 1 and one permission row, for
            // the fixed function ID, with Control_Type U.
            db.ExecuteNonQuery("INSERT INTO sysUser (ID, Name, Acunt, Password, On_Work_Flag, On_Trac_Flag) VALUES (@ID, 'Visitor', @Acunt, 'x', 1, 1);"
                + "INSERT INTO sysPermission (Function_ID, Control_ID, Control_Type) VALUES ('40000000-0000-0000-0000-000000000003', @ID, 'U')");
            try
            {
                // The cookie's stored password must equal the Password column, here the plain x.
                Browser browser = new Browser(Site.LoginInfo("visitor" + id.Substring(0, 8), "x"));
                string html = browser.Get("/Sys/S003.aspx");
                // Without permission for S003 the site redirects to default.aspx, and the returned
                // page does not link to S003.
                Assert.Equal("/default.aspx", browser.Path);
                Assert.DoesNotContain("S003.aspx", html);
                browser.Get("/Sys/S002.aspx");
                Assert.Equal("/Sys/S002.aspx", browser.Path);

                DataTable track = db.DBExecuteDataTable("SELECT Message_Data, IP FROM sysUserTrack WHERE User_ID = @ID ORDER BY Time");
                // Rows are read by Time: the home page is tracked with empty brackets, S002 with
                // its site-map path, both from the local IP.
                Assert.Equal(new object[] { "/default.aspx()", "/Sys/S002.aspx(系統管理 >> 部門管理)" }, new[] { track.Rows[0][0], track.Rows[1][0] });
                Assert.Equal("127.0.0.1", track.Rows[0]["IP"]);
            }
            finally
            {
                // Track and permission rows are deleted before the user row they refer to.
                db.ExecuteNonQuery("DELETE FROM sysUserTrack WHERE User_ID = @ID; DELETE FROM sysPermission WHERE Control_ID = @ID; DELETE FROM sysUser WHERE ID = @ID");
            }
        }

        [Fact]
        public void UnknownPageLandsOnNotFoundPage()
        {
            Browser browser = new Browser();
            string html = browser.Get("/Sys/NoSuchPage.aspx");
            // StartsWith, because the redirect may append a query string to the not-found page.
            Assert.StartsWith("/Sys/SysPageNoFind.aspx", browser.Path);
            Assert.Contains("找不到您要的網頁。", html);
        }
    }
}
