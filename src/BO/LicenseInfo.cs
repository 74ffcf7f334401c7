/*
 * Reads License.xml from the site root and turns its decrypted key into a License describing which
 * features are on and the valid time window. A key listed in Key gives an unlimited licence. A key
 * listed in LimitKey gives a limited one, whose window comes from the paired "start~end" text.
 * IsOverTimeInterval then checks both the web server clock and the database clock, through
 * DBAccess, against that window.
 */
using System;
using System.Web;
using System.Xml;
using System.IO;

namespace eAIWeb.BO
{
    /// <summary>
    /// System License 讀取&更新
    /// </summary>
    public class LicenseInfo
    {
        public class License
        {
            public string Key;
            public string WebSystemTital;
            public bool DataPerm;
            public bool Group;
            public bool IsLimitVersion;
            public DateTime StartTime;
            public DateTime EndTime;

            /// <summary>
            /// 判斷DB時間與伺服器時間是否超過版本所授權的時間區間
            /// </summary>
            /// <returns>true 超過時間 false 未超過時間</returns>
            public bool IsOverTimeInterval()
            {
                // Both clocks must fall inside the window. If either the web server's or the
                // database's clock is outside it, the result is true.
                DBAccess db = new DBAccess();

                DateTime dbDateTime = db.GetServerDateTime();

                // Both ends of the window are inclusive.
                if (DateTime.Now >= StartTime && DateTime.Now <= EndTime
                        && dbDateTime >= StartTime && dbDateTime <= EndTime  )
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public static readonly string SysVersion = "V4.001 Build:140320";

        /// <summary>
        /// A decrypted key must match one of these exactly, including case, to get an unlimited
        /// licence.
        /// </summary>
        private static readonly string[] Key = new string[3] {  
                                                                "eAIOfficialversion",
                                                                "fastOfficialversion" ,
                                                                "EMOOfficialversion"
                                                              };

        /// <summary>
        /// Each row pairs a limited key with "start~end" day text. The days are parsed as the first
        /// day at 00:00:00 through the last day at 23:59:59.
        /// </summary>
        private static readonly string[,] LimitKey = new string[3, 2] {  
                                                                         {"eaitry","2013-05-01~2015-12-12"} ,
                                                                         {"emotry","2013-05-01~2015-12-12"},
                                                                         {"fasttry","2013-05-01~2015-12-12"} 
                                                                      };

        /// <summary>
        /// 取得 LicenseInfo 
        /// </summary>
        /// <returns>LicenseInfo / Exception 資訊有誤</returns>
        public static License GetLicense()
        {
            // A missing file, or a key that matches neither list, returns null rather than
            // throwing.
            if (File.Exists(HttpContext.Current.Server.MapPath("~/License.xml")))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null XmlResolver stops the loader from fetching external DTDs or entities
                // referenced by the file.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(HttpContext.Current.Server.MapPath("~/License.xml"));

                // SelectSingleNode returns null when there is no Key node, and reading InnerText
                // then throws.
                string key = Security.Decryptor(xmlDoc.SelectSingleNode("/License/Key").InnerText);

                foreach (string t in Key)
                {
                    if (key == t)
                    {
                        License license = new License();

                        SetLicense(ref license,key,false,xmlDoc);

                        // Unlimited keys get a fixed, very wide window instead of a separate flag,
                        // so IsOverTimeInterval needs no special case.
                        license.StartTime = DateTime.Parse("2000-01-01 00:00:00");
                        license.EndTime = DateTime.Parse("9999-12-31 23:59:59");

                        return license;
                    }
                }

                for (int i = 0; i < LimitKey.GetLength(0); i++)
                {
                    if (key == LimitKey[i,0])
                    {
                        License license = new License();

                        SetLicense(ref license, key, true, xmlDoc);

                        // A pair "X~Y" gives StartTime X at 00:00:00 and EndTime Y at 23:59:59.
                        string[] keyTime = LimitKey[i,1].Split('~');

                        license.StartTime = DateTime.Parse(keyTime[0] + " 00:00:00");
                        license.EndTime = DateTime.Parse(keyTime[1] + " 23:59:59");

                        // A reversed window is rejected with an exception instead of producing a
                        // licence.
                        if (license.StartTime > license.EndTime)
                        {
                            throw new Exception("LicenseKey不合法");
                        }

                        return license;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Missing optional nodes fall back to defaults: an empty title, and false for DataPerm and
        /// Group. When those nodes are present, their flags are true only if the decrypted text
        /// equals the fixed marker string.
        /// </summary>
        private static void SetLicense(ref License lin, string key, bool IsLimitVersion, XmlDocument xmlDoc)
        {
            lin.Key = key;
            lin.IsLimitVersion = IsLimitVersion;
            lin.WebSystemTital = xmlDoc.SelectSingleNode("/License/WebSystemTital") == null ? "" : xmlDoc.SelectSingleNode("/License/WebSystemTital").InnerText;
            lin.DataPerm = xmlDoc.SelectSingleNode("/License/DataPerm") == null ? false : Security.Decryptor(xmlDoc.SelectSingleNode("/License/DataPerm").InnerText) == "eAIDataPerm";
            lin.Group = xmlDoc.SelectSingleNode("/License/Group") == null ? false : Security.Decryptor(xmlDoc.SelectSingleNode("/License/Group").InnerText) == "eAIGroup";
        }
    }
}
