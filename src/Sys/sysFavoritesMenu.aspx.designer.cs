namespace eAIWeb.Sys
{
    public partial class sysFavoritesMenu
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lblUser;
        protected global::System.Web.UI.WebControls.Label lblUserName;
        protected global::System.Web.UI.WebControls.Label lblMenu;
        protected global::System.Web.UI.WebControls.Button btnDelNoPrem;
        protected global::System.Web.UI.WebControls.Button btnDel;
        protected global::System.Web.UI.WebControls.Button btnEdit;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.WebControls.Label lblMenuPre;
        protected global::System.Web.UI.WebControls.TreeView TreePermMenu;
        protected global::System.Web.UI.WebControls.Button btnUp;
        protected global::System.Web.UI.WebControls.Button btnDown;
        protected global::System.Web.UI.WebControls.TreeView TreeFavorMenu;
        protected global::System.Web.UI.WebControls.Label lblAdd;
        protected global::System.Web.UI.WebControls.Label lblDel;
        protected global::System.Web.UI.WebControls.Label lbldelmsg;
        protected global::System.Web.UI.WebControls.Label lblInvalid;
        protected global::System.Web.UI.WebControls.Label lblRoot;
    }
}
