/*
 * Builds two checkbox trees on the page and keeps the user's favorites in line with them. One tree
 * holds the menu functions the user is permitted, loaded through sysMenuPO.GetMenu. The other
 * holds the user's favorites, loaded through sysFavoritesMenuPO.GetTree. Checked permission nodes,
 * along with any ancestors missing from favorites, are added with the edit button; checked
 * favorites are removed with delete; up and down swap a favorite's Seq with a sibling's. Favorites
 * absent from the permission tree are marked red, and a separate button deletes them. Each change
 * goes through sysFavoritesMenuPO and then rebuilds the favorites tree; node Value holds
 * Function_ID and the root's Value is "0".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using eAIWeb.BO.PO;
using eAIWeb.BO;
using System.Threading;

namespace eAIWeb.Sys
{
    public partial class sysFavoritesMenu : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Trees are built only on the first request; on postbacks the TreeView nodes and their
            // checked state come back from view state, which the button handlers read.
            if (!IsPostBack)
            {
                /*設定TreeView選中時之字型及底色*/
                TreePermMenu.SelectedNodeStyle.Font.Bold = true;
                TreePermMenu.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                TreeFavorMenu.SelectedNodeStyle.Font.Bold = true;
                TreeFavorMenu.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                lblUserName.Text = User.Name;
                // The permission tree must be built first, because building the favorites tree
                // looks up every favorite in TreePermMenu to decide whether to mark it invalid.
                CreatePermTree();
                CreateFavorTree();

                /*按鈕點選Confirm*/
                this.btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
                this.btnDelNoPrem.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
            }
            // All action buttons are disabled on every request; the event handlers run after
            // Page_Load and re-enable only the buttons that fit the current selection or checks.
            btnEdit.Enabled = false;
            btnDel.Enabled = false;
            btnUp.Enabled = false;
            btnDown.Enabled = false;

            // The onclick scripts are assigned again on every request, postbacks included.
            ReAddjavascirpt();
        }

        /// <summary>
        /// 權限樹
        /// </summary>
        private void CreatePermTree()
        {
            #region 添加根節點
            // The root's Value "0" is the marker that checknode, Addnode, InvalidNode and
            // nodecontrol use to leave the root out of saved data and moves.
            TreeNode RNode = new TreeNode();                    //添加根節點
            RNode.Text = lblRoot.Text;
            RNode.Value = "0";
            RNode.NavigateUrl = "";
            RNode.Target = "_Top";
            RNode.ShowCheckBox = true;

            TreePermMenu.Nodes.Clear();
            TreePermMenu.Nodes.Add(RNode);
            #endregion
            
            // Rows carry Function_ID, Parent_ID, Name and Seq; the current culture name is passed
            // so the returned names match the user's language.
            DataTable dt = sysMenuPO.GetMenu(User.ID, "U", Thread.CurrentThread.CurrentCulture.Name);
            if (dt != null)
            {
                // Top-level menu rows are the ones with a null Parent_ID, added under the root in
                // Seq order; CreateSubMenu then recurses into their children.
                DataRow[] rows = dt.Select("Parent_ID IS NULL","Seq ASC");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        CreateSubMenu(dt, row, RNode, false);
                    }
                }
            }
            // Expanding all nodes lets the user see and check every permitted function without
            // opening branches.
            TreePermMenu.ExpandAll();
        }

        /// <summary>
        /// 我的最愛菜單樹
        /// </summary>
        private void CreateFavorTree()
        {
            // Starts disabled and is switched on by CreateSubMenu only if at least one favorite is
            // found missing from the permission tree.
            btnDelNoPrem.Enabled = false;

            #region 添加根節點
            TreeNode RNode = new TreeNode();                    //添加根節點
            RNode.Text = lblRoot.Text;
            RNode.Value = "0";
            RNode.NavigateUrl = "";
            RNode.Target = "_Top";
            RNode.ShowCheckBox = true;

            TreeFavorMenu.Nodes.Clear();
            TreeFavorMenu.Nodes.Add(RNode);
            #endregion

            // Built the same way as the permission tree, but CreateSubMenu is passed true so each
            // node is checked against TreePermMenu.
            DataTable dt = sysFavoritesMenuPO.GetTree(User.ID, Thread.CurrentThread.CurrentCulture.Name);
            if (dt != null)
            {
                DataRow[] rows = dt.Select("Parent_ID IS NULL", "Seq ASC");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        CreateSubMenu(dt, row, RNode, true);
                    }
                }
            }
            TreeFavorMenu.ExpandAll();
        }

        /// <summary>
        /// 建立節點
        /// </summary>
        /// <param name="dt">資料列</param>
        /// <param name="row">行</param>
        /// <param name="tNode">節點</param>
        /// <param name="isFavor">是否為我的最愛</param>
        private void CreateSubMenu(DataTable dt, DataRow row, TreeNode tNode, bool isFavor)
        {
            // Children are the rows whose Parent_ID equals this row's Function_ID. A row with
            // children becomes a branch node with Target "node" and is recursed into; a row
            // without children becomes a leaf with Target "function".
            DataRow[] subs = dt.Select("Parent_ID='" + row["Function_ID"] + "'", "Seq ASC");
            if (subs.Length > 0)
            {
                TreeNode node = new TreeNode();
                if (isFavor)        //判斷權限檢查
                {
                    // FindTreeNode searches the whole permission tree from its root, so a favorite
                    // counts as permitted if its Function_ID appears at any depth there.
                    if (FindTreeNode(TreePermMenu.Nodes[0], row["Function_ID"].ToString().Trim()) == null)
                    {
                        // The exact "<font color='red'>" prefix is what InvalidNode later searches
                        // for; changing the markup here or at the matching leaf branch breaks
                        // deletion of invalid favorites.
                        node.Text = string.Format("<font color='red'>{0}({1})</font>", row["Name"].ToString().Trim(), lblInvalid.Text);
                        btnDelNoPrem.Enabled = true;
                    }
                    else
                    {
                        node.Text = row["Name"].ToString().Trim();
                    }
                }
                else
                {
                    node.Text = row["Name"].ToString().Trim();
                }
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";              //超連結
                node.Target = "node";                  //連結目標
                node.ShowCheckBox = true;
                tNode.ChildNodes.Add(node);

                foreach (DataRow sub in subs)
                {
                    CreateSubMenu(dt, sub, node, isFavor);
                }
            }
            else
            {
                TreeNode node = new TreeNode();
                if (isFavor)        //判斷權限檢查
                {
                    // Same permission check as for branch nodes, applied to leaves.
                    if (FindTreeNode(TreePermMenu.Nodes[0], row["Function_ID"].ToString().Trim()) == null)
                    {
                        node.Text = string.Format("<font color='red'>{0}({1})</font>", row["Name"].ToString().Trim(), lblInvalid.Text);
                        btnDelNoPrem.Enabled = true;
                    }
                    else
                    {
                        node.Text = row["Name"].ToString().Trim();
                    }
                }
                else
                {
                    node.Text = row["Name"].ToString().Trim();
                }
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";              //超連結
                node.Target = "function";             //連結目標
                node.ShowCheckBox = true;
                tNode.ChildNodes.Add(node);
            }
        }

        /// <summary>
        /// 重新添加客戶作業端的javascript
        /// </summary>
        private void ReAddjavascirpt()
        {
            //權限
            TreePermMenu.Attributes["onclick"] = @"var sender = (typeof(event.target) == 'undefined' ? event.srcElement : event.target); 
                                                if(sender.tagName == 'INPUT' && sender.type == 'checkbox') 
                                                            __doPostBack('" + TreePermMenu.ClientID + @"','');";
            //我的最愛
            TreeFavorMenu.Attributes["onclick"] = @"var sender = (typeof(event.target) == 'undefined' ? event.srcElement : event.target); 
                                                if(sender.tagName == 'INPUT' && sender.type == 'checkbox') 
                                                            __doPostBack('" + TreeFavorMenu.ClientID + @"','');";
        }

        /// <summary>
        /// 點選文字連動所有子節點
        /// </summary>
        protected void TreePermMenu_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Selecting a node's text checks that node and its whole subtree, so the edit button
            // then adds all of them.
            NodeCheckBox(TreePermMenu.SelectedNode, true);
            btnEdit.Enabled = true;
        }

        /// <summary>
        /// 勾選判斷
        /// </summary>
        protected void TreePermMenu_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {
            //執行連動所有子節點
            NodeCheckBox(e.Node, e.Node.Checked);
            btnEdit.Enabled = true;
        }

        /// <summary>
        /// 點選文字連動所有子節點
        /// </summary>
        protected void TreeFavorMen_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Shared with the up and down handlers, which call nodecontrol again after rebuilding
            // the tree to restore the button states.
            nodecontrol();
        }

        /// <summary>
        /// 控制
        /// </summary>
        private void nodecontrol()
        {
            NodeCheckBox(TreeFavorMenu.SelectedNode, true);
            btnDel.Enabled = true;

            // The root cannot be moved, so up and down are only considered for a real favorite.
            if (TreeFavorMenu.SelectedNode.Value != "0")
            {
                // nowseq is the node's index among its siblings. With three siblings, index 0
                // enables only down, index 2 enables only up, and index 1 enables both.
                int nowseq = GetNodeSeq(TreeFavorMenu.SelectedNode);
                if (nowseq > 0)
                {
                    btnUp.Enabled = true;
                }
                if (nowseq < TreeFavorMenu.SelectedNode.Parent.ChildNodes.Count - 1)
                {
                    btnDown.Enabled = true;
                }
            }
        }


        /// <summary>
        /// 勾選判斷
        /// </summary>
        protected void TreeFavorMen_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {
            //執行連動所有子節點
            NodeCheckBox(e.Node, e.Node.Checked);
            btnDel.Enabled = true;
        }

        /// <summary>
        /// node勾選連動功能
        /// </summary>
        /// <param name="Node">勾選的Node</param>
        /// <param name="check">check狀態</param>
        private void NodeCheckBox(TreeNode Node, bool check)
        {
            if (Node.Checked != check)      //Mono 每次設定 Checked 都觸發 TreeNodeCheckChanged,僅在變更時設定,否則無限遞迴
                Node.Checked = check;
            // Each child is set to the parent's state; only children that have their own children
            // need the recursive call, since leaves were already set here.
            foreach (TreeNode tmpNode in Node.ChildNodes)
            {
                if (tmpNode.Checked != check)
                    tmpNode.Checked = check;
                if (tmpNode.ChildNodes.Count > 0)
                {
                    NodeCheckBox(tmpNode, check);
                }
            }
        }

        /// <summary>
        /// 刪除事件
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Function_ID");

            // Every checked node except the root is collected, parents and children alike; nothing
            // is deleted if nothing is checked.
            checknode(TreeFavorMenu.Nodes[0], ref dt);
            if (dt.Rows.Count > 0)
            {
                // A result of zero or less is treated as failure, and the lblDel text is shown as
                // the message.
                if (sysFavoritesMenuPO.DelData(User.ID, dt) > 0)
                {
                    lblmsg.Text = string.Empty;
                    btnDel.Enabled = false;
                    CreateFavorTree();
                }
                else
                {
                    lblmsg.Text = lblDel.Text;
                }
            }
        }

        /// <summary>
        /// 確認每一個node,用來刪除用的
        /// </summary>
        private void checknode(TreeNode node, ref DataTable dt)
        {
            if (node.Checked && node.Value != "0")
            {
                DataRow row = dt.NewRow();
                row["Function_ID"] = node.Value;
                dt.Rows.Add(row);
            }
            foreach (TreeNode n in node.ChildNodes)
            {
                checknode(n, ref dt);
            }
        }

        /// <summary>
        /// 修改事件
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Function_ID");
            dt.Columns.Add("Parent_ID");
            dt.Columns.Add("Seq");

            // Walks the permission tree and collects the checked nodes, plus their ancestors, that
            // are not yet favorites, with a Seq for each.
            Addnode(TreePermMenu.Nodes[0], ref dt);
            if (dt.Rows.Count > 0)
            {
                if (sysFavoritesMenuPO.AddData(User.ID, dt) > 0)
                {
                    lblmsg.Text = string.Empty;
                    btnEdit.Enabled = false;
                    CreateFavorTree();
                }
                else
                {
                    lblmsg.Text = lblAdd.Text;
                }
            }
        }

        /// <summary>
        /// 找出所有選中節點並標記節點順序號
        /// </summary>
        /// <param name="node">節點</param>
        /// <param name="dt">選中節點資料</param>
        private void Addnode(TreeNode node, ref DataTable dt)
        {
            // Children are handled before the node itself, so the deepest checked nodes add their
            // ancestor chains first.
            foreach (TreeNode n in node.ChildNodes)
            {
                Addnode(n, ref dt);
            }

            // Every node built by CreateSubMenu shows a checkbox, so in practice only Checked
            // decides.
            if (node.Checked == true && node.ShowCheckBox == true)
            {
                TreeNode k = node;
                // Walking up to the root adds each ancestor that is not yet a favorite, so the
                // favorite can appear under its full menu path. The root "0" itself is never
                // added.
                while (k.Value != "0")
                {
                    //不存在於我的最愛
                    if (FindTreeNode(TreeFavorMenu.Nodes[0], k.Value) == null)
                    {
                        //不能重覆建立
                        DataRow[] rows = dt.Select(string.Format("Function_ID = '{0}'", k.Value));
                        // The Function_ID filter keeps an ancestor shared by several checked nodes
                        // from being added twice in one batch.
                        if (rows.Length < 1)
                        {
                            //資料列
                            DataRow row = dt.NewRow();
                            row["Function_ID"] = k.Value;
                            row["Parent_ID"] = k.Parent.Value;
                            // Seq continues after the parent's existing favorite children plus the
                            // rows already queued for that parent. Example: the parent has 2
                            // favorite children and 1 queued row, so the new Seq is 3. A parent
                            // not yet in favorites counts 0 existing children.
                            row["Seq"] = GetChildNodesCount(FindTreeNode(TreeFavorMenu.Nodes[0], k.Parent.Value)) + dt.Select(string.Format("Parent_ID = '{0}'", k.Parent.Value)).Length;
                            //加入DataTable
                            dt.Rows.Add(row);
                        }
                    }
                    k = k.Parent;
                }
            }
        }

        /// <summary>
        /// 選中節點向上移動
        /// </summary>
        protected void btnUp_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Function_ID");
            dt.Columns.Add("Seq");

            //ValuePath 例:"0/Menu1/Menu2" //<--最原來正常路徑
            string swappath = TreeFavorMenu.SelectedNode.ValuePath;

            // btnUp is only enabled when the node has a previous sibling, which is the node it
            // swaps with.
            ChangeNode(TreeFavorMenu.SelectedNode, GetBrotherPreviousNode(TreeFavorMenu.SelectedNode), ref dt);

            sysFavoritesMenuPO.MoveData(User.ID, dt);
            CreateFavorTree();

            //尋找還原之前的選項
            TreeFavorMenu.FindNode(swappath).Select();
            // nodecontrol re-checks the restored node's subtree and recomputes whether up and down
            // apply at its new position.
            nodecontrol();
        }

        /// <summary>
        /// 選中節點向下移動
        /// </summary>
        protected void btnDown_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Function_ID");
            dt.Columns.Add("Seq");

            //ValuePath 例:"0/Menu1/Menu2" //<--最原來正常路徑
            string swappath = TreeFavorMenu.SelectedNode.ValuePath;

            // btnDown is only enabled when a next sibling exists to swap with.
            ChangeNode(TreeFavorMenu.SelectedNode, GetBrotherNextNode(TreeFavorMenu.SelectedNode), ref dt);

            sysFavoritesMenuPO.MoveData(User.ID, dt);
            CreateFavorTree();

            //尋找還原之前的選項
            TreeFavorMenu.FindNode(swappath).Select();
            nodecontrol();
        }

        /// <summary>
        /// 交換node順序
        /// </summary>
        private void ChangeNode(TreeNode node1, TreeNode node2, ref DataTable dt)
        {
            // Each node receives the other's stored Seq, read from the database. Example: node1
            // Seq 2 and node2 Seq 1 become node1 Seq 1 and node2 Seq 2.
            DataRow row = dt.NewRow();
            row["Function_ID"] = node1.Value;
            row["Seq"] = sysFavoritesMenuPO.GetSeq(User.ID, node2.Value);            //找到用來交換的menu的sql
            dt.Rows.Add(row);

            row = dt.NewRow();
            row["Function_ID"] = node2.Value;
            row["Seq"] = sysFavoritesMenuPO.GetSeq(User.ID, node1.Value);            //找到用來交換的menu的sql
            dt.Rows.Add(row);
        }

        /// <summary>
        /// 刪除權限不符之項目
        /// </summary>
        protected void btnDelNoPrem_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Function_ID");

            // Collects every favorite that CreateSubMenu marked red, whether or not it is checked.
            InvalidNode(TreeFavorMenu.Nodes[0], ref dt);
            if (dt.Rows.Count > 0)
            {
                sysFavoritesMenuPO.DelData(User.ID, dt);
            }

            //變更確認
            btnDelNoPrem.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);

            lblmsg.Text = string.Empty;
            // The rebuild re-evaluates permissions, so btnDelNoPrem is disabled again unless
            // invalid favorites remain.
            CreateFavorTree();
        }

        /// <summary>
        /// 確認每一個node,用來刪除無用的
        /// </summary>
        private void InvalidNode(TreeNode node, ref DataTable dt)
        {
            if (node.Value != "0")                                      //除了"Root"沒做顏色標記之外,當中文字帶有縣色就是"無權限"
            {
                // Relies on the exact font markup written by CreateSubMenu, the only marker of a
                // favorite without permission.
                if (node.Text.IndexOf("<font color='red'>") >= 0)
                {
                    DataRow row = dt.NewRow();
                    row["Function_ID"] = node.Value;
                    dt.Rows.Add(row);
                }
            }

            foreach (TreeNode n in node.ChildNodes)
            {
                InvalidNode(n, ref dt);
            }
        }

        #region 副程式

        /// <summary>
        /// 遞迴查找節點的Value,若找到會傳出節點
        /// </summary>
        /// <param name="node">根節點</param>
        /// <param name="value">要標記的節點內容</param>
        /// <returns>null(沒找到),其他(找到)</returns>
        private TreeNode FindTreeNode(TreeNode node, string value)
        {
            //找到
            if (node.Value == value)
            {
                // The search is depth-first and checks the start node itself first, so searching
                // for "0" from a root returns that root.
                return node;
            }
            //一直往子節點查找
            foreach (TreeNode tmpNode in node.ChildNodes)
            {
                TreeNode foundNode = FindTreeNode(tmpNode, value);

                if (foundNode != null)
                {
                    return foundNode;
                }
            }
            //真的沒找到
            return null;
        }

        /// <summary>
        /// 取得子節點數
        /// </summary>
        private int GetChildNodesCount(TreeNode node)
        {
            // Addnode passes the result of FindTreeNode here, and it is null when the parent is
            // not yet a favorite; that counts as no existing children.
            if (node == null)
            {
                return 0;
            }
            return node.ChildNodes.Count;
        }

        /// <summary>
        /// 取得同父點下之序號
        /// </summary>
        private int GetNodeSeq(TreeNode node)
        {
            if (node == null)
            {
                return -1;
            }
            //取得父點
            TreeNode parentnode = node.Parent;
            //兄弟點總數=>
            int seq = 0;
            // The position is matched by Value, not by reference; the node must have a parent,
            // which is why nodecontrol skips the root. If no sibling matches, the sibling count is
            // returned.
            foreach (TreeNode n in parentnode.ChildNodes)
            {
                //比較function_id是否相同
                if (n.Value == node.Value)
                    return seq;
                seq = seq + 1;
            }
            return seq;
        }

        /// <summary>
        /// 取得同父點下之Previous Node
        /// </summary>
        private TreeNode GetBrotherPreviousNode(TreeNode node)
        {
            TreeNode Previousnode = null;

            // Returns the sibling just before the first one with the same Value, or null when the
            // node is first.
            foreach (TreeNode n in node.Parent.ChildNodes)
            {
                //比較function_id是否相同
                if (n.Value == node.Value)
                    break;
                Previousnode = n;
            }
            return Previousnode;
        }

        /// <summary>
        /// 取得同父點下之Next Node
        /// </summary>
        private TreeNode GetBrotherNextNode(TreeNode node)
        {
            bool writenext = false;
            // Once the matching sibling is passed, the next one is returned; null means the node
            // is last among its siblings.
            foreach (TreeNode n in node.Parent.ChildNodes)
            {
                if (writenext)
                {
                    return n;
                }
                if (n.Value == node.Value)
                {
                    writenext = true;
                }
            }
            return null;
        }
        #endregion
    }
}
