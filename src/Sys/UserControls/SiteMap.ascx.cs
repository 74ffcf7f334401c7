/*
 * Shows a breadcrumb for the current page. It finds the menu row whose Path matches the page's
 * app-relative path, then follows Parent_ID up to a root. Each HTML-encoded Name is put in front
 * of the trail, and a page not in the menu gives an empty label.
 */
using System;
using System.Data;
using System.Threading;
using System.Web;
using System.Web.UI;
using eAIWeb.BO.PO;

namespace eAIWeb.Sys.UserControls
{
    public partial class SiteMap : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            MenuPO menuPO = new MenuPO();
            string language = Thread.CurrentThread.CurrentCulture.Name;
            DataTable dt = menuPO.GetMenuItemByPath(Request.AppRelativeCurrentExecutionFilePath.Replace("~", ""), language);
            string trail = "";
            // 由目前頁面往上組出路徑
            while (dt.Rows.Count > 0)
            {
                // For Home > Report > Daily, trail becomes Daily, then Report &gt; Daily, then
                // Home &gt; Report &gt; Daily.
                trail = HttpUtility.HtmlEncode(dt.Rows[0]["Name"].ToString()) + (trail == "" ? "" : " &gt; " + trail);
                if (dt.Rows[0]["Parent_ID"] == DBNull.Value)
                {
                    break;
                }
                dt = menuPO.GetMenuItemByID(dt.Rows[0]["Parent_ID"].ToString(), language);
            }
            lblSiteMap.Text = trail;
        }
    }
}
