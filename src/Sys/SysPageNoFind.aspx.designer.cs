namespace eAIWeb.Sys
{
    public partial class syspageNoffind
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
