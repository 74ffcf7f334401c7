using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Xunit;

namespace Tests
{
    /// <summary>The licence-gated screens over HTTP: without a valid licence they compile and stop where they read it.</summary>
    public class GatedScreenTests
    {
        [Fact]
        public void GatedScreensCompileAndStopAtTheLicenceRead()
        {
            foreach (Type page in new[] { typeof(eAIWeb.Sys.sysMenut), typeof(eAIWeb.Sys.sysRole), typeof(eAIWeb.Sys.sysPermissiont),
                typeof(eAIWeb.Sys.SystemSetting), typeof(eAIWeb.Mobile.PermissionM) })
            {
                // sysPermissiont's page is sysPermission.aspx; the others are named after their
                // class.
                string path = page == typeof(eAIWeb.Mobile.PermissionM) ? "/Mobile/PermissionM.aspx"
                    : "/Sys/" + (page == typeof(eAIWeb.Sys.sysPermissiont) ? "sysPermission" : page.Name) + ".aspx";
                // every control the class declares is in the markup with its type, so a null reference is no missing control
                string markup = File.ReadAllText(Site.Repo + "/src" + path);
                // Only the controls this page class declares itself, not inherited fields.
                foreach (FieldInfo field in page.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => typeof(Control).IsAssignableFrom(f.FieldType)))
                {
                    // Each field must appear in the markup with its type and ID, for example
                    // <asp:Button ID="btnSave".
                    Assert.Contains("<asp:" + field.FieldType.Name + " ID=\"" + field.Name + "\"", markup);
                }

                Browser browser = Browser.Admin();
                string html = browser.Get(path);
                // The failure ends on the error page, which shows the page's path and the message.
                Assert.StartsWith("/Sys/SysPageError.aspx", browser.Path);
                Assert.Contains("<span id=\"lblErrPage\">" + path + "</span>", html);
                // Without a valid licence, the licence read fails with a null reference.
                Assert.Contains("<span id=\"lblErrMsg\">Object reference not set to an instance of an object</span>", html);
            }
        }
    }
}
