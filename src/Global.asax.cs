/*
 * Hooks ASP.NET application and session events. At session start it records the Windows logon
 * name. On error it passes details to the error page through session. When a session ends it
 * removes that session's user from the shared Online list that KeepSessionLife fills.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using eAIWeb.BO;
using System.Collections.Generic;

namespace eAIWeb.Sys
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            // LOGON_USER is empty when the request was not authenticated by Windows.
            Session["DomainUser"] = Request.ServerVariables["LOGON_USER"];
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            // 交給錯誤頁(customErrors)顯示
            if (Context.Session != null)
            {
                // Stored only when a session exists; the message comes from the innermost
                // exception.
                Session["ErrPage"] = Request.Path;
                Session["ErrMsg"] = Server.GetLastError().GetBaseException().Message;
            }
        }

        /// <summary>
        /// Session_End is raised only for in-process session state; the list is updated under the
        /// application lock, as in KeepSessionLife.
        /// </summary>
        protected void Session_End(object sender, EventArgs e)
        {
            Application.Lock();
            List<string> Online;
            if (Application["Online"] != null)
            {
                Online = (List<string>)Application["Online"];
            }
            else
            {
                Online = new List<string>();
            }
            // 在Online裡存Session就要Remove
            if (Session["User"] != null && Online.Contains(Session["User"].ToString()))
            {
                Online.Remove(Session["User"].ToString());
            }
            Application["Online"] = Online;
            Application.UnLock();
        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
    }
}
