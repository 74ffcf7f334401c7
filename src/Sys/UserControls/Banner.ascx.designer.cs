namespace eAIWeb.Sys.UserControls
{
    public partial class Banner
    {
        protected global::System.Web.UI.WebControls.Label lblTitle;
        protected global::System.Web.UI.WebControls.Label lblUserName;
    }
}
