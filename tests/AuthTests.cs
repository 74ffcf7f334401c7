using System;
using System.Data;
using System.Linq;
using System.Web;
using eAIWeb.BO;
using eAIWeb.BO.PO;
using Xunit;

namespace Tests
{
    /// <summary>AuthPO: the account behind sign-in, and a user's permission for a page (site frame, mobile pages).</summary>
    public class AuthTests
    {
        // no request: the settings are read as the hosted site's (the first read needs a request to have been made once)
        public AuthTests() { HttpContext.Current = null; }

        // Login's btnLogin and the remember-me cookie: found whatever the case, with its work flag and stored password
        [Fact]
        public void UserByAccountCarriesWorkFlagAndStoredPassword()
        {
            using (TestRows t = new TestRows())
            {
                // The account is stored mixed case and looked up in upper case below, so a match
                // must ignore case.
                Guid id = t.User(null, null, "Leaver" + t.Sfx, Security.Encryptor("pw"), onWork: false);
                // A user who is off work is still returned; the On_Work_Flag column is left for
                // the caller to check.
                DataRow user = Assert.Single(new AuthPO().GetUserByAcunt("LEAVER" + t.Sfx.ToUpper()).Rows.Cast<DataRow>());
                Assert.Equal(id.ToString(), user["ID"].ToString(), StringComparer.OrdinalIgnoreCase);
                Assert.False(bool.Parse(user["On_Work_Flag"].ToString().Trim()));
                // The Password column holds the Encryptor text, so it decrypts back to "pw".
                Assert.Equal("pw", Security.Decryptor(user["Password"].ToString()));
                // An unknown account gives an empty table rather than an exception.
                Assert.Empty(new AuthPO().GetUserByAcunt("nobody" + t.Sfx).Rows);
            }
        }

        // The recursive queries start at the user's own group and role and walk DOWN (a.Parent_Group_ID = b.Group_ID):
        // a user holds the grants of their group and role and of every group and role below them, not of those above.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PagePermissionComesFromOwnAndLowerGroupsAndRoles(bool mobile)
        {
            using (TestRows t = new TestRows())
            {
                // subGroup sits below group and subRole below role; upper is in the higher pair
                // and lower in the lower pair.
                Guid group = t.Group(), subGroup = t.Group(group), role = t.Role(), subRole = t.Role(role);
                Guid upper = t.User(group, role), lower = t.User(subGroup, subRole, "l" + t.Sfx);
                Func<Guid, string, string> page = (control, type) =>
                {
                    // A fresh Guid in each path keeps a grant from matching another test's page.
                    string path = "/" + type + Guid.NewGuid().ToString("N") + ".aspx";
                    t.Grant(t.Menu("M" + t.Sfx, null, path, mobile), control, type, mobile);
                    return path;
                };
                // toLower is granted straight to the lower user (type U), not through a group or
                // role.
                string toGroup = page(group, "G"), toSubGroup = page(subGroup, "G"), toRole = page(role, "R"), toSubRole = page(subRole, "R"), toLower = page(lower, "U");
                Func<Guid, string, DataTable> auth = (user, path) =>
                    mobile ? new AuthPO().GetMobileUserAuth(user.ToString(), path) : new AuthPO().GetUserAuth(user.ToString(), path);

                foreach (string path in new[] { toGroup, toSubGroup, toRole, toSubRole })
                {
                    // One row per page: the upper user reaches the sub-group's and sub-role's
                    // pages as well as their own.
                    DataRow row = Assert.Single(auth(upper, path).Rows.Cast<DataRow>());
                    Assert.Equal(upper, (Guid)row["ID"]);
                    Assert.Equal(path, row["Path"]);
                }
                foreach (string path in new[] { toSubGroup, toSubRole, toLower })
                {
                    Assert.Single(auth(lower, path).Rows);
                }
                foreach (string path in new[] { toGroup, toRole })
                {
                    // Grants of a higher group or role never reach a user below it.
                    Assert.Empty(auth(lower, path).Rows);
                }
                // A user's own grant never reaches the users of higher groups or roles.
                Assert.Empty(auth(upper, toLower).Rows);

                if (!mobile)
                {
                    // UserInfo reads the grant's flags from the row
                    DataRow row = auth(lower, toSubRole).Rows[0];
                    // Grant sets only New_Flag, so the other three flags come back false.
                    Assert.Equal(new object[] { true, false, false, false }, new[] { row["New_Flag"], row["Delete_Flag"], row["Modify_Flag"], row["Export_Flag"] });
                }
            }
        }
    }
}
