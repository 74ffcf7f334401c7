/*
 * Master page code-behind that, during each request's init, sets the thread culture from the
 * session or view-state language, sends anonymous users to login, sends users lacking rights on
 * the current page to the home page, logs visits for tracked users, and shows the system version.
 * The User property re-queries AuthPO on every read.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using eAIWeb.BO;
using eAIWeb.BO.PO;
using System.Globalization;
using System.Threading;

namespace eAIWeb.MasterPage
{
    public partial class MasterPage : System.Web.UI.MasterPage
    {
        #region 權限
        /// <summary>
        /// Null when nobody is logged in or GetUserAuth returns no rows for this user and path;
        /// otherwise a UserInfo built from those rows.
        /// </summary>
        private UserInfo User
        {
            get
            {
                if (Session["User"] != null)
                {
                    AuthPO authPO = new AuthPO();
                    // The app-relative path loses its tilde, e.g. "~/Sys/Login.aspx" becomes
                    // "/Sys/Login.aspx".
                    DataTable dt = authPO.GetUserAuth((string)Session["User"], Request.AppRelativeCurrentExecutionFilePath.Replace("~", ""));
                    if (dt != null && dt.Rows.Count > 0)
                        return new UserInfo(dt);
                    else
                        return null;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region Page_Init
        protected void Page_Init(object sender, EventArgs e)
        {

            // Session language takes priority over view state; with neither set, the thread keeps
            // its existing culture.
            if (Session["Language"] != null)
            {
                CultureInfo culture = new CultureInfo(Session["Language"].ToString().Trim());
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            else
            {
                if (ViewState["Language"] != null)
                {
                    CultureInfo culture = new CultureInfo(ViewState["Language"].ToString().Trim());
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
            }
            UserAuth.KeepSessionLife();
            if (Session["User"] == null)
            {
                // The requested path is kept in session under NextPage before leaving for login.
                Session["NextPage"] = Request.AppRelativeCurrentExecutionFilePath.Replace("~", "");
                Response.Redirect("~/Sys/Login.aspx");
                return;
            }
            else
            {
                AuthPO authPO = new AuthPO();
                string nodePath = Request.AppRelativeCurrentExecutionFilePath.Replace("~", "");
                // 如果不是第一頁及Session("User")是否為空
                if (nodePath != "/default.aspx" && User == null)
                {
                    nodePath = "/default.aspx";
                    Response.Redirect("~/default.aspx");
                }
                //追蹤
                if (authPO.IsTrack(Session["User"].ToString()) && !IsPostBack)
                {
                    // Runs on the first load only, not on postbacks; the logged entry looks like
                    // "/default.aspx(function path)".
                    authPO.Track(nodePath + "(" + eAIWeb.BO.PO.sysUserTrackPO.GetFunctionPath(nodePath, Thread.CurrentThread.CurrentCulture.Name) + ")");
                }
            }

            // The label shows LicenseInfo.SysVersion, and only when GetSysSet returns a non-null
            // setting.
            SysSetInfo.SysSet sysSet = SysSetInfo.GetSysSet();
            if (sysSet != null)
                lblSysVersion.Text = LicenseInfo.SysVersion;
        }
        #endregion

        #region Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        #endregion

    }/***end class***/
}/***end namespace***/
