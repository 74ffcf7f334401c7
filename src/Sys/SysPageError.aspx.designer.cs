namespace eAIWeb.Sys
{
    public partial class sysPageError
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label lblErrPage;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label lblErrMsg;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.WebControls.Label lblmailOK;
        protected global::System.Web.UI.WebControls.Label lblmailErr;
        protected global::System.Web.UI.WebControls.Label lblmailAdd;
        protected global::System.Web.UI.WebControls.Label lblmailAdd0;
        protected global::System.Web.UI.WebControls.Label lblmailAdd1;
        protected global::System.Web.UI.WebControls.Label lbluser;
    }
}
