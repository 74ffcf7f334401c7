/*
 * Tests check that LicensePO reads a License.xml written through Security.Encryptor, splits a
 * trial period out of the version, refuses a period that ends before it starts, and rewrites only
 * the mail settings. The constructor sets up a request for the settings page. Each test writes its
 * own file, and Dispose deletes it and clears HttpContext.Current. LicenseInfo.GetLicense
 * returning null shows that parsing succeeds even though the key check fails.
 */
using System;
using System.IO;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LicensePO reads and updates a License.xml without judging its key. The files written here (in the test
    /// host's temp dir, never src/) carry no valid key: LicenseInfo, the licence check, still refuses them.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        static readonly string File_ = Path.Combine(Site.AppDir, "License.xml");

        public LicenseTests() { Site.Context("Sys/SystemSetting.aspx"); }

        public void Dispose()
        {
            File.Delete(File_);
            HttpContext.Current = null;
        }

        /// <summary>
        /// Every element except WebSystemTital goes through the encryptor, so a correct read proves
        /// GetLicense decrypts each field.
        /// </summary>
        static void Write(string sysVersion, string dataPrem)
        {
            Func<string, string> e = Security.Encryptor;
            File.WriteAllText(File_, "<License><WebSystemTital>eAI Test</WebSystemTital><SysVersion>" + e(sysVersion) + "</SysVersion>"
                + "<Mail><WebSystemMail>" + e("web@localhost") + "</WebSystemMail><SystemMail>" + e("admin@localhost") + "</SystemMail>"
                + "<SMTP>" + e("127.0.0.1") + "</SMTP><EnableAuth>" + e("1") + "</EnableAuth><MailUser>" + e("mailer") + "</MailUser>"
                + "<MailPWD>" + e("secret") + "</MailPWD></Mail><DataPrem>" + e(dataPrem) + "</DataPrem><Key>" + e("no valid key") + "</Key></License>");
        }

        [Fact]
        public void GetLicenseReadsTheFile()
        {
            Write("V1.0", "eAIDataPrem");
            LicensePO.License l = LicensePO.GetLicense();
            // Comparing two arrays reports every field in one failure. The encrypted "1" comes
            // back as EnableAuth true, and "eAIDataPrem" as DataPrem true.
            Assert.Equal(new object[] { "eAI Test", "V1.0", false, "web@localhost", "admin@localhost", "127.0.0.1", true, "mailer", "secret", true, "no valid key" },
                new object[] { l.WebSystemTital, l.SysVersion, l.IsTestVersion, l.WebSystemMail, l.SystemMail, l.SMTP, l.EnableAuth, l.MailUser, l.MailPWD, l.DataPrem, l.Key });
            Assert.Null(LicenseInfo.GetLicense());
        }

        [Fact]
        public void TrialVersionCarriesItsPeriodWhichMustNotEndBeforeItStarts()
        {
            // A version of the form "version#start~end" marks a trial. The part before '#' becomes
            // SysVersion, the start becomes midnight of its day, and the end becomes the last
            // second of its day.
            Write("V1.0#2024-02-01~2024-03-31", "other");
            LicensePO.License l = LicensePO.GetLicense();
            Assert.True(l.IsTestVersion);
            Assert.Equal("V1.0", l.SysVersion);
            Assert.Equal(new DateTime(2024, 2, 1, 0, 0, 0), l.StartTime);
            Assert.Equal(new DateTime(2024, 3, 31, 23, 59, 59), l.EndTime);
            Assert.False(l.DataPrem);

            // With the start later than the end, GetLicense throws a plain Exception with this
            // message.
            Write("V1.0#2024-04-01~2024-03-31", "eAIDataPrem");
            Assert.Equal("License.xml版本時間起始時間不可大於結束時間", Assert.Throws<Exception>(() => LicensePO.GetLicense()).Message);
        }

        [Fact]
        public void SetLicenseStoresTheMailSettingsEncrypted()
        {
            Write("V1.0", "eAIDataPrem");
            // Only mail fields are set. The reread title, version and key show that the rest of
            // the file is kept.
            LicensePO.SetLicense(new LicensePO.License { WebSystemMail = "site@example.com", SystemMail = "ops@example.com", SMTP = "mail.example.com", EnableAuth = false, MailUser = "u2", MailPWD = "p2" });
            LicensePO.License l = LicensePO.GetLicense();
            Assert.Equal(new object[] { "site@example.com", "ops@example.com", "mail.example.com", false, "u2", "p2", "eAI Test", "V1.0", "no valid key" },
                new object[] { l.WebSystemMail, l.SystemMail, l.SMTP, l.EnableAuth, l.MailUser, l.MailPWD, l.WebSystemTital, l.SysVersion, l.Key });
            Assert.DoesNotContain("example.com", File.ReadAllText(File_));
            Assert.Null(LicenseInfo.GetLicense());
        }

        [Fact]
        public void WithoutAFileGetLicenseGivesNullAndSetLicenseThrows()
        {
            // With no file, reading gives null but writing throws.
            File.Delete(File_);
            Assert.Null(LicensePO.GetLicense());
            Assert.Equal("License.xml不存在", Assert.Throws<Exception>(() => LicensePO.SetLicense(new LicensePO.License())).Message);
        }
    }
}
