/*
 * Keeps a login alive through an encrypted cookie. SetCookie packs the client IP, account and
 * password into a small XML document, encrypts it with Security.Encryptor and sends it as the
 * LoginInfo cookie. GetCookie decrypts and parses it back into a three-element array.
 * KeepSessionLife uses that array to rebuild an expired session. It does so only when the stored
 * IP matches the current one and the account's row from AuthPO shows an active user with the same
 * password. It then records the user in the application-wide Online list and in session.
 */
using System;
using System.Xml;
using System.Web;
using eAIWeb.BO.PO;
using System.Collections.Generic;
using System.Data;

namespace eAIWeb.BO
{
    public class UserAuth
    {

        /// <summary>
        /// 取得登入位置IP？
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP()
        {
            string ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString();
            // The forwarded header replaces REMOTE_ADDR only for local requests that carry both
            // Via and X-Forwarded-For; the header value is returned whole, so a chain of proxies
            // yields a comma-separated list.
            if (HttpContext.Current.Request.IsLocal && !String.IsNullOrEmpty(HttpContext.Current.Request.ServerVariables["HTTP_VIA"]) && !String.IsNullOrEmpty(HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"]))
            {
                ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
            }
            return ip;
        }


        /// <summary>
        /// 紀錄身分
        /// </summary>
        /// <param name="account"></param>
        public static void SetCookie(string account, string pw)
        {
            XmlDocument d = new XmlDocument();
            XmlElement xe = d.CreateElement("UserInfo");

            XmlElement xe1 = d.CreateElement("IP");
            xe1.InnerText = GetClientIP();
            xe.AppendChild(xe1);

            xe1 = d.CreateElement("Account");
            xe1.InnerText = account;
            xe.AppendChild(xe1);

            xe1 = d.CreateElement("PW");
            xe1.InnerText = pw;
            xe.AppendChild(xe1);

            HttpCookie cookie = new HttpCookie("LoginInfo");
            cookie.Value = Security.Encryptor(xe.OuterXml);
            cookie.HttpOnly = true;
            // The cookie is marked Secure only when issued over HTTPS; with no expiry set, it
            // lasts only for the browser session.
            cookie.Secure = HttpContext.Current.Request.IsSecureConnection;
            HttpContext.Current.Response.Cookies.Add(cookie);
        }

        public static string[] GetCookie()
        {
            if (HttpContext.Current.Request.Cookies["LoginInfo"] != null)
            {
                String cookieVal = Security.Decryptor(HttpContext.Current.Request.Cookies["LoginInfo"].Value);
                if (!String.IsNullOrEmpty(cookieVal.Trim()))
                {
                    try
                    {
                        // Index 0 holds the IP, 1 the account and 2 the password, matching the
                        // element order SetCookie writes.
                        String[] userInfo = new String[3];
                        XmlDocument d = new XmlDocument();
                        // With no resolver set, the parser fetches no external DTDs or entities.
                        d.XmlResolver = null;
                        d.LoadXml(cookieVal);
                        userInfo[0] = d.SelectSingleNode("/UserInfo/IP").InnerText;
                        userInfo[1] = d.SelectSingleNode("/UserInfo/Account").InnerText;
                        userInfo[2] = d.SelectSingleNode("/UserInfo/PW").InnerText;
                        return userInfo;
                    }
                    catch
                    {
                        // Malformed XML or a missing element, where SelectSingleNode returns null,
                        // ends here as null rather than as an exception.
                        return null;
                    }
                }
                return null;
            }
            return null;
        }

        public static void KeepSessionLife()
        {
            if (HttpContext.Current.Session["User"] == null)
            {
                String[] userInfo = GetCookie();
                // A cookie issued from a different address is ignored, and the session stays
                // empty.
                if (userInfo != null && userInfo[0] == GetClientIP())
                {
                    AuthPO po = new AuthPO();
                    DataTable dt = po.GetUserByAcunt(userInfo[1]);
                    // On_Work_Flag text must parse as a boolean such as "True", or bool.Parse
                    // throws; the stored password is compared as text against the cookie value.
                    if (dt.Rows.Count > 0 && bool.Parse(dt.Rows[0]["On_Work_Flag"].ToString().Trim()) && dt.Rows[0]["Password"].ToString() == userInfo[2])
                    {
                        //紀錄在線狀態 使用者清單
                        HttpContext.Current.Application.Lock();
                        // The application lock keeps concurrent requests and Session_End from
                        // updating the shared list at the same time.
                        List<string> Online;
                        if (HttpContext.Current.Application["Online"] != null)
                        {
                            Online = (List<string>)HttpContext.Current.Application["Online"];
                        }
                        else
                        {
                            Online = new List<string>();
                        }
                        // The list holds each user ID at most once.
                        if (!Online.Contains(dt.Rows[0]["ID"].ToString()))
                        {
                            Online.Add(dt.Rows[0]["ID"].ToString());
                        }
                        HttpContext.Current.Application["Online"] = Online;
                        HttpContext.Current.Application.UnLock();

                        //紀錄Session
                        HttpContext.Current.Session["User"] = dt.Rows[0]["ID"].ToString();
                        HttpContext.Current.Session["Acunt"] = dt.Rows[0]["Acunt"].ToString();
                    }
                }
            }
        }

    }
}
