/*
 * Calls UserAuth directly inside request contexts built by Site.Context. A LoginInfo cookie
 * written by SetCookie is sent back on a new request, and KeepSessionLife turns it into session
 * values and an entry in the Application online list. Global.Session_End then removes that user
 * from the list. Cookies with a wrong password, an unknown or stopped account, or another client
 * IP leave the session without a user. Dispose clears HttpContext.Current after each test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>The remember-me cookie and the online list (UserAuth, Global.Session_End).</summary>
    public class UserAuthTests : IDisposable
    {
        /// <summary>
        /// The admin's fixed ID; session values are upper-cased before comparing, so letter case
        /// does not matter.
        /// </summary>
        const string AdminID = "30000000-0000-0000-0000-000000000001";

        public void Dispose() { HttpContext.Current = null; }

        [Fact]
        public void CookieSignsInAgainAndSessionEndTakesTheUserOffline()
        {
            HttpContext context = Site.Context();
            UserAuth.SetCookie("admin", Security.Encryptor("admin"));
            string cookie = context.Response.Cookies["LoginInfo"].Value;
            Assert.True(context.Response.Cookies["LoginInfo"].HttpOnly);

            // A second context sends the cookie back in the Cookie header, as a browser's next
            // request would.
            context = Site.Context("default.aspx", "LoginInfo=" + cookie);
            // Clearing the list first makes the Contains check below prove that KeepSessionLife
            // added the user.
            context.Application["Online"] = null;
            UserAuth.KeepSessionLife();
            Assert.Equal(AdminID, context.Session["User"].ToString().ToUpper());
            Assert.Equal("admin", context.Session["Acunt"]);
            Assert.Contains(context.Session["User"].ToString(), (List<string>)context.Application["Online"]);

            HttpApplication global = new eAIWeb.Sys.Global();
            // as Mono's host ends a session: the application gets the session, not a request
            typeof(HttpApplication).GetField("session", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(global, context.Session);
            // Session_End is non-public, so it is invoked by reflection with a null sender and
            // empty arguments.
            typeof(eAIWeb.Sys.Global).GetMethod("Session_End", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(global, new object[] { null, EventArgs.Empty });
            Assert.Empty((List<string>)context.Application["Online"]);
        }

        [Fact]
        public void CookieWithAnotherPasswordFromAnotherAddressOrOfNoOrAStoppedAccountIsRefused()
        {
            foreach (string info in new[] { Site.LoginInfo("admin", Security.Encryptor("wrong")), Site.LoginInfo("deleted" + Guid.NewGuid().ToString("N"), "x"),
                Site.LoginInfo("leaver", "FwhwAA79%mtkut7KGbeaKw=="),
                Security.Encryptor("<UserInfo><IP>10.0.0.9</IP><Account>admin</Account><PW>" + Security.Encryptor("admin") + "</PW></UserInfo>") })
            {
                HttpContext context = Site.Context("default.aspx", "LoginInfo=" + info);
                UserAuth.KeepSessionLife();
                Assert.Null(context.Session["User"]);
            }
        }
    }
}
