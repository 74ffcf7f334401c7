using System;
using System.IO;
using System.Linq;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>AD.cs against the directory stand-in (stubs/ldap: slapd on 127.0.0.1:389).</summary>
    public class DirectoryTests : IDisposable
    {
        const string Domain = "127.0.0.1", Bind = "cn=ADAdmin,dc=eai,dc=local", Pwd = "ADAdmin#1";

        public DirectoryTests() { Site.Context("Sys/SystemSetting.aspx"); }

        public void Dispose()
        {
            File.Delete(Path.Combine(Site.AppDir, "SysSet.xml"));
            HttpContext.Current = null;
        }

        static object CreateDS(string pwd, out string err)
        {
            SysSetInfo.SetSysSet(new SysSetInfo.SysSet { ADDomain = Domain, ADAccount = Bind, ADPWD = pwd });
            // err is reset before the call, so the tests can tell success (it comes back empty)
            // from failure (it comes back non-empty).
            err = null;
            return AD.CreateDS(ref err);
        }

        // SystemSetting's AD test button
        [Fact]
        public void ConnectTestBindsOnlyWithTheRightPassword()
        {
            Assert.True(AD.ConnectTest(Domain, Bind, Pwd));
            Assert.False(AD.ConnectTest(Domain, Bind, "wrong"));
        }

        [Fact]
        public void SearcherFromTheSettingsFindsAndListsTheDomainAccounts()
        {
            string err;
            object ds = CreateDS(Pwd, out err);
            Assert.Equal("", err);
            Assert.Equal("127", AD.GetDomain());
            Assert.True(AD.IsExist(ds, @"127\user1"));
            Assert.False(AD.IsExist(ds, @"127\nobody"));
            Assert.False(AD.IsExist(ds, "user1"));
            // the typed name is matched as it is, not as a pattern
            Assert.False(AD.IsExist(ds, @"127\user*"));
            Assert.Equal(new[] { "admin", "user1", "user2" }, AD.GetAccounts(ds).OrderBy(a => a));
        }

        [Fact]
        public void CreateDSWithAWrongPasswordGivesNoSearcherAndTheError()
        {
            string err;
            Assert.Null(CreateDS("wrong", out err));
            Assert.NotEqual("", err);
        }
    }
}
