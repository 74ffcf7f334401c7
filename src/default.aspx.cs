/*
 * Code-behind for the default page; it inherits BasePage, and its Page_Load does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using eAIWeb.BO;
using eAIWeb.BO.PO;
using System.DirectoryServices;

namespace eAIWeb
{
    public partial class _default : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
