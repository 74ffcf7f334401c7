/*
 * Builds the navigation tree once, on first load, for a logged-in user. MenuPO returns that user's
 * menu rows for the current culture. AddNodes adds the root rows, those with a null Parent_ID, and
 * then recurses into each row's children by its Function_ID.
 */
using System;
using System.Data;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using eAIWeb.BO.PO;

namespace eAIWeb.Sys.UserControls
{
    public partial class Menu : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Session["User"] != null)
            {
                MenuPO menuPO = new MenuPO();
                DataTable dt = menuPO.GetMenu(Session["User"].ToString(), Thread.CurrentThread.CurrentCulture.Name);
                AddNodes(dt, tvMenu.Nodes, "Parent_ID is null");
            }
        }

        /// <summary>
        /// 依 Parent_ID 建立子節點，依 Seq 排序
        /// </summary>
        private void AddNodes(DataTable dt, TreeNodeCollection nodes, string filter)
        {
            foreach (DataRow dr in dt.Select(filter, "Seq"))
            {
                TreeNode node = new TreeNode(dr["Name"].ToString(), dr["Function_ID"].ToString());
                // A row with a blank Path is a folder. Clicking it expands its children instead of
                // navigating.
                if (dr["Path"].ToString().Trim() != "")
                {
                    node.NavigateUrl = "~" + dr["Path"].ToString().Trim();
                }
                else
                {
                    node.SelectAction = TreeNodeSelectAction.Expand;
                }
                nodes.Add(node);
                // Function_ID is quoted into the filter, so children are matched as text and are
                // ordered by Seq, like the roots.
                AddNodes(dt, node.ChildNodes, string.Format("Parent_ID = '{0}'", dr["Function_ID"]));
            }
        }
    }
}
