/*
 * Tests what MobileBasePage.User gives during a real page request. The nested MobilePage records
 * User in OnLoad. UserOf sets up a request for a chosen page with a chosen session "User" value
 * and runs it through ProcessRequest. A granted page yields the user's details and data-permission
 * groups, while a page without a grant, or a session without a user, yields null.
 */
using System;
using System.Linq;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>MobileBasePage.User: the signed-in user of a mobile page, from MenuM/PermissionM (AuthPO.GetMobileUserAuth).</summary>
    public class MobileBasePageTests : IDisposable
    {
        const string Admin = "30000000-0000-0000-0000-000000000001";

        /// <summary>A page built on MobileBasePage, noting its User at load.</summary>
        class MobilePage : MobileBasePage
        {
            public MUserInfo Seen;

            /// <summary>
            /// The base OnLoad isn't called; only the value of User at load is recorded.
            /// </summary>
            protected override void OnLoad(EventArgs e) { Seen = User; }
        }

        public MobileBasePageTests() { Site.Context(); }

        public void Dispose() { HttpContext.Current = null; }

        static MUserInfo UserOf(string page, string userId)
        {
            HttpContext context = Site.Context(page);
            // The session carries the user's id; a null value leaves no one signed in.
            context.Session["User"] = userId;
            MobilePage mobilePage = new MobilePage();
            mobilePage.ProcessRequest(context);
            return mobilePage.Seen;
        }

        [Fact]
        public void PermittedPageGivesTheUserWithItsDataPermissionGroups()
        {
            MUserInfo user = UserOf("Mobile/Home.aspx", Admin);
            Assert.Equal(new[] { Admin, "Administrator", "admin", "10000000-0000-0000-0000-000000000001", "20000000-0000-0000-0000-000000000001" },
                new[] { user.ID, user.Name, user.Acunt, user.Group_ID, user.Role_ID }, StringComparer.OrdinalIgnoreCase);
            // the user's own group and the role's data-permission group (資訊部)
            Assert.Equal(new[] { "10000000-0000-0000-0000-000000000001", "10000000-0000-0000-0000-000000000002" },
                user.DataPremGroup_ID.Select(g => g.ToLowerInvariant()).OrderBy(g => g));
        }

        [Fact]
        public void NoUserWithoutAPermissionOrASignIn()
        {
            DBAccess db = new DBAccess();
            // A MenuM row with no grant, inserted directly and removed in finally even if the
            // assertion fails.
            db.ExecuteNonQuery("INSERT INTO MenuM (Function_ID, Parent_ID, Path, Name, Seq) VALUES ('50000000-0000-0000-0000-0000000000ff', NULL, '/Mobile/NotGranted.aspx', N'MobileBasePageTests', 9)");
            try
            {
                Assert.Null(UserOf("Mobile/NotGranted.aspx", Admin));
            }
            finally
            {
                new DBAccess().ExecuteNonQuery("DELETE MenuM WHERE Function_ID = '50000000-0000-0000-0000-0000000000ff'");
            }
            // With no user in the session, even a page the admin is granted yields no user.
            Assert.Null(UserOf("Mobile/Home.aspx", null));
        }
    }
}
