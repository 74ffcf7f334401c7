namespace eAIWeb.Sys.UserControls
{
    public partial class SiteMap
    {
        protected global::System.Web.UI.WebControls.Label lblSiteMap;
    }
}
