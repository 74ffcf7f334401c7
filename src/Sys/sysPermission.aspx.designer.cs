namespace eAIWeb.Sys
{
    public partial class sysPermissiont
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lblControl_Typef;
        protected global::System.Web.UI.WebControls.DropDownList ddlControl_Typef;
        protected global::System.Web.UI.WebControls.Label lblControl_IDf;
        protected global::System.Web.UI.WebControls.DropDownList ddlControl_IDf;
        protected global::System.Web.UI.WebControls.Button btnGroupSelect;
        protected global::System.Web.UI.WebControls.Button btnUser;
        protected global::System.Web.UI.WebControls.Button btnRole;
        protected global::System.Web.UI.WebControls.Label lblRole;
        protected global::System.Web.UI.WebControls.Label lblRoleData;
        protected global::System.Web.UI.WebControls.Label lblGroup;
        protected global::System.Web.UI.WebControls.Label lblGroupData;
        protected global::System.Web.UI.WebControls.Label lblMenu;
        protected global::System.Web.UI.WebControls.Label lblMenuPre;
        protected global::System.Web.UI.WebControls.TreeView TreeMenu;
        protected global::System.Web.UI.WebControls.Label lblPerm;
        protected global::System.Web.UI.WebControls.Label lblNew_Flag;
        protected global::System.Web.UI.WebControls.CheckBox cbxNew_Flag;
        protected global::System.Web.UI.WebControls.Label lblDelete_Flag;
        protected global::System.Web.UI.WebControls.CheckBox cbxDelete_Flag;
        protected global::System.Web.UI.WebControls.Label lblModify_Flag;
        protected global::System.Web.UI.WebControls.CheckBox cbxModify_Flag;
        protected global::System.Web.UI.WebControls.Label lblExport_Flag;
        protected global::System.Web.UI.WebControls.CheckBox cbxExport_Flag;
        protected global::System.Web.UI.WebControls.Button btnDel;
        protected global::System.Web.UI.WebControls.Button btnEdit;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.WebControls.TreeView TreePermMenu;
        protected global::System.Web.UI.WebControls.Label lblhavechidenodeerr;
        protected global::System.Web.UI.WebControls.Label lbldelmsg;
        protected global::System.Web.UI.WebControls.Label lblEdit;
        protected global::System.Web.UI.WebControls.Label lblAdd;
        protected global::System.Web.UI.WebControls.Label lbleditOK;
        protected global::System.Web.UI.WebControls.Label lblnoPrem;
        protected global::System.Web.UI.WebControls.Label lblfromGroup;
        protected global::System.Web.UI.WebControls.Label lblfromRole;
        protected global::System.Web.UI.WebControls.Label lblnoadderr;
        protected global::System.Web.UI.WebControls.Label lblRoot;
        protected global::System.Web.UI.WebControls.Label lblNoGroup;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.TreeView TreeGroup;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::System.Web.UI.WebControls.TreeView TreeUserGroup;
        protected global::System.Web.UI.WebControls.Label lblNamef;
        protected global::System.Web.UI.WebControls.TextBox txtNamef;
        protected global::System.Web.UI.WebControls.Label lblAcuntf;
        protected global::System.Web.UI.WebControls.TextBox txtAcuntf;
        protected global::System.Web.UI.WebControls.ListBox lstUser;
    }
}
