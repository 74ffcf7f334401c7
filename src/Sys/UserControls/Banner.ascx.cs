/*
 * On each load, shows the WebSystemTital configuration value as the title and, when the session
 * holds a user, that user's name from AuthPO.
 */
using System;
using System.Web.UI;
using eAIWeb.BO;
using eAIWeb.BO.PO;

namespace eAIWeb.Sys.UserControls
{
    public partial class Banner : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            lblTitle.Text = DBAccess.GetConfigValue("WebSystemTital");
            if (Session["User"] != null)
            {
                AuthPO authPO = new AuthPO();
                lblUserName.Text = authPO.GetUserName(Session["User"].ToString());
            }
        }
    }
}
