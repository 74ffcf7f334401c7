/*
 * An ASP.NET Web Forms page that edits per-function flags (New, Delete, Modify, Export) for one
 * entry picked by a type ("U", "G" or "R") and an ID held in ddlControl_IDf. Picking an entry
 * through TreeGroup or lstUser sets that ID and calls CreatePermTree, which fills TreePermMenu
 * (right) with the functions it holds. checkLeftandreightNode then hides checkboxes in TreeMenu
 * (left) for functions already on the right. Both trees share root value "0" and node values from
 * CreateSubMenu, so matching uses ValuePath. ViewState["edit"] holds "add" (left-tree selection)
 * or "edit" (right-tree selection), and btnEdit_Click saves according to it.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using eAIWeb.BO;
using eAIWeb.BO.PO;

namespace eAIWeb.Sys
{
    public partial class sysPermissiont : eAIWeb.BO.BasePage
    {   
        /// <summary>
        /// Event handlers run after Load and can re-enable btnDel and btnEdit, so several handlers
        /// repeat the permission checks made at the end of this method.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Trees and dropdowns are built only on the first request; on postbacks their nodes
            // and checked state come back from view state.
            if (!IsPostBack)
            {
                //初始化作業
                ddlADD();
                // Start with an empty mode rather than null, because btnEdit_Click calls
                // ToString() on this entry.
                this.ViewState["edit"] = "";
                // TreeUserGroup only filters the user list in the user-picker dialog.
                CreateUserGroupTree();
                TreeUserGroup.SelectedNodeStyle.Font.Bold = true;
                TreeUserGroup.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                // TreeGroup starts with group data; btnGroupSelect_Click may rebuild it with role
                // data.
                CreateGroupTree();
                TreeGroup.SelectedNodeStyle.Font.Bold = true;
                TreeGroup.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                // TreeMenu lists every function for the current culture. TreePermMenu stays empty
                // until an ID is chosen.
                CreateMenuTree();

                TreeMenu.SelectedNodeStyle.Font.Bold = true;
                TreeMenu.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                TreePermMenu.SelectedNodeStyle.Font.Bold = true;
                TreePermMenu.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                // Nothing can be edited until an entry and a node are picked.
                useControl(false);
            }
            // Runs on every request, so the checkbox postback script is attached whichever branch
            // ran above.
            ReAddjavascirpt();

            // Delete rights gate btnDel only.
            if (!User.IsDeleteAuth)
            {
                btnDel.Enabled = false;
            }

            // btnEdit saves both new grants and modifications, so it is disabled only when both
            // rights are missing.
            if (!User.IsNewAuth && !User.IsModifyAuth)
            {
                btnEdit.Enabled = false;
            }


        }

        /// <summary>
        /// A TreeView checkbox click does not post back by itself. The script attached here posts
        /// the tree back whenever the clicked element is a checkbox input, and that postback raises
        /// the TreeNodeCheckChanged handlers on the server. event.target covers standard browsers
        /// and event.srcElement covers older IE.
        /// </summary>
        private void ReAddjavascirpt()
        {
            //add client javascript for treeview
            TreeMenu.Attributes["onclick"] = "var sender = (typeof(event.target) == 'undefined' ? event.srcElement : event.target); \r\n" +
                                                "                                                if(sender.tagName == 'INPUT' && sender.type == 'checkbox') \r\n" +
                                                "                                                            __doPostBack('" + TreeMenu.ClientID + "','');";
            TreePermMenu.Attributes["onclick"] = "var sender = (typeof(event.target) == 'undefined' ? event.srcElement : event.target); \r\n" +
                                                "                                                if(sender.tagName == 'INPUT' && sender.type == 'checkbox') \r\n" +
                                                "                                                            __doPostBack('" + TreePermMenu.ClientID + "','');";
        }

        #region CreateGroupTree 群組tree

        /// <summary>
        /// create GroupTree treeview 群組tree
        /// </summary>
        private void CreateGroupTree()
        {
            // The root value "0" is what btnGroupSelect_Click selects first, so picking a real
            // group later counts as a selection change.
            TreeNode tRoot = new TreeNode();
            TreeGroup.Nodes.Clear();
            tRoot.Text = lblRoot.Text;
            tRoot.Value = "0";
            tRoot.NavigateUrl = "";
            tRoot.Target = "_Top";
            TreeGroup.Nodes.Clear();
            TreeGroup.Nodes.Add(tRoot);


            // Rows with a null Parent_Group_ID are top-level groups. Each is sorted by Seq and
            // expanded recursively by CreateSubGroupTree.
            DataTable dt = sysGroupPO.GetMenu();

            if (dt != null)
            {
                DataRow[] dr = dt.Select("Parent_Group_ID IS NULL", "Seq ASC");
                if (dr.Length > 0)
                {
                    foreach (DataRow data in dr)
                    {
                        CreateSubGroupTree(dt, data, tRoot);
                    }
                }
            }
            // The tree is shown fully expanded so every group can be picked without extra
            // postbacks.
            TreeGroup.ExpandAll();
        }

        /// <summary>
        /// create subGroup treeview node 群組tree
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="row"></param>
        /// <param name="tNode"></param>
        private void CreateSubGroupTree(DataTable dt, DataRow row, TreeNode tNode)
        {
            // Finds this group's children, where their Parent_Group_ID equals its Group_ID, adds a
            // node under tNode and recurses into each child. For example, rows A (no parent), B
            // (parent A) and C (parent A) give root > A > B, C. The two branches differ only in
            // Target: "node" when children exist, "function" otherwise.
            DataRow[] drSub = dt.Select("Parent_Group_ID='" + row["Group_ID"] + "'", "Seq ASC");
            TreeNode node;
            if (drSub.Length > 0)
            {
                node = new TreeNode();
                node.Text = row["Group_Name"].ToString().Trim();
                node.Value = row["Group_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                tNode.ChildNodes.Add(node);

                foreach (DataRow dr in drSub)
                {
                    // Each child recurses with the node just added as parent, so depth follows the
                    // data.
                    CreateSubGroupTree(dt, dr, node);
                }

            }
            else
            {
                node = new TreeNode();
                node.Text = row["Group_Name"].ToString().Trim();
                node.Value = row["Group_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                tNode.ChildNodes.Add(node);

            }
        }
        #endregion

        #region CreateUserGroupTree 使用者群組tree
        /// <summary>
        /// create UserGroupTree treeview 使用者群組tree
        /// </summary>
        private void CreateUserGroupTree()
        {
            // The root value is empty, not "0". Selecting the root, as btnUser_Click does, passes
            // an empty group to getUserList.
            TreeNode tRoot = new TreeNode();
            tRoot.Text = lblRoot.Text;
            tRoot.Value = "";
            tRoot.NavigateUrl = "";
            tRoot.Target = "_Top";
            TreeUserGroup.Nodes.Clear();
            TreeUserGroup.Nodes.Add(tRoot);


            // CreateSubGroupTree adds to whatever root it is given, so the same group rows serve
            // both TreeGroup and this tree.
            DataTable dt = sysGroupPO.GetMenu();

            if (dt != null)
            {
                DataRow[] dr = dt.Select("Parent_Group_ID IS NULL", "Seq ASC");
                if (dr.Length > 0)
                {
                    foreach (DataRow data in dr)
                    {
                        CreateSubGroupTree(dt, data, tRoot);
                    }
                }
            }
            // A second top-level node with value "Null" is added after the groups. When selected,
            // that value goes to getUserList like any other node value.
            tRoot = new TreeNode();
            tRoot.Text = lblNoGroup.Text;
            tRoot.Value = "Null";
            tRoot.NavigateUrl = "";
            tRoot.Target = "_Top";
            TreeUserGroup.Nodes.Add(tRoot);

            TreeUserGroup.ExpandAll();

        }

        #endregion
        #region CreateMenuTree 左邊目錄tree
        /// <summary>
        /// create left Menu treeview 左邊目錄tree
        /// </summary>
        private void CreateMenuTree()
        {
            // The root has a checkbox so the whole left tree can be checked at once through
            // NodeCheckBox.
            TreeNode tRoot = new TreeNode();
            tRoot.Text = lblRoot.Text;
            tRoot.Value = "0";
            tRoot.NavigateUrl = "";
            tRoot.Target = "_Top";
            tRoot.ShowCheckBox = true;
            TreeMenu.Nodes.Clear();
            TreeMenu.Nodes.Add(tRoot);

            // The current culture name is passed so node text comes back in the page's language.
            DataTable dt = sysMenuPO.GetMenu(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            if (dt != null)
            {
                DataRow[] dr = dt.Select("Parent_ID IS NULL", "Seq ASC");
                if (dr.Length > 0)
                {
                    foreach (DataRow data in dr)
                    {
                        CreateSubMenu(dt, data, tRoot);
                    }
                }
            }
            TreeMenu.ExpandAll();
        }

        /// <summary>
        /// create sub treenode from dr data
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="row"></param>
        /// <param name="tNode"></param>
        private void CreateSubMenu(DataTable dt, DataRow row, TreeNode tNode)
        {
            // Shared by TreeMenu and TreePermMenu. Both trees therefore get identical Function_ID
            // value paths such as "0/F01/F0101", which FindNode relies on. Every node is given a
            // checkbox here; checknode and PrecheckLeftandreightNode hide some later.
            DataRow[] drSub = dt.Select("Parent_ID='" + row["Function_ID"] + "'", "Seq ASC");
            TreeNode node;
            if (drSub.Length > 0)
            {
                node = new TreeNode();
                node.Text = row["Name"].ToString().Trim();
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                node.ShowCheckBox = true;
                tNode.ChildNodes.Add(node);

                foreach (DataRow dr in drSub)
                {
                    // Recursion mirrors Parent_ID links, ordered by Seq at each level.
                    CreateSubMenu(dt, dr, node);
                }

            }
            else
            {
                node = new TreeNode();
                node.Text = row["Name"].ToString().Trim();
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                node.ShowCheckBox = true;
                tNode.ChildNodes.Add(node);

            }
        }
        #endregion

        #region  CreatePermTree 權限tree
        /// <summary>
        /// create Perm treeview 權限tree
        /// </summary>
        private void CreatePermTree()
        {
            // Rebuilds the right tree for the entry chosen in ddlControl_IDf and ddlControl_Typef.
            // The root value is "0", as in TreeMenu, so ValuePaths line up.
            TreeNode tRoot = new TreeNode();
            tRoot.Text = lblRoot.Text;
            tRoot.Value = "0";
            tRoot.NavigateUrl = "";
            tRoot.Target = "_Top";
            tRoot.ShowCheckBox = true;
            TreePermMenu.Nodes.Clear();
            TreePermMenu.Nodes.Add(tRoot);

            // Unlike CreateMenuTree, this overload takes the selected ID and type, so only the
            // functions returned for that entry appear.
            DataTable dt = sysMenuPO.GetMenu(ddlControl_IDf.SelectedValue.Trim(), ddlControl_Typef.SelectedValue.Trim(), System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            if (dt != null)
            {
                DataRow[] dr = dt.Select("Parent_ID IS NULL", "Seq ASC");
                if (dr.Length > 0)
                {
                    foreach (DataRow data in dr)
                    {
                        CreateSubMenu(dt, data, tRoot);
                    }
                }
            }

            DataTable Premlist;
            // With no ID selected, the tree keeps its plain names and checkboxes, with no flag
            // prefixes or source markers.
            if (!string.IsNullOrEmpty(ddlControl_IDf.SelectedValue.Trim()))
            {
                Premlist = sysMenuPO.GetPremList(ddlControl_IDf.SelectedValue.Trim(), ddlControl_Typef.SelectedValue.Trim());
                // Nodes holds only the root. checknode recurses from it, and the root's value "0"
                // is looked up like any other Function_ID.
                foreach (TreeNode nodes in TreePermMenu.Nodes)
                {
                    checknode(nodes, Premlist);
                }
            }

            TreePermMenu.ExpandAll();
        }

        /// <summary>
        /// Annotates one node from the permission rows for its Function_ID, then recurses into its
        /// children. Flag markers start as "_" and become a letter if any matching row sets that
        /// flag, so flags combine across rows. For example, one row with only New_Flag and another
        /// with only Export_Flag give a leaf text of "[N,_,_,E]   Name". Modify shows as "U".
        /// </summary>
        private void checknode(TreeNode nodes, DataTable Premlist)
        {
            DataRow[] drs = Premlist.Select("Function_ID='" + nodes.Value.Trim() + "'");
            bool fromrole = false;
            bool fromgroup = false;
            string fieldN = "_";
            string fieldD = "_";
            string fieldM = "_";
            string fieldE = "_";
            if (drs.Length > 0)
            {
                foreach (DataRow dr in drs)
                {
                    // For a "U" entry, rows typed "R" or "G" mark permissions that reach the user
                    // through those types. Such nodes are locked below.
                    if (ddlControl_Typef.SelectedValue.Trim() == "U")
                    {
                        if (dr["Control_Type"].ToString().Trim() == "R")
                        {
                            fromrole = true;
                        }
                        if (dr["Control_Type"].ToString().Trim() == "G")
                        {
                            fromgroup = true;
                        }
                    }

                    // For "G" or "R", a row whose Control_ID differs from the selected ID belongs
                    // to another entry. The node is locked, and that entry's Group_Name or
                    // Role_Name is appended in parentheses once per such row.
                    if (ddlControl_Typef.SelectedValue.Trim() == "G" && ddlControl_IDf.SelectedValue.Trim()
                        != dr["Control_ID"].ToString().Trim())
                    {
                        nodes.Checked = false;
                        nodes.ShowCheckBox = false;
                        nodes.Text = string.Format("{0}({1})", nodes.Text, dr["Group_Name"].ToString().Trim());
                    }
                    if (ddlControl_Typef.SelectedValue.Trim() == "R" && ddlControl_IDf.SelectedValue.Trim()
                        != dr["Control_ID"].ToString().Trim())
                    {
                        nodes.Checked = false;
                        nodes.ShowCheckBox = false;
                        nodes.Text = string.Format("{0}({1})", nodes.Text, dr["Role_Name"].ToString().Trim());
                    }


                    // The (bool) casts require these columns to hold booleans. A DBNull value
                    // throws InvalidCastException.
                    if ((bool)dr["New_Flag"])
                    {
                        fieldN = "N";
                    }
                    if ((bool)dr["Delete_Flag"])
                    {
                        fieldD = "D";
                    }
                    if ((bool)dr["Modify_Flag"])
                    {
                        fieldM = "U";
                    }
                    if ((bool)dr["Export_Flag"])
                    {
                        fieldE = "E";
                    }

                }

                // A hidden checkbox is the lock marker. TreePermMenuelected, NodeCheckBoxPrem,
                // editnode and the delete collector all test ShowCheckBox or Checked.
                if (fromrole || fromgroup)
                {
                    nodes.ShowCheckBox = false; nodes.Checked = false; 
                    if (fromrole)
                    {
                        nodes.Text = nodes.Text + lblfromRole.Text;
                    }
                    if (fromgroup)
                    {
                        nodes.Text = nodes.Text + lblfromGroup.Text;
                    }
                }
                // Only leaves get the flag prefix. Text changes do not affect FindNode, which
                // matches on Value paths.
                if (nodes.ChildNodes.Count == 0)
                {
                    nodes.Text = string.Format("[{0},{1},{2},{3}]   {4}", fieldN, fieldD, fieldM, fieldE, nodes.Text);
                }
            }
            // Children are visited even when this node had no rows, so granted leaves under
            // ungranted parents are still annotated.
            foreach (TreeNode tNode1 in nodes.ChildNodes)
            {
                checknode(tNode1, Premlist);
            }
        }

        #endregion

        #region CreateRoleGroupTree 角色群組tree
        /// <summary>
        /// create RoleGroupTree treeview 角色群組tree
        /// </summary>
        private void CreateTreeRoleMenu()
        {
            // Fills TreeGroup, the same control used for groups, with role rows.
            // TreeGroup_SelectedNodeChanged therefore works for "R" as well and copies the chosen
            // Role_ID into ddlControl_IDf.
            TreeNode tRoot = new TreeNode();
            TreeGroup.Nodes.Clear();
            tRoot.Text = lblRoot.Text;
            tRoot.Value = "0";
            tRoot.NavigateUrl = "";
            tRoot.Target = "_Top";
            TreeGroup.Nodes.Clear();
            TreeGroup.Nodes.Add(tRoot);
            DataTable dt = sysRolePO.GetMenu();

            if (dt != null)
            {
                DataRow[] dr = dt.Select("Parent_Role_ID IS NULL", "Seq ASC");
                if (dr.Length > 0)
                {
                    foreach (DataRow data in dr)
                    {
                        CreateSubRoleMenu(dt, data, tRoot);
                    }
                }
            }
            // Clears any message left from earlier actions when the picker opens.
            lblmsg.Text = string.Empty;
            TreeGroup.ExpandAll();
        }

        /// <summary>
        /// create subGroup treeview node 角色群組tree
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="row"></param>
        /// <param name="tNode"></param>
        private void CreateSubRoleMenu(DataTable dt, DataRow row, TreeNode tNode)
        {
            // Same recursion as CreateSubGroupTree, keyed on Role_ID and Parent_Role_ID, with
            // Role_Name as text.
            DataRow[] drSub = dt.Select("Parent_Role_ID='" + row["Role_ID"] + "'", "Seq ASC");
            TreeNode node;
            if (drSub.Length > 0)
            {
                node = new TreeNode();
                node.Text = row["Role_Name"].ToString().Trim();
                node.Value = row["Role_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                tNode.ChildNodes.Add(node);

                foreach (DataRow dr in drSub)
                {
                    CreateSubRoleMenu(dt, dr, node);
                }

            }
            else
            {
                node = new TreeNode();
                node.Text = row["Role_Name"].ToString().Trim();
                node.Value = row["Role_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                tNode.ChildNodes.Add(node);

            }
        }
        #endregion
        #region button function  button処理

        /// <summary>
        /// On first load this only resets the type dropdown. The ID list is filled when a type is
        /// chosen.
        /// </summary>
        private void ddlADD()
        {
            //新增&設定控制項
            ddlControl_Types();
        }

        /// <summary>
        /// Setting SelectedValue to "" requires the list to contain an item whose value is empty.
        /// </summary>
        private void ddlControl_Types()
        {
            //新增&設定控制型態
            ddlControl_Typef.SelectedValue = "";        
        }

        /// <summary>
        /// Reloads the IDs available for the current type from the "Text"/"Value" columns returned
        /// by sysPermissionPO.ddlControl_ID.
        /// </summary>
        private void ddlControl_IDfs()
        {
            //新增&設定控制項目
            ddlControl_IDf.Items.Clear();
            ddlControl_IDf.DataSource = eAIWeb.BO.PO.sysPermissionPO.ddlControl_ID(ddlControl_Typef.SelectedValue.ToString().Trim());
            ddlControl_IDf.DataTextField = "Text";
            ddlControl_IDf.DataValueField = "Value";
            ddlControl_IDf.DataBind();
            // As with the type list, the bound data must include an empty value or this assignment
            // throws.
            ddlControl_IDf.SelectedValue = "";
        }
        #endregion

        /// <summary>
        /// ddlControl_Typef_SelectedIndexChanged 改變select刷新內容
        /// </summary>
        protected void ddlControl_Typef_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every type change clears the flag editor, shows only the picker button matching the
            // type and empties the right tree, so no earlier entry's data remains.
            useControl(false);
            if (ddlControl_Typef.SelectedValue.Trim() == "R")
            {
                btnUser.Visible = false;
                btnGroupSelect.Visible = false;
                btnRole.Visible = true;
            }
            if (ddlControl_Typef.SelectedValue.Trim() == "G")
            {
                btnUser.Visible = false;
                btnGroupSelect.Visible = true;
                btnRole.Visible = false;
            }
            if (ddlControl_Typef.SelectedValue.Trim() == "U")
            {
                btnUser.Visible = true;
                btnGroupSelect.Visible = false;
                btnRole.Visible = false;
            }
            // The ID dropdown stays disabled. The ID is set only through the picker dialogs
            // (TreeGroup or lstUser).
            ddlControl_IDf.Enabled = false;
            // With no type chosen, all picker buttons are hidden as well.
            if (string.IsNullOrEmpty(ddlControl_Typef.SelectedValue))
            {
                btnUser.Visible = false;
                btnGroupSelect.Visible = false;
                btnRole.Visible = false;
                ddlControl_IDf.Enabled = false;
            }

            TreePermMenu.Nodes.Clear();
            // The ID list is reloaded for the new type before the picker can assign a value from
            // it.
            ddlControl_IDfs();
            lblGroup.Visible = false; 
            lblGroupData.Visible = false; 
            lblRole.Visible = false; 
            lblRoleData.Visible = false; 
        }


        /// <summary>
        /// 按下群組選擇
        /// </summary>
        protected void btnGroupSelect_Click(object sender, EventArgs e)
        {
            // "G" loads groups and "R" loads roles into the same TreeGroup picker.
            if (ddlControl_Typef.SelectedValue.Trim() =="G")
            {
                CreateGroupTree();
            }
            if (ddlControl_Typef.SelectedValue.Trim() == "R")
            {
                CreateTreeRoleMenu();
            }
            // Selecting the root on the server raises no event. Because clicking an
            // already-selected node raises no SelectedNodeChanged either, pre-selecting the root
            // lets any real pick fire it.
            TreeGroup.Nodes[0].Select();
            // Re-runs the client function init() after the partial update, then opens the dialog
            // whose id ends in detailedit-form.
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=detailedit-form]').dialog('open')", true);
        }

        /// <summary>
        /// 選擇群組
        /// </summary>
        protected void TreeGroup_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Copies the picked node's value into ddlControl_IDf. ddlControl_IDfs must have loaded
            // that value, or the assignment throws.
            useControl(false); 
            ddlControl_IDf.SelectedValue = TreeGroup.SelectedValue.Trim();
            // CreatePermTree must run before checkLeftandreightNode, because the latter looks up
            // TreePermMenu paths.
            CreatePermTree();
            ScriptManager.RegisterStartupScript(UpdatePanel2, this.GetType(), "bind", @"init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=detailedit-form]').dialog('close')", true);
            TreeMenu.Nodes[0].Select();
            // All left checks are cleared so nothing checked for an earlier entry is carried into
            // an add.
            NodeCheckBox(TreeMenu.Nodes[0], false);
            checkLeftandreightNode(); 
            TreeMenu.Enabled = true;
        }


        /// <summary>
        /// 下拉選單控制項改變核選批次及Tree盒刷新
        /// </summary>
        protected void ddlControl_IDf_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The same refresh as a TreeGroup pick, without closing a dialog.
            useControl(false);
            CreatePermTree();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
            TreeMenu.Nodes[0].Select();
            NodeCheckBox(TreeMenu.Nodes[0], false);
            checkLeftandreightNode(); 
        }


        /// <summary>
        /// Tree盒被選取或取消時聯動右邊
        /// </summary>
        private void useControl(bool use)
        {
            // Both enables and unchecks. Callers passing true set the checked flags afterwards,
            // since this always clears them.
            btnDel.Enabled = use;
            btnEdit.Enabled = use;
            cbxDelete_Flag.Enabled = use;
            cbxDelete_Flag.Checked = false;
            cbxModify_Flag.Enabled = use;
            cbxModify_Flag.Checked = false;
            cbxNew_Flag.Enabled = use;
            cbxNew_Flag.Checked = false;
            cbxExport_Flag.Enabled = use;
            cbxExport_Flag.Checked = false;
        }

        /// <summary>
        /// 左邊目錄Tree盒選取動作
        /// </summary>
        protected void TreeMenu_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Puts the page into add mode and checks the selected node with all its descendants.
            TreeMenuSelected();
            NodeCheckBox(TreeMenu.SelectedNode, true);
            // A non-root node whose ValuePath already exists on the right is already assigned, so
            // adding is blocked with lblnoadderr. For example, selecting "0/F01" while
            // TreePermMenu contains "0/F01" disables btnEdit.
            if (TreeMenu.SelectedNode.Value.Trim() != "0")
            {
                if (TreePermMenu.FindNode(TreeMenu.SelectedNode.ValuePath) == null)
                {
                    lblmsg.Text = string.Empty; btnEdit.Enabled = true;
                }

                else
                {
                    lblmsg.Text = lblnoadderr.Text;
                    btnEdit.Enabled = false;
                }
            }
            // Repeated here because TreeMenuSelected and the lines above can re-enable the
            // buttons.
            if (!User.IsDeleteAuth)
            {
                btnDel.Enabled = false;
            }

            if (!User.IsNewAuth && !User.IsModifyAuth)
            {
                btnEdit.Enabled = false;
            }
        }

        /// <summary>
        /// 左邊目錄Tree盒選取動作方法
        /// </summary>
        private void TreeMenuSelected()
        {
            // ListControl.Text returns the SelectedValue, so add mode needs an ID to be chosen. A
            // new grant defaults to all four flags checked, and delete is off because nothing on
            // the left is stored yet.
            if (!string.IsNullOrEmpty(ddlControl_IDf.Text.Trim()))
            {

                this.ViewState["edit"] = "add";
                useControl(true);
                btnDel.Enabled = false;
                btnEdit.Enabled = true;
                lblmsg.Text = string.Empty;
                cbxNew_Flag.Checked = true;
                cbxDelete_Flag.Checked = true;
                cbxModify_Flag.Checked = true;
                cbxExport_Flag.Checked = true;
                
            }
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
            // The confirm prompt is rebuilt from lbldelmsg after each partial update.
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text); //刪除確認訊息
        }

        /// <summary>
        /// 右邊目錄Tree盒選取動作
        /// </summary>
        protected void TreePermMenu_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Selecting on the right switches to edit mode. The left tree is unchecked and its
            // root selected, so the left side holds no pending add.
            lblmsg.Text = string.Empty; 
            TreePermMenuelected();
            NodeCheckBox(TreePermMenu.SelectedNode, true);
            NodeCheckBox(TreeMenu.Nodes[0], false); 
            TreeMenu.Nodes[0].Select(); 
            if (!User.IsDeleteAuth)
            {
                btnDel.Enabled = false;
            }

            if (!User.IsNewAuth && !User.IsModifyAuth)
            {
                btnEdit.Enabled = false;
            }
        }

        /// <summary>
        /// 右邊目錄Tree盒選取動作方法
        /// </summary>
        private void TreePermMenuelected()
        {
            // Without a chosen ID this does nothing and the mode is left unchanged.
            if (!string.IsNullOrEmpty(ddlControl_IDf.Text.Trim()))
            {
                this.ViewState["edit"] = "edit";
                // A non-root node loads its stored rows and ORs their flags into the checkboxes.
                // For the root, the else branch enables everything for bulk edit or delete of
                // checked nodes.
                if (TreePermMenu.SelectedNode.Value != "0")
                {
                    useControl(true);
                    DataTable dt = sysPermissionPO.getFunctionData(TreePermMenu.SelectedNode.Value.Trim(), ddlControl_IDf.SelectedValue.Trim(), ddlControl_Typef.SelectedValue.Trim());
                    if (dt.Rows.Count > 0)
                    {
                        cbxDelete_Flag.Checked = false;
                        cbxModify_Flag.Checked = false;
                        cbxNew_Flag.Checked = false;
                        cbxExport_Flag.Checked = false;
                        foreach (DataRow dr in dt.Rows)
                        {
                            if ((bool)dr["Delete_Flag"])
                            {
                                cbxDelete_Flag.Checked = true;
                            }
                            if ((bool)dr["Modify_Flag"])
                            {
                                cbxModify_Flag.Checked = true;
                            }
                            if ((bool)dr["New_Flag"])
                            {
                                cbxNew_Flag.Checked = true;
                            }
                            if ((bool)dr["Export_Flag"])
                            {
                                cbxExport_Flag.Checked = true;
                            }
                        }
                        lblmsg.Text = string.Empty;
                        // Nodes that checknode locked (inherited or owned by another entry) show
                        // the flags read-only and explain why through lblnoPrem.
                        if (TreePermMenu.SelectedNode.ShowCheckBox == false)
                        {
                            btnDel.Enabled = false;
                            btnEdit.Enabled = false;
                            lblmsg.Text = lblnoPrem.Text;
                        }
                        else
                        {
                            btnDel.Enabled = true;
                        }
                    }
                    else
                    {
                        // With no rows for a "U" entry, there is nothing to edit. For "G" or "R"
                        // the controls stay enabled with all flags cleared.
                        if (ddlControl_Typef.SelectedValue.Trim()=="U")
                        {
                            btnDel.Enabled = false;
                            btnEdit.Enabled = false;  
                            cbxDelete_Flag.Checked = false;
                            cbxModify_Flag.Checked = false;
                            cbxNew_Flag.Checked = false;
                            cbxExport_Flag.Checked = false;
                            lblmsg.Text = lblnoPrem.Text;
                        }
                    }

                }
                else
                {
                    
                        // The root stands for no single function, so all flags and both buttons
                        // are opened for work on the checked nodes.
                        cbxExport_Flag.Enabled = true;
                        cbxDelete_Flag.Enabled = true;
                        cbxModify_Flag.Enabled = true;
                        cbxNew_Flag.Enabled = true;
                        btnEdit.Enabled = true;
                        btnDel.Enabled = true;
                   
                }
                ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text); //刪除確認訊息
            }
        }
        #region 下方確認盒
        /// <summary>
        /// btnDel_Click 刪除
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            // Builds a Function_ID/Control_ID table from the checked right-tree nodes and deletes
            // them only if there are rows and the user has delete rights. Both trees are then
            // recomputed so freed functions become addable on the left.
            DataTable dt = new DataTable();
            dt.Columns.Add("Function_ID");
            dt.Columns.Add("Control_ID");
            foreach (TreeNode tNode in TreePermMenu.Nodes[0].ChildNodes)
            {
                // Collection starts at the root's children, so the root itself is never sent.
                // Locked nodes were forced unchecked, so they are not collected.
                checknode(tNode, ref dt);
            }
            if (dt.Rows.Count > 0 && User.IsDeleteAuth)
            {
                sysPermissionPO.deldata(dt);
            }
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text); //刪除確認訊息
            lblmsg.Text = string.Empty;
            CreatePermTree();
            checkLeftandreightNode();
        }

        /// <summary>
        /// Pre-order walk over the right tree. For example, F01 checked with child F0101 checked
        /// adds (F01, id) then (F0101, id).
        /// </summary>
        private void checknode(TreeNode node, ref DataTable dt)
        {
            if (node.Checked)
            {
                DataRow row = dt.NewRow();
                row["Function_ID"] = node.Value.Trim();
                row["Control_ID"] = ddlControl_IDf.Text.Trim();
                dt.Rows.Add(row);
            }
            foreach (TreeNode tNode1 in node.ChildNodes)
            {
                checknode(tNode1, ref dt);
            }
        }

        /// <summary>
        /// btnEdit_Click 修改
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // The save path is chosen by the mode in ViewState["edit"], and each path also
            // requires its matching right. In either path, a save returning a count of 0 or less
            // shows the failure label.
            DataTable dt = new DataTable();
            dt.Columns.Add("Function_ID");
            if (this.ViewState["edit"].ToString() == "add" && User.IsNewAuth)
            {
                // Walks the whole left tree from its root, collecting the functions to grant
                // together with any missing ancestors.
                Addnode(TreeMenu.Nodes[0], ref dt);
                if (dt.Rows.Count > 0)
                {
                    if (sysPermissionPO.ADDdata(dt, ddlControl_IDf.SelectedValue.Trim(), ddlControl_Typef.SelectedValue.Trim(), 
                        cbxNew_Flag.Checked, cbxDelete_Flag.Checked, cbxModify_Flag.Checked, cbxExport_Flag.Checked,User.ID.Trim()) > 0)
                    {
                        // After a successful add the button is disabled until another left
                        // selection re-enables it.
                        lblmsg.Text = string.Empty; btnEdit.Enabled = false;//新增OK
                    }
                    else
                    {
                        lblmsg.Text = lblAdd.Text;
                    }
                }
            }
            if (this.ViewState["edit"].ToString() == "edit" && User.IsModifyAuth)
            {
                // Walks the right tree from its root, collecting checked, unlocked nodes. The
                // stored flags are replaced with the current checkbox values.
                editnode(TreePermMenu.Nodes[0], ref dt);
                if (dt.Rows.Count > 0)
                {
                    if (sysPermissionPO.Editdata(dt, ddlControl_IDf.SelectedValue.Trim(), cbxNew_Flag.Checked,
                        cbxDelete_Flag.Checked, cbxModify_Flag.Checked, cbxExport_Flag.Checked, User.ID.Trim()) > 0)
                    {
                        lblmsg.Text = lbleditOK.Text; //修改完成
                        cbxDelete_Flag.Checked = false;
                        cbxExport_Flag.Checked = false;
                        cbxModify_Flag.Checked = false;
                        cbxNew_Flag.Checked = false;
                    }
                    else
                    {
                        lblmsg.Text = lblEdit.Text; //修改失敗，請檢查資料正確性 !!
                    }
                }
            }

            // Rebuilds the right tree after either save, then unchecks the left and re-marks which
            // functions are already assigned.
            CreatePermTree();
            NodeCheckBox(TreeMenu.Nodes[0], false);
            TreeMenu.Nodes[0].Checked = false;
            checkLeftandreightNode();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text); //刪除確認訊息
        }

        /// <summary>
        /// Post-order walk. For each checked node with a visible checkbox, it climbs parent links
        /// up to the root (value "0"). Each node on that chain that is absent from the right tree
        /// and not yet in dt is added. For example, checking F0101 under F01 when the right tree
        /// has neither adds F0101 and F01. If F01 is already present, only F0101 is added.
        /// </summary>
        private void Addnode(TreeNode node, ref DataTable dt)
        {
            foreach (TreeNode tn in node.ChildNodes)
            {
                Addnode(tn, ref dt);
            }

            if (node.Checked)
            {
                if (node.ShowCheckBox == true)
                {
                    // The loop stops at value "0", so the root is never added. It relies on the
                    // root carrying that value.
                    for (TreeNode n = node; n.Value != "0"; n = n.Parent)
                    {
                        if (TreePermMenu.FindNode(n.ValuePath) == null)
                        {
                            // Checks dt for this Function_ID so ancestors shared by several
                            // checked leaves are added once.
                            DataRow[] drS = dt.Select(string.Format("Function_ID = '{0}'", n.Value.Trim()));
                            if (drS.Length < 1)
                            {
                                DataRow dr = dt.NewRow();
                                dr["Function_ID"] = n.Value.Trim();
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pre-order walk that collects checked nodes with visible checkboxes. Locked nodes are
        /// skipped even if checked.
        /// </summary>
        private void editnode(TreeNode node, ref DataTable dt)
        {
            if (node.Checked)
            {
                if (node.ShowCheckBox == true)
                {
                    DataRow dr = dt.NewRow();
                    dr["Function_ID"] = node.Value.Trim();
                    dt.Rows.Add(dr);
                }
            }
            foreach (TreeNode tNode1 in node.ChildNodes)
            {
                editnode(tNode1, ref dt);
            }
        }
        #endregion

        /// <summary>
        /// Clears the name and account filters and selects the root (value ""), so the first list
        /// is unfiltered by group. It then opens the dialog whose id ends in User-form.
        /// </summary>
        protected void btnUser_Click(object sender, EventArgs e)
        {
            txtAcuntf.Text = string.Empty;
            txtNamef.Text = string.Empty;
            TreeUserGroup.Nodes[0].Select();
            getUserList();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
            ScriptManager.RegisterStartupScript(UpdatePanel3, this.GetType(), "bind", @"init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=User-form]').dialog('open')", true);

        }

        private void getUserList()
        {
            lstUser.Items.Clear();
            // The list is filtered by the selected group node value, the name text and the account
            // text.
            lstUser.DataSource = sysPermissionPO.getUserList(TreeUserGroup.SelectedValue.Trim(), txtNamef.Text.Trim(), txtAcuntf.Text.Trim());
            lstUser.DataTextField = "Text";
            lstUser.DataValueField = "Value";
            lstUser.DataBind();
        }

        /// <summary>
        /// Replaces ddlControl_IDf's items with only the chosen user, so the SelectedValue
        /// assignment succeeds and CreatePermTree reads that user.
        /// </summary>
        protected void lstUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            useControl(false); 
            ddlControl_IDf.Items.Clear();
            DataTable dtNew = new DataTable();
            dtNew.Columns.Add("Text");
            dtNew.Columns.Add("Value");

            DataRow dr = dtNew.NewRow();
            dr["Text"] = lstUser.SelectedItem.Text;
            dr["Value"] = lstUser.SelectedItem.Value;
            dtNew.Rows.Add(dr);

            ddlControl_IDf.DataSource = dtNew;
            ddlControl_IDf.DataTextField = "Text";
            ddlControl_IDf.DataValueField = "Value";
            ddlControl_IDf.DataBind();
            ddlControl_IDf.SelectedValue = lstUser.SelectedItem.Value;

            DataTable dtUser = sysPermissionPO.getUserData(lstUser.SelectedItem.Value.Trim());
            if (dtUser.Rows.Count > 0)
            {
                // A database null arrives as DBNull, not null. Its ToString() is empty, so
                // IsNullOrEmpty hides the label in that case.
                if (dtUser.Rows[0]["GroupName"] == null || string.IsNullOrEmpty(dtUser.Rows[0]["GroupName"].ToString().Trim()))
                {
                    lblGroup.Visible = false; lblGroupData.Visible = false; lblGroupData.Text = string.Empty;
                }
                else
                {
                    lblGroup.Visible = true; lblGroupData.Visible = true;  lblGroupData.Text = dtUser.Rows[0]["GroupName"].ToString().Trim();
                }

                if (dtUser.Rows[0]["roleName"] == null || string.IsNullOrEmpty(dtUser.Rows[0]["roleName"].ToString().Trim()))
                {
                    lblRole.Visible = false; lblRoleData.Visible = false;  lblRoleData.Text = string.Empty;
                }
                else
                {
                    lblRole.Visible = true; lblRoleData.Visible = true;  lblRoleData.Text = dtUser.Rows[0]["roleName"].ToString().Trim();
                }
            }
            // Rebuilds the right tree, closes the dialog and re-marks the left tree, in the same
            // order as a TreeGroup pick.
            CreatePermTree();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", @"init();", true);
            ScriptManager.RegisterStartupScript(UpdatePanel3, this.GetType(), "bind", @"init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=User-form]').dialog('close')", true);
            TreeMenu.Nodes[0].Select();
            NodeCheckBox(TreeMenu.Nodes[0], false);
            checkLeftandreightNode(); 
            TreeMenu.Enabled = true;
        }

        /// <summary>
        /// Each filter change reloads the user list with all three current filters.
        /// </summary>
        protected void txtNamef_TextChanged(object sender, EventArgs e)
        {
            getUserList();
        }

        protected void txtAcuntf_TextChanged(object sender, EventArgs e)
        {
            getUserList();
        }

        protected void TreeUserGroup_SelectedNodeChanged(object sender, EventArgs e)
        {
            getUserList();
        }

        /// <summary>
        /// Raised by the client checkbox postback. Calling Select() on the server raises no
        /// SelectedNodeChanged, so add mode is entered here directly, and the new check state is
        /// pushed down to all descendants.
        /// </summary>
        protected void TreeMenu_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {
            e.Node.Select();
            TreeMenuSelected();
            NodeCheckBox(e.Node, e.Node.Checked);
            if (!User.IsNewAuth && !User.IsModifyAuth)
            {
                btnEdit.Enabled = false;
            }
        }

        /// <summary>
        /// Sets the node and every descendant to the same checked state, whether or not their
        /// checkboxes are visible.
        /// </summary>
        private void NodeCheckBox(TreeNode Node, bool check)
        {
                Node.Checked = check;
            foreach (TreeNode tNode1 in Node.ChildNodes)
            {
                tNode1.Checked = check;
                if (tNode1.ChildNodes.Count > 0)
                {
                    NodeCheckBox(tNode1, check);
                   
                }
            }
        
        }

        /// <summary>
        /// The right-tree counterpart: enters edit mode and cascades the check, keeping locked
        /// nodes unchecked.
        /// </summary>
        protected void TreePermMenu_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {
            e.Node.Select();
            TreePermMenuelected();
            NodeCheckBoxPrem(e.Node, e.Node.Checked);
            if (!User.IsDeleteAuth)
            {
                btnDel.Enabled = false;
            }

            if (!User.IsNewAuth && !User.IsModifyAuth)
            {
                btnEdit.Enabled = false;
            }
        }

        /// <summary>
        /// Checks only nodes that show a checkbox and forces the others off, recursing through
        /// both. For example, checking the root, with hidden child A above visible grandchild B,
        /// leaves A false and B true.
        /// </summary>
        private void NodeCheckBoxPrem(TreeNode Node, bool check)
        {
            if (Node.ShowCheckBox == true)
            {
                Node.Checked = check;
            }
            else
            {
                Node.Checked = false;
            }
            foreach (TreeNode tNode1 in Node.ChildNodes)
            {
                if (tNode1.ShowCheckBox == true)
                {
                    tNode1.Checked = check;
                }
                else
                {
                    tNode1.Checked = false;
                }
                NodeCheckBoxPrem(tNode1, check);
            }

        }

        private void checkLeftandreightNode()
        {
            // Starts at the root's children, so the left root keeps its checkbox.
            foreach (TreeNode node in TreeMenu.Nodes[0].ChildNodes)
            {
                PrecheckLeftandreightNode(node);
            }
        }

        /// <summary>
        /// A left node whose ValuePath exists on the right loses its checkbox; otherwise it gets
        /// one back. All are unchecked. For example, if the right tree holds "0/F01" and
        /// "0/F01/F0101", both left nodes are locked, while "0/F01/F0102" stays checkable.
        /// </summary>
        private void PrecheckLeftandreightNode(TreeNode node)
        {
            if (TreePermMenu.FindNode(node.ValuePath) == null)
            {
                node.ShowCheckBox = true;
                node.Checked = false;
            }
            else
            {
                node.ShowCheckBox = false;
                node.Checked = false;
            }
            foreach (TreeNode tn in node.ChildNodes)
            {
                PrecheckLeftandreightNode(tn);
            }

        }

    }
}
