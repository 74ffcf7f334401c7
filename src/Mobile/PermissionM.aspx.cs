/*
 * Lets a user pick a role, group or user and then grant or revoke menu functions for it, using two
 * trees. TreeMenu holds every function with checkboxes. TreePermMenu holds the functions loaded
 * for the chosen type and ID, and shows inherited entries without a checkbox. Handlers that pick
 * an ID or save a change rebuild TreePermMenu with CreatePermTree and then call
 * checkLeftandreightNode, which matches nodes by ValuePath and hides the TreeMenu checkbox of
 * every function already on the right. ViewState["edit"] records whether the last selection was on
 * the left ("add") or on the right ("edit").
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using eAIWeb.BO.PO;
using System.Drawing;
using eAIWeb.Mobile.BO;
using MenuPO = eAIWeb.Mobile.BO.MenuPO;

namespace eAIWeb.Mobile
{
    /// <summary>
    /// Code-behind for the permission page; the inherited User object supplies the IsDeleteAuth,
    /// IsNewAuth and IsModifyAuth flags that gate the delete and edit buttons.
    /// </summary>
    public class PermissionM : eAIWeb.BO.BasePage
    {
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected Label lblControl_Typef;
        protected DropDownList ddlControl_Typef;
        protected Label lblControl_IDf;
        protected DropDownList ddlControl_IDf;
        protected Button btnGroupSelect;
        protected Button btnUser;
        protected Label lblGroup;
        protected Label lblGroupData;
        protected Label lblMenu;
        protected Label lblMenuPre;
        /// <summary>
        /// Left tree: the full function menu with a checkbox on each node, used to pick functions
        /// to grant.
        /// </summary>
        protected TreeView TreeMenu;
        protected Label lblPerm;
        protected Button btnDel;
        protected Button btnEdit;
        protected Label lblmsg;
        /// <summary>
        /// Right tree: the functions loaded for the selected control type and ID, used to pick
        /// functions to revoke.
        /// </summary>
        protected TreeView TreePermMenu;
        protected Label lblhavechidenodeerr;
        /// <summary>
        /// In the shown code, lbldelmsg, lblAdd, lblnoPrem, lblfromGroup, lblfromRole, lblnoadderr,
        /// lblRoot and lblNoGroup are read only for their Text, as message, suffix or root-caption
        /// strings.
        /// </summary>
        protected Label lbldelmsg;
        protected Label lblEdit;
        protected Label lblAdd;
        protected Label lbleditOK;
        protected Label lblnoPrem;
        protected Label lblfromGroup;
        protected Label lblfromRole;
        protected Label lblnoadderr;
        protected Label lblRoot;
        protected Label lblNoGroup;
        protected UpdatePanel UpdatePanel2;
        /// <summary>
        /// Group tree shown in the group-selection dialog; selecting a node makes that group the
        /// current control ID.
        /// </summary>
        protected TreeView TreeGroup;
        protected UpdatePanel UpdatePanel3;
        /// <summary>
        /// Group tree in the user-selection dialog; the selected node's value filters lstUser.
        /// </summary>
        protected TreeView TreeUserGroup;
        protected Label lblNamef;
        protected TextBox txtNamef;
        protected Label lblAcuntf;
        protected TextBox txtAcuntf;
        protected ListBox lstUser;

        /// <summary>
        /// Page_Load runs before control events, so handlers that re-enable btnDel or btnEdit
        /// repeat the rights checks at the end of their own work.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlADD();
                // Initialised to an empty string so that btnEdit_Click can call ToString on it
                // before any tree selection sets a mode.
                ViewState["edit"] = "";

                CreateUserGroupTree();
                TreeUserGroup.SelectedNodeStyle.Font.Bold = true;
                TreeUserGroup.SelectedNodeStyle.BackColor = Color.LightGreen;

                CreateGroupTree();
                TreeGroup.SelectedNodeStyle.Font.Bold = true;
                TreeGroup.SelectedNodeStyle.BackColor = Color.LightGreen;

                CreateMenuTree();
                TreeMenu.SelectedNodeStyle.Font.Bold = true;
                TreeMenu.SelectedNodeStyle.BackColor = Color.LightGreen;

                TreePermMenu.SelectedNodeStyle.Font.Bold = true;
                TreePermMenu.SelectedNodeStyle.BackColor = Color.LightGreen;

                // Both action buttons stay disabled until a node is selected in one of the menu
                // trees.
                useControl(false);

            }
            // Runs on every request, first load and postback alike, so both trees keep their click
            // hooks.
            ReAddjavascirpt();
         
                // Applied after the first-load setup on every request, so a user without delete
                // rights never starts a request with Delete enabled.
                if (!User.IsDeleteAuth)
                {
                    btnDel.Enabled = false;
                }
                if (!User.IsNewAuth && !User.IsModifyAuth)
                {
                    btnEdit.Enabled = false;
                }

        }
        #region 事件
        /// <summary>
        /// TreeView checkbox clicks do not post back by themselves. Each tree gets an onclick
        /// handler that calls __doPostBack with the tree's ClientID when the clicked element is a
        /// checkbox input, and that postback raises the TreeNodeCheckChanged handlers.
        /// </summary>
        private void ReAddjavascirpt()
        {


            TreeMenu.Attributes["onclick"] = "var sender = (typeof(event.target) == 'undefined' ? event.srcElement : event.target); \r\n" +
                                                "                                                if(sender.tagName == 'INPUT' && sender.type == 'checkbox') \r\n" +
                                                            "                                                            __doPostBack('" + TreeMenu.ClientID + "','');";
            TreePermMenu.Attributes["onclick"] = "var sender = (typeof(event.target) == 'undefined' ? event.srcElement : event.target); \r\n" +
                                                "                                                if(sender.tagName == 'INPUT' && sender.type == 'checkbox') \r\n" +
                                                            "                                                            __doPostBack('" + TreePermMenu.ClientID + "','');";

        }
        #region GroupTree事件
        /// <summary>
        /// 定義群組表Tree
        /// </summary>
        private void CreateGroupTree()
        {
            // The root's value "0" is also the value TreeGroup_SelectedNodeChanged copies into
            // ddlControl_IDf when the root is picked.
            TreeNode root = new TreeNode();

            TreeGroup.Nodes.Clear();

            root.Text = lblRoot.Text;
            root.Value = "0";
            root.NavigateUrl = "";
            root.Target = "_Top";
            TreeGroup.Nodes.Clear();
            TreeGroup.Nodes.Add(root);
            DataTable dt = sysGroupPO.GetMenu();
            if (dt != null)
            {
                // Top-level groups are rows with a null Parent_Group_ID, taken in Seq order; each
                // one is expanded recursively below the root.
                DataRow[] rows = dt.Select("Parent_Group_ID IS NULL", "Seq ASC");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        CreateSubGroupTree(dt, row, root);
                    }
                }
            }
            TreeGroup.ExpandAll();
        }
        /// <summary>
        /// 定義群組表Sub Tree
        /// </summary>
        private void CreateSubGroupTree(DataTable dt, DataRow row, TreeNode tNode)
        {

            // Finds the direct children of this group by Parent_Group_ID. A group with children
            // gets Target "node" and recurses; a leaf gets Target "function". Both branches add
            // the same Text and Value, so only Target differs.
            DataRow[] dr = dt.Select("Parent_Group_ID='" + row["Group_ID"] + "'", "Seq ASC");
            if (dr.Length > 0)
            {
                TreeNode node = new TreeNode();
                node.Text = row["Group_Name"].ToString().Trim();
                node.Value = row["Group_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                tNode.ChildNodes.Add(node);
                foreach (DataRow r in dr)
                {
                    CreateSubGroupTree(dt, r, node);
                }
            }
            else
            {
                TreeNode node = new TreeNode();
                node.Text = row["Group_Name"].ToString().Trim();
                node.Value = row["Group_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                tNode.ChildNodes.Add(node);
            }
        }

        /// <summary>
        /// Builds the filter tree for the user dialog. Its first root has an empty value, which
        /// passes an empty group to getUserList. A second top-level node with the value "Null" is
        /// appended after the group hierarchy and is passed as the literal string "Null".
        /// </summary>
        private void CreateUserGroupTree()
        {
            TreeNode root = new TreeNode();
            root.Text = lblRoot.Text;
            root.Value = "";
            root.NavigateUrl = "";
            root.Target = "_Top";
            TreeUserGroup.Nodes.Clear();
            TreeUserGroup.Nodes.Add(root);
            DataTable dt = sysGroupPO.GetMenu();
            if (dt != null)
            {
                DataRow[] rows = dt.Select("Parent_Group_ID IS NULL", "Seq ASC");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        CreateSubGroupTree(dt, row, root);
                    }
                }
            }

            // Reuses the local variable for the second top-level node; the first root is already
            // attached to the tree.
            root = new TreeNode();
            root.Text = lblNoGroup.Text;
            root.Value = "Null";
            root.NavigateUrl = "";
            root.Target = "_Top";
            TreeUserGroup.Nodes.Add(root);
            TreeUserGroup.ExpandAll();
        }
        #endregion
        #region MenuTree事件
        /// <summary>
        /// Builds the full left-hand menu. The root value "0" and the Function_ID values below it
        /// must stay the same as in CreatePermTree, because the two trees are compared by
        /// ValuePath.
        /// </summary>
        private void CreateMenuTree()
        {
            TreeNode root = new TreeNode();
            root.Text = lblRoot.Text;
            root.Value = "0";
            root.NavigateUrl = "";
            root.Target = "_Top";
            root.ShowCheckBox = true;

            TreeMenu.Nodes.Clear();
            TreeMenu.Nodes.Add(root);
            DataTable dt = MenuPO.GetMenu();
            if (dt != null)
            {
                DataRow[] rows = dt.Select("Parent_ID IS NULL", "Seq ASC");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        CreateSubMenu(dt, row, root);
                    }
                }
            }
            TreeMenu.ExpandAll();
        }
        /// <summary>
        /// Same recursion as CreateSubGroupTree, keyed on Function_ID and Parent_ID, with a
        /// checkbox on every node. Because Value is the Function_ID, a node's ValuePath is the
        /// chain of IDs from the root, for example "0/A/B".
        /// </summary>
        private void CreateSubMenu(DataTable dt, DataRow row, TreeNode tNode)
        {

            DataRow[] dr = dt.Select("Parent_ID='" + row["Function_ID"] + "'", "Seq ASC");
            if (dr.Length > 0)
            {
                TreeNode node = new TreeNode();
                node.Text = row["Name"].ToString().Trim();
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                node.ShowCheckBox = true;
                tNode.ChildNodes.Add(node);
                foreach (DataRow r in dr)
                {
                    CreateSubMenu(dt, r, node);
                }
            }
            else
            {
                TreeNode node = new TreeNode();
                node.Text = row["Name"].ToString().Trim();
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                node.ShowCheckBox = true;
                tNode.ChildNodes.Add(node);
            }
        }
         #endregion
        #region PremTree事件

        /// <summary>
        /// Rebuilds the right tree from the menu rows that MenuPO returns for the selected ID and
        /// type, using the same node layout as TreeMenu, then marks inherited entries. Callers run
        /// checkLeftandreightNode after it so the left tree reflects the new right tree.
        /// </summary>
        private void CreatePermTree()
        {
            
            TreeNode root = new TreeNode();
            root.Text = lblRoot.Text;
            root.Value = "0";
            root.NavigateUrl = "";
            root.Target = "_Top";
            root.ShowCheckBox = true;

            TreePermMenu.Nodes.Clear();
            TreePermMenu.Nodes.Add(root);
            DataTable dt = MenuPO.GetMenu(ddlControl_IDf.SelectedValue.Trim(), ddlControl_Typef.SelectedValue.Trim());
            if (dt != null)
            {
                DataRow[] rows = dt.Select("Parent_ID IS NULL", "Seq ASC");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        CreateSubMenu(dt, row, root);
                    }
                }
            }
            // With no ID selected, no permission list is loaded and no node is marked.
            if (!string.IsNullOrEmpty(ddlControl_IDf.SelectedValue.Trim()))
            {
                DataTable Premlist = MenuPO.GetPremList(ddlControl_IDf.SelectedValue.Trim(), ddlControl_Typef.SelectedValue.Trim());
                foreach (TreeNode node in TreePermMenu.Nodes)
                {
                    // Starts at the root, so the root's value "0" is also looked up in the
                    // permission list.
                    checknode(node, Premlist);
                }
            }
            TreePermMenu.ExpandAll();
        }
        /// <summary>
        /// Looks up this node's Function_ID in the permission rows and hides its checkbox when the
        /// grant does not belong directly to the selected ID, then recurses into every child.
        /// Hidden checkboxes later block deletion in NodeCheckBoxPrem and TreePermMenuelected.
        /// </summary>
        private void checknode(TreeNode nodes, DataTable Premlist)
        {

            DataRow[] drs = Premlist.Select("Function_ID='" + nodes.Value.Trim() + "'");
            bool isURole=false;
            bool isUGroup = false;  
            
            if (drs.Length > 0)
            {
                foreach (DataRow dr in drs)
                {
                    // For a user, rows with Control_Type "R" or "G" only set flags. Each suffix is
                    // therefore appended at most once, even when several role or group rows match.
                    if (ddlControl_Typef.SelectedValue.Trim() == "U")
                    {
                        if (dr["Control_Type"].ToString().Trim() == "R")
                        {
                            isURole = true;
                        }
                        if (dr["Control_Type"].ToString().Trim() == "G")
                        {
                            isUGroup = true;

                        }
                    }
                    // For a group, every matching row whose Control_ID differs from the selected
                    // group appends that row's Group_Name. With two such rows, "Name" becomes
                    // "Name(G1)(G2)".
                    if (ddlControl_Typef.SelectedValue.Trim() == "G" && ddlControl_IDf.SelectedValue.Trim() != dr["Control_ID"].ToString().Trim())
                    {
                        nodes.Checked = false;
                        nodes.ShowCheckBox = false;
                        nodes.Text = string.Format("{0}({1})", nodes.Text, dr["Group_Name"].ToString().Trim());
                    }
                }
                // Rows for the selected ID itself leave both flags false, so the checkbox stays
                // visible and the grant can be revoked.
                if (isURole || isUGroup)
                {
                    nodes.ShowCheckBox = false;
                    nodes.Checked = false;
                    if (isURole)
                    {
                        nodes.Text = nodes.Text + lblfromRole.Text;
                    }
                    if (isUGroup)
                    {
                        nodes.Text = nodes.Text + lblfromGroup.Text;
                    }
                }
              
            }
            foreach (TreeNode childNode in nodes.ChildNodes)
            {
                checknode(childNode, Premlist);
            }
        }
        #endregion
        #region Dropdown清單
        private void ddlADD()
        {
            ddlControl_Types();
        }

        /// <summary>
        /// Setting SelectedValue to "" needs an item with an empty value in the list; the
        /// ListControl setter throws when no item matches.
        /// </summary>
        private void ddlControl_Types()
        {
            ddlControl_Typef.SelectedValue = "";
        }
        /// <summary>
        /// Reloads the ID list for the current type. Its data must contain an item with an empty
        /// value, or the SelectedValue assignment after DataBind throws.
        /// </summary>
        private void ddlControl_IDfs()
        {
            ddlControl_IDf.Items.Clear();
            ddlControl_IDf.DataSource = sysPermissionPO.ddlControl_ID(ddlControl_Typef.SelectedValue.ToString().Trim());
            ddlControl_IDf.DataTextField = "Text";
            ddlControl_IDf.DataValueField = "Value";
            ddlControl_IDf.DataBind();
            ddlControl_IDf.SelectedValue = "";
        }
        #endregion

       
        #endregion

        /// <summary>
        /// Changing the type discards the current selection: the buttons are disabled, the right
        /// tree is cleared and the ID list is reloaded. "R" shows neither picker button, "G" shows
        /// the group picker and "U" shows the user picker.
        /// </summary>
        protected void ddlControl_Typef_SelectedIndexChanged(object sender, EventArgs e)
        {
            useControl(false);

            if (ddlControl_Typef.SelectedValue.Trim() == "R")
            {
                btnUser.Visible = false;
                btnGroupSelect.Visible = false;
            }
            if (ddlControl_Typef.SelectedValue.Trim() == "G")
            {
                btnUser.Visible = false;
                btnGroupSelect.Visible = true;

            }
            if (ddlControl_Typef.SelectedValue.Trim() == "U")
            {
                btnUser.Visible = true;
                btnGroupSelect.Visible = false;
            }

            // The ID dropdown is disabled for every type at this point.
            ddlControl_IDf.Enabled = false;
            if (string.IsNullOrEmpty(ddlControl_Typef.SelectedValue))
            {
                btnUser.Visible = false;
                btnGroupSelect.Visible = false;

                ddlControl_IDf.Enabled = false;
            }

            TreePermMenu.Nodes.Clear();

            ddlControl_IDfs();

            // The user's group caption is hidden until a user is picked again.
            lblGroup.Visible=false;
            lblGroupData.Visible=false;
        }

        /// <summary>
        /// Opens the group-selection dialog with the root node preselected. The "init();" script is
        /// registered for UpdatePanel1 and the dialog is opened with jQuery UI's dialog call on the
        /// element whose id ends in detailedit-form.
        /// </summary>
        protected void btnGroupSelect_Click(object sender, EventArgs e)
        {
            if (ddlControl_Typef.SelectedValue.Trim() == "G")
            {
                CreateGroupTree();
            }
          
            TreeGroup.Nodes[0].Select();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=detailedit-form]').dialog('open')", true);
            

        }

        /// <summary>
        /// Makes the chosen group the current ID, rebuilds the right tree, closes the dialog, and
        /// unchecks and resyncs the left tree.
        /// </summary>
        protected void TreeGroup_SelectedNodeChanged(object sender, EventArgs e)
        {
            useControl(false);


            // The group value must exist in ddlControl_IDf's items, which ddlControl_IDfs bound
            // for type "G"; the SelectedValue setter throws otherwise.
            ddlControl_IDf.SelectedValue = TreeGroup.SelectedValue.Trim();
            CreatePermTree();
            ScriptManager.RegisterStartupScript(UpdatePanel2, this.GetType(), "bind", "init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=detailedit-form]').dialog('close')", true);
            TreeMenu.Nodes[0].Select();
            // Clears every check in the left tree so that no checks left from the previous ID are
            // carried into an add.
            NodeCheckBox(TreeMenu.Nodes[0], false);
            checkLeftandreightNode();
            TreeMenu.Enabled = true;
        }
       

        protected void ddlControl_IDf_SelectedIndexChanged(object sender, EventArgs e)
        {
            useControl(false);
            // Picking an ID from the dropdown follows the same rebuild and resync sequence as
            // picking a group in the dialog.
            CreatePermTree();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
            TreeMenu.Nodes[0].Select();
            NodeCheckBox(TreeMenu.Nodes[0], false);
            checkLeftandreightNode();
        }

        private void useControl(bool use)
        {
            btnDel.Enabled = use;
            btnEdit.Enabled = use;
        }

        /// <summary>
        /// Selecting a left node switches to add mode and checks that node together with its whole
        /// subtree.
        /// </summary>
        protected void TreeMenu_SelectedNodeChanged(object sender, EventArgs e)
        {

            TreeMenuSelected();
            NodeCheckBox(TreeMenu.SelectedNode, true);
            // The root is skipped. Any other node already present in the right tree under the same
            // ValuePath cannot be added, so Edit is disabled and lblnoadderr's text is shown.
            if (TreeMenu.SelectedNode.Value.Trim() != "0")
            {
                if (TreePermMenu.FindNode(TreeMenu.SelectedNode.ValuePath) == null)
                {             
                    lblmsg.Text = "";
                    btnEdit.Enabled = true;

                }
                else
                {
                    lblmsg.Text = lblnoadderr.Text;
                    btnEdit.Enabled = false;
                }
            }
          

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
        /// Add mode is entered only when an ID is selected (ListControl.Text returns the selected
        /// value). Delete is disabled because deletion works on the right tree.
        /// </summary>
        private void TreeMenuSelected()
        {
            if (!string.IsNullOrEmpty(ddlControl_IDf.Text.Trim()))
            {
                ViewState["edit"] = "add";
                useControl(true);
                btnDel.Enabled = false;
                btnEdit.Enabled = true;
                lblmsg.Text = "";

            }
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
            // The delete button's confirm prompt is rebuilt from lbldelmsg; returning false from
            // it cancels the postback.
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }

        /// <summary>
        /// Selecting a right node checks that node and its subtree, and clears every check on the
        /// left so that only the right-hand selection is pending.
        /// </summary>
        protected void TreePermMenu_SelectedNodeChanged(object sender, EventArgs e)
        {

            lblmsg.Text = "";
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
        /// Switches to edit mode and decides whether the selected grant can be removed. A grant row
        /// found for this ID whose node has a hidden checkbox (ShowCheckBox is a nullable bool
        /// here) is inherited, so both buttons are disabled. For a user with no grant row, both are
        /// disabled as well. Selecting the root enables both buttons.
        /// </summary>
        private void TreePermMenuelected()
        {
            if (!string.IsNullOrEmpty(ddlControl_IDf.Text.Trim()))
            {
                 ViewState["edit"] = "edit";
                 if (TreePermMenu.SelectedNode.Value != "0")
                {
                    useControl(true);

                    DataTable dt = MenuPO.getFunctionData(TreePermMenu.SelectedNode.Value.Trim(), ddlControl_IDf.SelectedValue.Trim(), ddlControl_Typef.SelectedValue.Trim());
                    if (dt.Rows.Count > 0)
                    {
                        lblmsg.Text = "";
                        if (TreePermMenu.SelectedNode.ShowCheckBox == false && TreePermMenu.SelectedNode.ShowCheckBox != null)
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
                    else if (ddlControl_Typef.SelectedValue.Trim() == "U")
                    {
                        btnDel.Enabled = false;
                        btnEdit.Enabled = false;
                        lblmsg.Text = lblnoPrem.Text;
                    }
                }
                 else
                 {
                     btnEdit.Enabled = true;
                     btnDel.Enabled = true;
                 }
                ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);

            }
        }

        /// <summary>
        /// Collects every checked node below the right tree's root, paired with the selected ID,
        /// and deletes those rows only when the user has delete rights. The right tree is rebuilt
        /// and the left tree resynced whether or not anything was deleted.
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            DataTable selectlist = new DataTable();
            selectlist.Columns.Add("Function_ID");
            selectlist.Columns.Add("Control_ID");

            foreach (TreeNode node in TreePermMenu.Nodes[0].ChildNodes)
            {
                // Calls the overload that takes the table by ref, which collects checked nodes
                // rather than marking inherited ones.
                checknode(node, ref selectlist);
            }
            if (selectlist.Rows.Count > 0 && User.IsDeleteAuth)
            {
                MenuPO.deldata(selectlist);
            }
           
                ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
                lblmsg.Text = "";
           
            CreatePermTree();
            checkLeftandreightNode();
        }
        /// <summary>
        /// Pre-order walk that adds one row per checked node. Nodes without a checkbox are kept
        /// unchecked by NodeCheckBoxPrem, so they are not collected.
        /// </summary>
        private void checknode(TreeNode node, ref DataTable dt)
        {
            if (node.Checked)
            {
                DataRow dr = dt.NewRow();
                dr["Function_ID"] = node.Value.Trim();
                dr["Control_ID"] = ddlControl_IDf.Text.Trim();
                dt.Rows.Add(dr);
            }
            foreach (TreeNode childNode in node.ChildNodes)
            {
                checknode(childNode, ref dt);
            }
        }
        /// <summary>
        /// Saves only in "add" mode and only with new-record rights; in any other mode, including
        /// "edit", the click just rebuilds both trees. On success Edit is disabled, and a zero
        /// result shows lblAdd's text.
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            DataTable AddList = new DataTable();
            AddList.Columns.Add("Function_ID");
          
                if (ViewState["edit"].ToString() == "add" && User.IsNewAuth)
                {   
                    // Starts from the left root so every checked function anywhere in the tree is
                    // considered.
                    Addnode(TreeMenu.Nodes[0], ref AddList);
                    if (AddList.Rows.Count > 0)
                    {
                                     if (MenuPO.ADDdata(AddList, ddlControl_IDf.SelectedValue.Trim(),ddlControl_Typef.SelectedValue.Trim()) > 0)
                                    {
                                        lblmsg.Text = "";
                                        btnEdit.Enabled = false;
                                    }
                                    else
                                    {
                                        lblmsg.Text = @lblAdd.Text;
                                    }
                            
                    }
                }
               
              
            
            CreatePermTree();
            NodeCheckBox(TreeMenu.Nodes[0], false);
            // The root is unchecked explicitly after the recursive clear, before the left tree is
            // resynced against the new right tree.
            TreeMenu.Nodes[0].Checked = false;
            checkLeftandreightNode();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }
        /// <summary>
        /// Post-order walk over the left tree. For each checked node that still shows a checkbox,
        /// it climbs toward the root (value "0", which stops the loop) and adds every node on the
        /// way that is not already in the right tree or in the table. Example: checking C under B
        /// under A, with A already granted, adds C and then B. A checked root adds nothing.
        /// </summary>
        private void Addnode(TreeNode node, ref DataTable dt)
        {
            foreach (TreeNode childNode in node.ChildNodes)
            {
                Addnode(childNode, ref dt);
            }
                if (node.Checked)
                {
                    if (node.ShowCheckBox == true)
                    {

                        for (TreeNode p = node; p.Value != "0";p=p.Parent)
                        {
                            if (TreePermMenu.FindNode(p.ValuePath) == null)
                            {
                                // This duplicate check keeps a shared ancestor to one row when
                                // several of its descendants are checked.
                                DataRow[] drsedit = dt.Select(string.Format("Function_ID = '{0}'", p.Value.Trim()));
                                if (drsedit.Length < 1)
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["Function_ID"] = p.Value.Trim();
                                    dt.Rows.Add(dr);
                                }
                            }
                        }
                
                       
                    }
                }
            

            
            
        }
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
            foreach (TreeNode childNode in node.ChildNodes)
            {
                editnode(childNode, ref dt);
            }
        }

        /// <summary>
        /// Clears the name and account filters, selects the unfiltered root and loads the user list
        /// before opening the dialog whose id ends in User-form.
        /// </summary>
        protected void btnUser_Click(object sender, EventArgs e)
        {
            txtAcuntf.Text = string.Empty;
            txtNamef.Text = string.Empty;
            TreeUserGroup.Nodes[0].Select();
            getUserList();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
            ScriptManager.RegisterStartupScript(UpdatePanel3, this.GetType(), "bind", "init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=User-form]').dialog('open')", true);

        }

        /// <summary>
        /// The list is filtered by the selected group node's value together with the trimmed name
        /// and account texts.
        /// </summary>
        private void getUserList()
        {
            lstUser.Items.Clear();
            lstUser.DataSource = sysPermissionPO.getUserList(TreeUserGroup.SelectedValue.Trim(), txtNamef.Text.Trim(), txtAcuntf.Text.Trim());
            lstUser.DataTextField = "Text";
            lstUser.DataValueField = "Value";
            lstUser.DataBind();
        }

        /// <summary>
        /// Replaces the ID dropdown's items with a single entry for the chosen user, so that
        /// setting SelectedValue to that user's value matches an item. The method then shows the
        /// user's group and rebuilds the trees.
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
                // A database null reaches here as DBNull rather than null; its ToString gives an
                // empty string, so the emptiness check also hides the caption in that case.
                if (dtUser.Rows[0]["GroupName"] == null || string.IsNullOrEmpty(dtUser.Rows[0]["GroupName"].ToString().Trim()))
                {
                    lblGroup.Visible = false;
                    lblGroupData.Visible = false;
                    lblGroupData.Text = "";
                }
                else
                {
                    lblGroup.Visible = true;
                    lblGroupData.Visible = true;
                    lblGroupData.Text = dtUser.Rows[0]["GroupName"].ToString().Trim();
                }
            }
            // Rebuilt after the dropdown holds the user, because CreatePermTree reads the ID from
            // ddlControl_IDf.
            CreatePermTree();
            ScriptManager.RegisterStartupScript(UpdatePanel1, this.GetType(), "bind", "init();", true);
            ScriptManager.RegisterStartupScript(UpdatePanel3, this.GetType(), "bind", "init();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=User-form]').dialog('close')", true);
            TreeMenu.Nodes[0].Select();
            NodeCheckBox(TreeMenu.Nodes[0], false);
            checkLeftandreightNode();
            TreeMenu.Enabled = true;
        }


        /// <summary>
        /// The name and account filter boxes and the group tree each refresh the user list on
        /// change.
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
        /// Raised by the client-side postback from ReAddjavascirpt. The node is selected, add mode
        /// is entered, and the node's new check state is copied to all its descendants.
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
        /// checkboxes are shown.
        /// </summary>
        private void NodeCheckBox(TreeNode Node,bool check)
        {
            Node.Checked = check;

            foreach (TreeNode nodeChild in Node.ChildNodes)
            {
                nodeChild.Checked = check;

                if (nodeChild.ChildNodes.Count > 0)
                {
                    NodeCheckBox(nodeChild, check);
                }
            }
        }

        /// <summary>
        /// Same flow as the left tree's check handler, but it cascades with NodeCheckBoxPrem, so
        /// inherited nodes stay unchecked.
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
        /// Like NodeCheckBox, but a node whose ShowCheckBox is not true (false or null) is always
        /// forced unchecked. Inherited grants therefore never reach the delete list, even when an
        /// ancestor is checked.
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
            

            foreach (TreeNode nodeChild in Node.ChildNodes)
            {

                if (nodeChild.ShowCheckBox == true)
                {
                    nodeChild.Checked = check;
                }
                else
                {
                    nodeChild.Checked = false;
                }

                NodeCheckBoxPrem(nodeChild, check);


            }
        }
        /// <summary>
        /// Walks the left tree below its root and, for each node, decides from the right tree
        /// whether it can still be added.
        /// </summary>
        private void checkLeftandreightNode()
        {
            foreach (TreeNode node in TreeMenu.Nodes[0].ChildNodes)
            {
                PrecheckLeftandreightNode(node);
            
            }
        }
        /// <summary>
        /// A node whose ValuePath exists in the right tree is already granted, so its checkbox is
        /// hidden. Otherwise its checkbox is shown. Both cases leave the node unchecked. Matching
        /// works because both trees use root "0" and Function_ID values, for example "0/A/B" in
        /// each.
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

            foreach (TreeNode childNode in node.ChildNodes)
            {
                PrecheckLeftandreightNode(childNode);
            }
        }
    }
}
