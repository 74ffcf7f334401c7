namespace eAIWeb.Sys.UserControls
{
    public partial class Menu
    {
        protected global::System.Web.UI.WebControls.TreeView tvMenu;
    }
}
