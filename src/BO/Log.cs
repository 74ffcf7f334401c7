/*
 * Records messages in three ways. WriteEntry appends a timestamped line to a per-day text file
 * under ~/Log/yyyy/MM. LogtoDB queues a NotifyQueue row addressed to the SystemMail app setting.
 * LogtoMail sends an HTML mail using the SMTP settings from SysSetInfo. WriteEntry and LogtoDB
 * read HttpContext.Current, so they need a running web request, and DBAccess calls WriteEntry
 * before rethrowing each error.
 */
using System;
using System.Web;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace eAIWeb.BO
{
    public class Log
    {
        /// <summary>
        /// Static, so one lock serialises appends to the daily files across all requests in the
        /// process.
        /// </summary>
        private static readonly object logLock = new object();

        /// <summary>
        /// 寫log
        /// </summary>
        public static void WriteEntry(string msg)
        {
           
                   string sDateTime;
                   DateTime theTime = DateTime.Now;
                   // The "yyyyMMdd" text supplies the year folder (first four characters), the
                   // month folder (next two) and the file name yyyyMMdd.txt.
                   sDateTime = theTime.ToString("yyyyMMdd");
                                                                                  
                   // The year and month folders are created the first time something is logged in
                   // a new year or month.
                   if (!(Directory.Exists(HttpContext.Current.Server.MapPath(string.Format("~/Log/{0}", sDateTime.Substring(0,4))))))
                   {
                       Directory.CreateDirectory(HttpContext.Current.Server.MapPath(string.Format("~/Log/{0}", sDateTime.Substring(0, 4))));
                   }

                   if (!(Directory.Exists(HttpContext.Current.Server.MapPath(string.Format("~/Log/{0}/{1}", sDateTime.Substring(0, 4), sDateTime.Substring(4, 2))))))
                   {
                       Directory.CreateDirectory(HttpContext.Current.Server.MapPath(string.Format("~/Log/{0}/{1}", sDateTime.Substring(0, 4), sDateTime.Substring(4, 2))));
                   }
                                        
                    // Each line starts with a millisecond timestamp and the session account.
                    // "Other_Error" takes the account's place when there is no session or no
                    // account in it.
                    if (HttpContext.Current.Session != null && HttpContext.Current.Session["Acunt"] != null)
                    {
                        msg = string.Format("{0} {1} {2}",DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"), HttpContext.Current.Session["Acunt"], msg);
                    }
                    else
                    {
                        msg = string.Format("{0} {1} {2}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"), "Other_Error", msg);
                    }

                   // Only the append is locked. The folder steps run outside the lock, and
                   // CreateDirectory does nothing when the folder already exists.
                   lock (logLock)
                   {
                       File.AppendAllText(HttpContext.Current.Server.MapPath(string.Format("~/Log/{0}/{1}/{2}.txt",sDateTime.Substring(0, 4), sDateTime.Substring(4, 2), sDateTime)), msg + Environment.NewLine);
                   }
               
        }

        public static int LogtoDB(string Subject, string Content1)
        {
            string strSQL = @"INSERT INTO NotifyQueue
                           (ID,ref,MailTo,Subject,Content1)
                           VALUES (@ID,@ref,@MailTo,@Subject,@Content1)";

            DBAccess dbAccess = new DBAccess();

            // A new GUID is the row key for every entry.
            dbAccess.AddParameter("@ID", Guid.NewGuid());

            // The recipient comes from the SystemMail app setting, and is an empty string when
            // that setting is absent. LogtoMail instead takes it from SysSetInfo.
            dbAccess.AddParameter("@MailTo", DBAccess.GetConfigValue("SystemMail"));
            dbAccess.AddParameter("@Subject", Subject);
            dbAccess.AddParameter("@Content1", Content1);
            
            // ref holds the trimmed session account, or a single space when none is set.
            if (HttpContext.Current.Session["Acunt"] == null)
            {
                dbAccess.AddParameter("@ref", " ");
            }
            else
            {
                dbAccess.AddParameter("@ref",HttpContext.Current.Session["Acunt"].ToString().Trim());
            }

            // Uses its own DBAccess, so the row is written outside any transaction the caller has
            // open and is kept even if that transaction rolls back.
            return dbAccess.ExecuteNonQuery(strSQL);
        }       

        public static void LogtoMail(string Subject, string Content1)
        {
            SysSetInfo.SysSet set = SysSetInfo.GetSysSet();

            string sWebSystemMail = set.WebSystemMail;
            string sSystemMail = set.SystemMail;
            string sSMTP = set.SMTP;
            string sMailUser = set.MailUser;
            string sMailPWD = set.MailPWD;
            bool bEnableAuth = set.EnableAuth;

            try
            {
                using (MailMessage MyMail = new MailMessage(sWebSystemMail, sSystemMail, Subject, Content1))
                using (SmtpClient MySmtp = new SmtpClient(sSMTP))
                {
                    // Content1 is sent as HTML, so any markup in it is rendered by the mail
                    // client.
                    MyMail.IsBodyHtml = true;
                    MyMail.Subject = Subject;
                    MyMail.Body = Content1;

                    // Credentials are attached only when EnableAuth is set. Otherwise the mail is
                    // sent without authentication.
                    if (bEnableAuth)
                    {
                        MySmtp.Credentials = new NetworkCredential(sMailUser, sMailPWD);
                    }

                    MySmtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                    // Port 25 is fixed here and not taken from the settings.
                    MySmtp.Port = 25;
                    MySmtp.Send(MyMail);
                }
            }
            catch (Exception ex)
            {
                // The failure is written to the log file and then rethrown to the caller.
                WriteEntry(ex.Message);
                throw ex;
            }
        }
    }
}
