/*
 * Shows the failing page name and error message taken from Session["ErrPage"] and
 * Session["ErrMsg"], in the session language or else the thread's current culture. Its button
 * emails a report built from these labels and the signed-in account, then shows a confirmation
 * message, or the exception text if sending fails.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Threading;
using System.Globalization;
using eAIWeb.BO;

namespace eAIWeb.Sys
{
    public partial class sysPageError : System.Web.UI.Page
    {
        protected void Page_Init(object sender, EventArgs e)
        {
            if (Session["Language"] != null)
            {
                CultureInfo ci = new CultureInfo(Session["Language"].ToString().Trim());
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }
        }

        protected override void InitializeCulture()
        {
            if (Session["Language"] != null)
            {
                Page.UICulture = Session["Language"].ToString().Trim();
            }           
            else
            {
                // Unlike the sign-in page, the UI culture is always set explicitly, falling back
                // to the thread's current culture.
                Page.UICulture = Thread.CurrentThread.CurrentCulture.Name;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            { 
                // The labels are filled only on the first request; on the button postback they
                // keep their text through view state, and the mail is built from it.
                if (Session["ErrPage"] != null)
                {
                    this.lblErrPage.Text = Session["ErrPage"].ToString();
                }
                if (Session["ErrMsg"] != null)
                {
                    this.lblErrMsg.Text = Session["ErrMsg"].ToString();
                }
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                string user = string.Empty;
                // With no signed-in account, the report names no user.
                if (Session["Acunt"] != null)
                {
                    user = Session["Acunt"].ToString().Trim();
                }

                // The subject is the WebSystemTital config value, then " Error：", then the page
                // name.
                string subject = DBAccess.GetConfigValue("WebSystemTital").Trim() + " Error：" + lblErrPage.Text.Trim();
                // The HTML body joins the localized label texts with <br> breaks.
                string body = lblmailAdd.Text + "<br><br>" + lbluser.Text + user + "<br><br>" + lblmailAdd0.Text.Trim() + lblErrMsg.Text.Trim()
                             + "<br> <br>" + lblmailAdd1.Text.Trim();
                //執行
                Log.LogtoMail(subject,body);
                lblmsg.Text = lblmailOK.Text;
                // After a successful send the button is disabled, so this page view cannot send
                // the report again.
                Button1.Enabled = false;
            }
            catch (Exception ex)
            {
                // A failure in the config lookup or in sending shows the exception message in
                // place of the confirmation.
                this.lblmsg.Text = ex.Message;
            }
        }
    }
}
