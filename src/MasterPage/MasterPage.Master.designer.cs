namespace eAIWeb.MasterPage
{
    public partial class MasterPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::eAIWeb.Sys.UserControls.Banner Banner;
        protected global::eAIWeb.Sys.UserControls.Menu Menu;
        protected global::eAIWeb.Sys.UserControls.SiteMap SiteMap;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
        protected global::System.Web.UI.WebControls.Label lblSysVersion;
    }
}
