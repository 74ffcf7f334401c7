/*
 * Persists mail and directory settings in SysSet.xml at the web application root. Each value is
 * stored encrypted with Security.Encryptor and read back with Security.Decryptor. SetSysSet loads
 * the file or starts a new document, creates any missing element path through the private
 * SelectSingleNode helper, writes all nine values and saves. GetSysSet reads the same paths and
 * substitutes an empty string or false for any missing element. If reading fails, it replaces the
 * file with an empty SysSet root and returns the fields read before the failure, the rest keeping
 * their defaults. Both methods need a current HttpContext to resolve the path.
 */
using System;
using System.Xml;
using System.Web;

namespace eAIWeb.BO
{
    public class SysSetInfo
    {
        /// <summary>
        /// Plain value holder; its defaults of empty strings and false are what GetSysSet returns
        /// for absent settings.
        /// </summary>
        public class SysSet
        {
            public string WebSystemMail = "";
            public string SystemMail = "";
            public string SMTP = "";
            public bool EnableAuth = false;
            public string MailUser = "";
            public string MailPWD = "";

            public string ADDomain = "";
            public string ADAccount = "";
            public string ADPWD = "";
        }

        #region ToXml & From Xml

        public static void SetSysSet(SysSet sysSet)
        {
            System.Xml.XmlDocument xmlDoc = new XmlDocument();


            if (!System.IO.File.Exists(HttpContext.Current.Server.MapPath("~/SysSet.xml")))
            {
                // A new document starts with only a declaration; the helper then creates the
                // SysSet root on the first write.
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
            }
            else
            {
                xmlDoc.Load(HttpContext.Current.Server.MapPath("~/SysSet.xml"));
            }

            SelectSingleNode(xmlDoc, "/SysSet/Mail/WebSystemMail").InnerText = Security.Encryptor(sysSet.WebSystemMail);
            SelectSingleNode(xmlDoc, "/SysSet/Mail/SystemMail").InnerText = Security.Encryptor(sysSet.SystemMail);
            SelectSingleNode(xmlDoc, "/SysSet/Mail/SMTP").InnerText = Security.Encryptor(sysSet.SMTP);
            // The flag is stored as "1" or "0" before encryption; GetSysSet treats only a
            // decrypted "1" as true.
            SelectSingleNode(xmlDoc, "/SysSet/Mail/EnableAuth").InnerText = Security.Encryptor(sysSet.EnableAuth ? "1" : "0");
            SelectSingleNode(xmlDoc, "/SysSet/Mail/MailUser").InnerText = Security.Encryptor(sysSet.MailUser);
            SelectSingleNode(xmlDoc, "/SysSet/Mail/MailPWD").InnerText = Security.Encryptor(sysSet.MailPWD);
            SelectSingleNode(xmlDoc, "/SysSet/AD/Domain").InnerText = Security.Encryptor(sysSet.ADDomain);
            SelectSingleNode(xmlDoc, "/SysSet/AD/Account").InnerText = Security.Encryptor(sysSet.ADAccount);
            SelectSingleNode(xmlDoc, "/SysSet/AD/PWD").InnerText = Security.Encryptor(sysSet.ADPWD);

            // The whole loaded document is saved back, so nodes outside the nine written paths
            // survive the rewrite.
            xmlDoc.Save(HttpContext.Current.Server.MapPath("~/SysSet.xml"));
        }
        public static SysSet GetSysSet()
        {
            SysSet sysSetInfo = new SysSet();
            try
            {
                // With no file present, every field keeps its default and nothing is written.
                if (System.IO.File.Exists(HttpContext.Current.Server.MapPath("~/SysSet.xml")))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(HttpContext.Current.Server.MapPath("~/SysSet.xml"));
                    sysSetInfo.WebSystemMail = (xmlDoc.SelectSingleNode("/SysSet/Mail/WebSystemMail") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/Mail/WebSystemMail").InnerText));
                    sysSetInfo.SystemMail = (xmlDoc.SelectSingleNode("/SysSet/Mail/SystemMail") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/Mail/SystemMail").InnerText));
                    sysSetInfo.SMTP = (xmlDoc.SelectSingleNode("/SysSet/Mail/SMTP") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/Mail/SMTP").InnerText));
                    // Any decrypted text other than "1", including "true", reads as false.
                    sysSetInfo.EnableAuth = (xmlDoc.SelectSingleNode("/SysSet/Mail/EnableAuth") == null ? false : (Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/Mail/EnableAuth").InnerText) == "1" ? true : false));
                    sysSetInfo.MailUser = (xmlDoc.SelectSingleNode("/SysSet/Mail/MailUser") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/Mail/MailUser").InnerText));
                    sysSetInfo.MailPWD = (xmlDoc.SelectSingleNode("/SysSet/Mail/MailPWD") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/Mail/MailPWD").InnerText));

                    sysSetInfo.ADDomain = (xmlDoc.SelectSingleNode("/SysSet/AD/Domain") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/AD/Domain").InnerText));
                    sysSetInfo.ADAccount = (xmlDoc.SelectSingleNode("/SysSet/AD/Account") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/AD/Account").InnerText));
                    sysSetInfo.ADPWD = (xmlDoc.SelectSingleNode("/SysSet/AD/PWD") == null ? "" : Security.Decryptor(xmlDoc.SelectSingleNode("/SysSet/AD/PWD").InnerText));
                }
            }
            catch
            {
                //檔案異常即重建

                System.IO.File.Delete(HttpContext.Current.Server.MapPath("~/SysSet.xml"));
                // Any exception in the try block, such as one from loading a malformed file, lands
                // here; the rebuilt file drops all stored settings.
                System.Xml.XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
                xmlDoc.AppendChild(xmlDoc.CreateElement("SysSet"));
                xmlDoc.Save(HttpContext.Current.Server.MapPath("~/SysSet.xml"));
            }
            return sysSetInfo;
        }
        #endregion

        #region 節點路徑自動新增

        // 選取 或 建立 Node
        private static XmlNode SelectSingleNode(System.Xml.XmlDocument xmlDoc, string selectNode)
        {
            // Returns the node at an absolute path, first creating every missing element along it.
            // Only simple element paths without predicates or attributes work, since each segment
            // becomes an element name.
            if (xmlDoc.SelectSingleNode(selectNode) == null)
            {
                // "/SysSet/Mail/SMTP" splits into "", "SysSet", "Mail", "SMTP"; the leading empty
                // segment yields the prefix "/", which matches the document itself.
                string[] nodeArray = selectNode.Split('/');
                string parentNode = "";
                string newChildNode = "";
                foreach (string noderow in nodeArray)
                {
                    newChildNode = parentNode;
                    // Prefixes grow as "/", "//SysSet", "//SysSet/Mail", "//SysSet/Mail/SMTP"; the
                    // doubled slash turns each into a descendant search, which still finds the
                    // elements this helper created.
                    parentNode = string.Format("{0}/{1}", parentNode, noderow);
                    if (xmlDoc.SelectSingleNode(parentNode) == null)
                    {
                        if (newChildNode == "")
                        {
                            xmlDoc.AppendChild(xmlDoc.CreateElement(parentNode));
                        }
                        else//沒有找到建立的路徑就建立
                        {
                            // A missing segment is appended under the node matched by the previous
                            // prefix, so each parent exists before its child is added.
                            xmlDoc.SelectSingleNode(newChildNode).AppendChild(xmlDoc.CreateElement(noderow));
                        }
                    }
                }
            }
            return xmlDoc.SelectSingleNode(selectNode);
        }
        #endregion
    }
}
