/*
 * Base page for mobile screens. It sets the UI culture on each request and exposes the signed-in
 * user's rights for the current page. The language comes from Session, then ViewState, then the
 * current thread's culture. User asks AuthPO for rows matching Session["User"] and the page path,
 * and returns null when no one is signed in or no rows come back.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using eAIWeb.BO.PO;

namespace eAIWeb.BO
{
    public class MobileBasePage : Page
    {
        protected override void InitializeCulture()
        {
            if (Session["Language"] != null)
            {
                this.Page.UICulture = Session["Language"].ToString().Trim();
                this.ViewState["Language"] = Session["Language"].ToString().Trim();
            }
            else
            {
                if (this.ViewState["Language"] != null)
                {
                    this.Page.UICulture = this.ViewState["Language"].ToString().Trim();
                }
                else
                {
                    this.Page.UICulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                }
            }
        } 

        public MUserInfo User
        {
            get
            {
                if (Session["User"] != null)
                {
                    // The path loses its "~", so "~/m/List.aspx" becomes "/m/List.aspx". The query
                    // runs again on every read of User.
                    DataTable dt = (new AuthPO()).GetMobileUserAuth((string)Session["User"], Request.AppRelativeCurrentExecutionFilePath.Replace("~",""));

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return new MUserInfo(dt);
                    }
                }

                return null;
            }
        
        }

    }

}
