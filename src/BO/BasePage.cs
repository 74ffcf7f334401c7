/*
 * Gives pages a shared base class. It picks the UI culture for each request and exposes the
 * signed-in user, loaded with the permissions tied to the page being served.
 */
using eAIWeb.BO.PO;
using System;
using System.Web;
using System.Web.UI;
using System.Threading;

namespace eAIWeb.BO
{
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// The culture comes from the session first, then view state, then the current thread's
        /// culture. Copying the session value into view state lets later postbacks of the same page
        /// keep the choice if the session entry is missing.
        /// </summary>
        protected override void InitializeCulture()
        {
            if (Session["Language"] != null)
            {
                this.Page.UICulture = Session["Language"].ToString().Trim();
                this.ViewState["Language"] = Session["Language"].ToString().Trim();
            }
            else if (this.ViewState["Language"] != null)
            {
                this.Page.UICulture = this.ViewState["Language"].ToString().Trim();
            }
            else
            {
                this.Page.UICulture = (Thread.CurrentThread.CurrentCulture.Name);
            }
        }
        /// <summary>
        /// 返回当前会话的用户信息
        /// </summary>
        public UserInfo User
        {
            get
            {
                if (Session["User"] != null)
                {
                    AuthPO AuthPO = new AuthPO();
                    // Each read of User runs a new query. The app-relative path loses its "~", so
                    // "~/Sys/User.aspx" is looked up as "/Sys/User.aspx". The result is null when
                    // no user is in session or no rows match.
                    System.Data.DataTable dt = AuthPO.GetUserAuth((string)Session["User"], Request.AppRelativeCurrentExecutionFilePath.Replace("~", ""));
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return new UserInfo(dt);
                    }
                }
                return null;
            }
        }
    }
}
