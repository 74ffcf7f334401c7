/*
 * Reads and updates License.xml in the site root as one flat License record. The record holds
 * title, version, mail settings, data-permission flag and key, mostly stored encrypted through
 * Security. GetLicense decrypts the fields and treats a version containing "#" as a test version
 * whose "start~end" days form the valid window. SetLicense writes back only the mail settings,
 * encrypted. IsOverTimeInterval applies the same two-clock check as in LicenseInfo.
 */
using System;
using System.Web;
using System.Xml;
using System.IO;

namespace eAIWeb.BO
{
    public class LicensePO
    {
        public class License
        {
            public string WebSystemTital;
            public string SysVersion;
            public string WebSystemMail;
            public string SystemMail;
            public string SMTP;
            public bool EnableAuth;
            public string MailUser;
            public string MailPWD;
            public bool DataPrem;
            /// <summary>
            /// Set only for test versions. Otherwise both keep DateTime.MinValue, and
            /// IsOverTimeInterval then returns true because DateTime.Now is later than EndTime.
            /// </summary>
            public DateTime StartTime;
            public DateTime EndTime;
            public bool IsTestVersion;
            public string Key;

            /// <summary>
            /// 判斷DB時間與伺服器時間是否超過版本所授權的時間區間
            /// </summary>
            /// <returns>true 超過時間 false 未超過時間</returns>
            public bool IsOverTimeInterval()
            {
                DBAccess db = new DBAccess();

                DateTime dbDateTime = db.GetServerDateTime();

                // Both the web server's and the database's clock must lie inside the inclusive
                // window.
                if (DateTime.Now >= StartTime && DateTime.Now <= EndTime
                        && dbDateTime >= StartTime && dbDateTime <= EndTime)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public static readonly string Key = "11111222225555";
        public static readonly string Version = "V1.0";

        /// <summary>
        /// 更新 License.xml 郵件設定
        /// </summary>
        public static void SetLicense(License license)
        {
            // A missing file throws here, whereas GetLicense returns null in that case.
            if (File.Exists(HttpContext.Current.Server.MapPath("~/License.xml")))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(HttpContext.Current.Server.MapPath("~/License.xml"));

                // Each node must already exist under /License/Mail. A missing node makes the
                // assignment throw before anything is saved.
                xmlDoc.SelectSingleNode("/License/Mail/WebSystemMail").InnerText = Security.Encryptor(license.WebSystemMail);
                xmlDoc.SelectSingleNode("/License/Mail/SystemMail").InnerText = Security.Encryptor(license.SystemMail);
                xmlDoc.SelectSingleNode("/License/Mail/SMTP").InnerText = Security.Encryptor(license.SMTP);
                // The flag is stored as "1" or "0" before encryption, matching the == "1" test in
                // GetLicense.
                xmlDoc.SelectSingleNode("/License/Mail/EnableAuth").InnerText = Security.Encryptor(license.EnableAuth ? "1" : "0");
                xmlDoc.SelectSingleNode("/License/Mail/MailUser").InnerText = Security.Encryptor(license.MailUser);
                xmlDoc.SelectSingleNode("/License/Mail/MailPWD").InnerText = Security.Encryptor(license.MailPWD);
                
                // Saves over the same file. Every node other than the six mail values keeps its
                // loaded content.
                xmlDoc.Save(HttpContext.Current.Server.MapPath("~/License.xml"));
            }
            else
            {
                throw new Exception("License.xml不存在");
            }
        }


        /// <summary>
        /// 取得 License 資料
        /// </summary>
        public static License GetLicense()
        {
            // Stays null when License.xml does not exist.
            License license = null;

            if (File.Exists(HttpContext.Current.Server.MapPath("~/License.xml")))
            {
                license= new License();

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(HttpContext.Current.Server.MapPath("~/License.xml"));

                // The title is read as plain text, while the other fields below are decrypted.
                license.WebSystemTital = xmlDoc.SelectSingleNode("/License/WebSystemTital").InnerText;
                string sysVersion = Security.Decryptor(xmlDoc.SelectSingleNode("/License/SysVersion").InnerText);

                // A decrypted value "X#A~B" gives SysVersion "X", IsTestVersion true, StartTime A
                // at 00:00:00 and EndTime B at 23:59:59. Without "#", the whole string is the
                // version.
                if (sysVersion.IndexOf("#") >= 0)
                {
                    license.IsTestVersion = true;
                    license.SysVersion = sysVersion.Substring(0, sysVersion.IndexOf("#"));
                    // The part after "#" must contain "~". Without it, Split yields one element
                    // and reading dayString[1] throws.
                    string[] dayString = sysVersion.Substring(sysVersion.IndexOf("#") + 1).Split('~');
                    license.StartTime = DateTime.Parse(dayString[0] + " 00:00:00");
                    license.EndTime = DateTime.Parse(dayString[1] + " 23:59:59");

                    if (license.StartTime > license.EndTime)
                    {
                        throw new Exception("License.xml版本時間起始時間不可大於結束時間");
                    }
                }
                else
                {
                    license.IsTestVersion = false;
                    license.SysVersion = sysVersion;
                }

                license.WebSystemMail = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Mail/WebSystemMail").InnerText);
                license.SystemMail = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Mail/SystemMail").InnerText);
                license.SMTP = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Mail/SMTP").InnerText);
                license.EnableAuth = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Mail/EnableAuth").InnerText) == "1";
                license.MailUser = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Mail/MailUser").InnerText);
                license.MailPWD = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Mail/MailPWD").InnerText);
                // Data permission is on only when the decrypted text equals the fixed marker
                // string.
                license.DataPrem = Security.Decryptor(xmlDoc.SelectSingleNode("/License/DataPrem").InnerText) == "eAIDataPrem";
                license.Key = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Key").InnerText);
            }

            return license;
        }
    }
}
