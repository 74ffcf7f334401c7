namespace eAIWeb.Sys
{
    public partial class sysMenut
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Label lblCultureValue;
        protected global::System.Web.UI.WebControls.DropDownList ddlCultureValue;
        protected global::System.Web.UI.WebControls.Label lblTranslation;
        protected global::System.Web.UI.WebControls.TextBox txtTranslation;
        protected global::System.Web.UI.WebControls.Label lblTranslationerr;
        protected global::System.Web.UI.WebControls.Button btnLSave;
        protected global::System.Web.UI.WebControls.Button btnLCancel;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::System.Web.UI.WebControls.Label lblLLname;
        protected global::System.Web.UI.WebControls.Label lblLname;
        protected global::System.Web.UI.WebControls.ImageButton btnAdd0;
        protected global::System.Web.UI.WebControls.ImageButton btnDel0;
        protected global::System.Web.UI.WebControls.Button btnListCancel;
        protected global::System.Web.UI.WebControls.GridView grdlanguage;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Button btnUp;
        protected global::System.Web.UI.WebControls.Button btnDown;
        protected global::System.Web.UI.WebControls.TreeView TreeView1;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Button btnEdit;
        protected global::System.Web.UI.WebControls.Button btnDel;
        protected global::System.Web.UI.WebControls.Label lblfuntype;
        protected global::System.Web.UI.WebControls.CheckBox cbxlblfuntype;
        protected global::System.Web.UI.WebControls.Label lblFunction_ID;
        protected global::System.Web.UI.WebControls.TextBox txtFunction_ID;
        protected global::System.Web.UI.WebControls.Label lblName;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.Label lblNameerr;
        protected global::System.Web.UI.WebControls.Label lblOName;
        protected global::System.Web.UI.WebControls.Label lblParent_ID;
        protected global::System.Web.UI.WebControls.DropDownList ddlParent_ID;
        protected global::System.Web.UI.WebControls.Label lblPath;
        protected global::System.Web.UI.WebControls.TextBox txtPath;
        protected global::System.Web.UI.WebControls.Label lblPatherr;
        protected global::System.Web.UI.WebControls.Label lblSeq;
        protected global::System.Web.UI.WebControls.TextBox txtSeq;
        protected global::System.Web.UI.WebControls.Label lblSeqerr;
        protected global::System.Web.UI.WebControls.Label lblDataPerm;
        protected global::System.Web.UI.WebControls.RadioButtonList rblDataPerm;
        protected global::System.Web.UI.WebControls.Label lblLanguage;
        protected global::System.Web.UI.WebControls.Button btnLang;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.WebControls.Label lblnodechange;
        protected global::System.Web.UI.WebControls.Label lblgetnodeerr;
        protected global::System.Web.UI.WebControls.Label lbldelmsg;
        protected global::System.Web.UI.WebControls.Label lblNodel;
        protected global::System.Web.UI.WebControls.Label lblrooterr;
        protected global::System.Web.UI.WebControls.Label lblrootdelerr;
        protected global::System.Web.UI.WebControls.Label lblcheckName;
        protected global::System.Web.UI.WebControls.Label lblEdit;
        protected global::System.Web.UI.WebControls.Label lblAdd;
        protected global::System.Web.UI.WebControls.Label lbllangerr;
        protected global::System.Web.UI.WebControls.Label lbllangcheckerr;
        protected global::System.Web.UI.WebControls.Label lbllanDelerr;
        protected global::System.Web.UI.WebControls.Label lblRoot;
    }
}
