namespace eAIWeb.Sys
{
    public partial class LoginM
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lblWellcome;
        protected global::System.Web.UI.WebControls.CustomValidator cvErr;
        protected global::System.Web.UI.WebControls.Label lblAccount;
        protected global::System.Web.UI.WebControls.TextBox txtAccount;
        protected global::System.Web.UI.WebControls.Label lblPassword;
        protected global::System.Web.UI.WebControls.TextBox txtPwd;
        protected global::System.Web.UI.WebControls.Label lblLanguage;
        protected global::System.Web.UI.WebControls.DropDownList ddlLanguage;
        protected global::System.Web.UI.WebControls.Button btnLogin;
        protected global::System.Web.UI.WebControls.Label lblSysVersion;
        protected global::System.Web.UI.WebControls.Label lblMsg;
        protected global::System.Web.UI.WebControls.Label lblAccountErr;
        protected global::System.Web.UI.WebControls.Label lblPwdErr;
        protected global::System.Web.UI.WebControls.Label lblDBErr;
        protected global::System.Web.UI.WebControls.Label lblAuntNO;
        protected global::System.Web.UI.WebControls.Label lblOverTimeInterval;
        protected global::System.Web.UI.WebControls.Label lblKey;
    }
}
