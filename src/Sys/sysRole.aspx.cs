/*
 * Maintains a role hierarchy and each role's data permissions over groups. TreeRole lists roles
 * under a root node of value "0", nested by Parent_Role_ID and ordered by Seq; TreeView1 lists
 * groups with checkboxes that stand for the selected role's permissions. Selecting a role fills
 * the form, Add or Edit sets a mode kept in ViewState["edit"], and Save writes the role and, when
 * DBAccess.GetDataPrem is true, its checked groups. ViewState["checkname"] holds the role's name
 * as loaded, so saving it unchanged passes the duplicate-name check. Up and Down swap Seq with a
 * neighbouring sibling.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using eAIWeb.BO.PO;
using eAIWeb.BO;
namespace eAIWeb.Sys{
    public partial class sysRole :BasePage{
        protected void Page_Load(object sender, EventArgs e){
            if (!Page.IsPostBack){
                //無權限隱藏...
                if (!LicenseInfo.GetLicense().Group){
                    lblGroupPrem.Visible = false;
                    TreeView1.Visible = false;
                }
                // The role tree must be built before contralnouse runs, because that method
                // selects its root node by value "0".
                CreateTreeRoleMenu();
                TreeRole.SelectedNodeStyle.Font.Bold = true;
                TreeRole.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                CreateMenu();
                TreeView1.SelectedNodeStyle.Font.Bold = true;
                TreeView1.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                contralnouse();
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
                // Starts in no mode, so Save neither adds nor edits until Add or Edit sets the
                // mode.
                ViewState["edit"] = "";
                ddlParent_IDs();
                // btnuse(false) leaves only Add possibly enabled, by the new right; the three
                // checks below then turn off buttons for rights the user lacks.
                btnuse(false);
                TreeView1.Enabled = false;
                // The permission tree is also hidden when DBAccess.GetDataPrem is false, even if
                // the license allows groups.
                if (!DBAccess.GetDataPrem())
                {
                    lblGroupPrem.Visible = false;
                    TreeView1.Visible = false;
                }

                if (User.IsDeleteAuth == false)
                {
                    btnDel.Enabled = false;
                }
                if (User.IsModifyAuth == false)
                {
                    btnEdit.Enabled = false;
                }
                if (User.IsNewAuth == false)
                {
                    btnAdd.Enabled = false;
                }

                ReAddjavascirpt();   //搜尋Tree節點需將js再加入...
            }
        }
        /// <summary>
        /// 重新加部份js
        /// </summary>
        private void ReAddjavascirpt()
        {
            // TreeView checkbox clicks do not post back by themselves; this client handler posts
            // back with the tree's client id when the clicked element is a checkbox, which lets
            // TreeView1_TreeNodeCheckChanged run on the server. It uses event.target and falls
            // back to event.srcElement where target is undefined.
            TreeView1.Attributes["onclick"] = @"var sender = (typeof(event.target) == 'undefined' ? event.srcElement : event.target); 
                                                if(sender.tagName == 'INPUT' && sender.type == 'checkbox') 
                                                            __doPostBack('" + TreeView1.ClientID + @"','');";
        }
        /// <summary>
        ///TreeRole節點選取狀態
        /// </summary>
        protected void TreeRole_SelectedNodeChanged(object sender, EventArgs e){
            // Choosing the root clears the form so that Add creates a top-level role; Up and Down
            // are disabled because the root has no siblings to swap with.
            if (TreeRole.SelectedNode.Value == "0"){              
                txtRole_ID.Text = "0";
                txtRole_Name.Text = string.Empty;
                txtRole_Depiction.Text = string.Empty;
                ViewState["checkname"] = "";
                ddlParent_Role_ID.Text = string.Empty;
                btnuse(true);
                btnSave.Enabled = false;
                btnCancel.Enabled = false;
                btnAdd.Enabled = true;
                txtSeq.Text = string.Empty;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
            }
            else{
                btnUp.Enabled = true;
                btnDown.Enabled = true ;
                // Loads the selected role's data by its Role_ID; only the first returned row is
                // used.
                DataTable tempDT = sysRolePO.GetNodeData(TreeRole.SelectedNode.Value.Trim());
                if (tempDT.Rows.Count > 0){
                    DataRow tempRow = tempDT.Rows[0];
                    txtRole_ID.Text = tempRow["Role_ID"].ToString().Trim();
                    txtRole_Name.Text = tempRow["Role_Name"].ToString().Trim();
                    txtRole_Depiction.Text = tempRow["Role_Depiction"].ToString().Trim();
                    ViewState["checkname"] = tempRow["Role_Name"].ToString().Trim();
                    txtSeq.Text = tempRow["Seq"].ToString().Trim();
                    ddlParent_Role_ID.SelectedValue = (tempRow["Parent_Role_ID"] == null ? "" : tempRow["Parent_Role_ID"].ToString().Trim());
                    tempRow = null;
                    btnuse(true);
                    btnSave.Enabled = false;
                    btnCancel.Enabled = false;
                    btnAdd.Enabled = true;
                    lblmsg.Text = string.Empty;
                    // Rebuilds the group tree with nothing checked, then marks it for this role
                    // when data permissions are on.
                    CreateMenu();
                    if (DBAccess.GetDataPrem())
                    {
                        foreach (TreeNode tn in TreeView1.Nodes)
                        {
                            checknode(tn, txtRole_ID.Text.Trim());
                        }
                    }
                }
                else{
                    txtRole_ID.Text = string.Empty;
                    txtRole_Name.Text = string.Empty;
                    txtRole_Depiction.Text = string.Empty;
                    ViewState["checkname"] = "";
                    ddlParent_Role_ID.Text = string.Empty;
                    // When no row is found, the fields are cleared and an error is shown, but the
                    // button handling below still runs.
                    lblmsg.Text = lblgetnodeerr.Text;    //取Group資料有誤！
                 }
            }
            // Whatever the branch set, the page ends in view mode: fields locked, Save and Cancel
            // off, Add by the new right, Edit and Delete on, and then each cut back by the user's
            // rights.
            btnuse(false);
            ViewState["edit"] = "";
            txtRole_Name.Enabled = false;
            txtRole_Depiction.Enabled = false ;
            TreeView1.Enabled = false;
            btnEdit.Enabled = true;
            btnDel.Enabled = true;

            if (User.IsDeleteAuth == false)
            {
                btnDel.Enabled = false;
            }
            if (User.IsModifyAuth == false)
            {
                btnEdit.Enabled = false;
            }
            if (User.IsNewAuth == false)
            {
                btnAdd.Enabled = false;
            }
        }
        /// <summary>
        /// TreeRole
        /// </summary>
        private void CreateTreeRoleMenu(){
            // Rebuilds the role tree from scratch under a root node of value "0" whose text comes
            // from lblRoot.
            System.Web.UI.WebControls.TreeNode rootNode = new System.Web.UI.WebControls.TreeNode();

            TreeRole.Nodes.Clear();
            rootNode.Text =lblRoot.Text;    //"組織"
            rootNode.Value = "0";
            rootNode.NavigateUrl = "";
            rootNode.Target = "_Top";

            TreeRole.Nodes.Clear();
            TreeRole.Nodes.Add(rootNode);

            DataTable dt = sysRolePO.GetMenu();

            if (dt != null){
                // Top-level roles are those with a null Parent_Role_ID, in ascending Seq; for
                // example, rows B (Seq 0) and A (Seq 1) with no parent plus C under A give root >
                // B, A > C.
                DataRow[] rows = dt.Select("Parent_Role_ID IS NULL", "Seq ASC");
                if (rows.Length > 0){
                    foreach (DataRow row in rows){
                        CreateSubRoleMenu(dt, row, rootNode);
                    }
                }
            }
            lblmsg.Text = string.Empty;

            TreeRole.ExpandAll();
        }
        /// <summary>
        /// TreeRole
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="row"></param>
        /// <param name="tNode"></param>
        private void CreateSubRoleMenu(DataTable dt, DataRow row, System.Web.UI.WebControls.TreeNode tNode){
            // Children of this row are found by a string filter on its Role_ID and sorted by Seq,
            // and recursion descends until a row has no children.
            DataRow[] rows = dt.Select("Parent_Role_ID='" + row["Role_ID"] + "'", "Seq ASC");
            if (rows.Length > 0){
                System.Web.UI.WebControls.TreeNode node = new System.Web.UI.WebControls.TreeNode();
                node.Text = row["Role_Name"].ToString().Trim();
                node.Value = row["Role_ID"].ToString().Trim();
                node.NavigateUrl = "";
                // Roles with children get Target "node" and leaves get "function"; text and value
                // are filled the same way in both branches.
                node.Target = "node";
                tNode.ChildNodes.Add(node);
                foreach (DataRow childRow in rows){
                    CreateSubRoleMenu(dt, childRow, node);
                }
            }
            else{
                System.Web.UI.WebControls.TreeNode node = new System.Web.UI.WebControls.TreeNode();
                node.Text = row["Role_Name"].ToString().Trim();
                node.Value = row["Role_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                tNode.ChildNodes.Add(node);
            }
        }
        /// <summary>
        /// 權限設定TreeView
        /// </summary>
        private void CreateMenu(){         
           // Rebuilds the group tree from sysGroupPO.GetMenu under a root of value "0"; every
           // node, the root included, starts with a visible, unchecked checkbox.
           System.Web.UI.WebControls.TreeNode rootNode = new System.Web.UI.WebControls.TreeNode();

            TreeView1.Nodes.Clear();
            rootNode.Text = lblRoot.Text;    //"組織"
            rootNode.Value = "0";
            rootNode.NavigateUrl = "";
            rootNode.Target = "_Top";
            rootNode.ShowCheckBox = true;
            rootNode.Checked = false;

            TreeView1.Nodes.Clear();
            TreeView1.Nodes.Add(rootNode);

            DataTable dt = sysGroupPO.GetMenu();

            if (dt != null){
                // Top-level groups are taken without a sort order, so they keep the table's row
                // order, while children are sorted by Seq in CreateSubMenu.
                DataRow[] rows = dt.Select("Parent_Group_ID IS NULL");
                if (rows.Length > 0){
                    foreach (DataRow row in rows){
                        CreateSubMenu(dt, row, rootNode);
                    }
                }
            }
            lblmsg.Text = string.Empty;

            TreeView1.ExpandAll();
        }
        /// <summary>
        /// 權限設定TreeView
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="row"></param>
        /// <param name="tNode"></param>
        private void CreateSubMenu(DataTable dt, DataRow row, System.Web.UI.WebControls.TreeNode tNode){
            DataRow[] rows = dt.Select("Parent_Group_ID='" + row["Group_ID"] + "'", "Seq ASC");
            if (rows.Length > 0){
                System.Web.UI.WebControls.TreeNode node = new System.Web.UI.WebControls.TreeNode();
                node.Text = row["Group_Name"].ToString().Trim();
                node.Value = row["Group_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                node.ShowCheckBox = true;
                node.Checked = false;
                tNode.ChildNodes.Add(node);
                foreach (DataRow childRow in rows){
                    CreateSubMenu(dt, childRow, node);
                }
            }
            else{
                System.Web.UI.WebControls.TreeNode node = new System.Web.UI.WebControls.TreeNode();
                node.Text = row["Group_Name"].ToString().Trim();
                node.Value = row["Group_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                node.ShowCheckBox = true;
                node.Checked = false;
                tNode.ChildNodes.Add(node);
            }
        }
        /// <summary>
        /// 上層
        /// </summary>
        private void ddlParent_IDs(){
            ddlParent_Role_ID.Items.Clear();
            // The parent list is bound from the Text and Value columns of
            // sysRolePO.ddlParent_Role, and it is rebound after each add, edit or delete so it
            // lists the current roles.
            ddlParent_Role_ID .DataSource = sysRolePO.ddlParent_Role();
            ddlParent_Role_ID .DataTextField = "Text";
            ddlParent_Role_ID .DataValueField = "Value";
            ddlParent_Role_ID.DataBind();
        }
        /// <summary>
        /// 取消
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e){
            lblmsg.Text = string.Empty;
            // Resets the form to the root selection and rebuilds the group tree to drop any checks
            // made while editing.
            contralnouse();
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
            btnuse(false);
            TreeView1.Enabled = false;
            CreateMenu();//去掉prem勾選...
        }
        /// <summary>
        /// 新增按鈕。
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e){
            
            // Adding under the root creates a top-level role with an empty parent; otherwise the
            // selected role becomes the parent, and sysRolePO.countseq gives the new Seq among its
            // children.
            if (txtRole_ID.Text.Trim() == "0"){
                ddlParent_Role_ID.Text = string.Empty;
                txtSeq.Text = sysRolePO.countseq(string.Empty).ToString();  //不管用哪個值得seq都是0 所以這裡先用string.empty
            }
            else{
                ddlParent_Role_ID.SelectedValue = txtRole_ID.Text.Trim();
                txtSeq.Text = sysRolePO.countseq(txtRole_ID.Text.Trim()).ToString();
            }
            txtRole_Name.Text = string.Empty;
            txtRole_Name.Enabled = true;
            txtRole_Depiction.Text = string.Empty;
            txtRole_Depiction.Enabled = true;
            ViewState["checkname"] = "";
            // Save reads this mode; the stored name stays empty, so any name not already in use
            // passes the duplicate check.
            ViewState["edit"] = "add";
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
            btnSave.Enabled = true;
            btnCancel.Enabled = true;
            //這裡將儲存和取消解開...新增 修改 刪除暫不能按...
            btnAdd.Enabled = false;
            btnEdit.Enabled = false;
            btnDel.Enabled = false;
            // The group tree is rebuilt and cleared so a new role starts with no permissions, and
            // it becomes editable only when data permissions are on.
            CreateMenu();
            if (DBAccess.GetDataPrem())
            {
                clearPremTree(TreeView1.Nodes[0]);
                TreeView1.Enabled = true;
            }
        }
        /// <summary>
        /// 確認修改
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e){
            // The root cannot be edited; the mode stays unchanged and only a message is shown.
            if (txtRole_ID.Text.Trim() == "0"){
                lblmsg.Text = lblrooterr.Text;//不爲可修改節點！
            }
            else{
                lblmsg.Text = string.Empty;    //清除訊息
                btnEdit.Enabled = false ;     //修改 新增按鈕不可用...
                btnAdd.Enabled = false;
                btnDel.Enabled = false ;
                btnSave.Enabled = true;
                btnCancel.Enabled = true;
                ViewState["edit"] = "edit";
                txtRole_Name.Enabled = true;
                txtRole_Depiction.Enabled = true;
            }
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
            TreeView1.Enabled = true;
        }
        /// <summary>
        /// 刪除
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e){
            if (txtRole_ID.Text.Trim() == "0"){ 
                lblmsg.Text = lblrootdelerr.Text;    //根目錄 不可刪除！
            }
            else{
                // A zero from sysRoleDelcheck means the role is not in use and may be deleted; any
                // other value keeps the role and shows the in-use message.
                int delcheck = sysRolePO.sysRoleDelcheck(txtRole_ID.Text.Trim());
                if (delcheck == 0){
                    sysRolePO.deldata(txtRole_ID.Text.Trim());
                    lblmsg.Text = string.Empty;
                    // After deletion the parent list, form and role tree are rebuilt, so the
                    // deleted role disappears and the root is selected.
                    ddlParent_IDs();
                    contralnouse();
                    btnuse(false);
                    CreateTreeRoleMenu();
                }
                else{
                    lblmsg.Text = lblRoleMsg.Text;    //該角色已被使用 不能刪除...
                }
            }
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
            TreeView1.Enabled = false;
        }
        /// <summary>
        /// Marks the group tree for one role in two passes: first the groups the role holds, then
        /// the groups held by its child roles. The second pass runs last, so it can uncheck and
        /// lock a group that both hold.
        /// </summary>
        private void checknode(TreeNode node,string Role_ID){
            //1.自己的權限
            DataTable dt = sysRolePO.GetDataPrem(Role_ID);
            Preochecknode(node, dt);
            //2.子權限
            DataTable cdt = sysRolePO.GetChildDataPrem(Role_ID);
            ExPreochecknode(node, cdt);
        }
        private void Preochecknode(TreeNode node,DataTable dt){            
            // Every node is set to checked or unchecked, so no check from an earlier state
            // remains.
            DataRow[] rows = dt.Select("Group_ID='" + node.Value.Trim() + "'");
            if (rows.Length > 0){
                node.Checked = true;
            }
            else{
                node.Checked = false;
            }
            foreach(TreeNode childnode in node.ChildNodes){
                Preochecknode(childnode, dt);
            }
        }
        private void ExPreochecknode(TreeNode node, DataTable dt){
            DataRow[] rows = dt.Select("Group_ID='" + node.Value.Trim() + "'");
            if (rows.Length > 0)
            {
                // A group already held by a child role loses its checkbox, and each holding row's
                // name is appended in parentheses; for example, a group "Sales" with rows named X
                // and Y becomes "Sales(X)(Y)".
                node.Checked = false;
                node.ShowCheckBox = false;              
                foreach (DataRow dr in rows)
                {
                    node.Text = string.Format("{0}({1})", node.Text, dr["name"].ToString().Trim());
                }
            }
            else{
                // Otherwise the checkbox is shown, so a node hidden for an earlier role becomes
                // visible again.
                node.ShowCheckBox = true;
            }
            foreach (TreeNode childnode in node.ChildNodes){
                ExPreochecknode(childnode, dt);
            }
        }
        /// <summary>
        /// 全部清除為不勾選Tree
        /// </summary>
        /// <param name="node"></param>
        private void clearPremTree(TreeNode node)
        {
            // Unchecks the node and, recursively, every descendant; checkbox visibility is not
            // changed.
            node.Checked = false;
            foreach (TreeNode childnode in node.ChildNodes)
            {
                clearPremTree(childnode);
            }
        }
        /// <summary>
        /// contral no use...
        /// </summary>
        private void contralnouse(){
            bool uses = false;
            // Puts the form back to the root selection: Role ID "0", fields emptied and locked, Up
            // and Down off, and all group checks cleared.
            txtRole_ID.Text = "0";
            txtRole_ID.Enabled = uses;
            txtRole_Name.Text = string.Empty;
            txtRole_Name.Enabled = uses;
            txtRole_Depiction.Text = string.Empty;
            txtRole_Depiction.Enabled = uses;
            ddlParent_Role_ID.Text = string.Empty;
            ddlParent_Role_ID.Enabled = uses;
            lblmsg.Text = string.Empty;
            txtSeq.Text = string.Empty;
            // The role tree must already be built, because FindNode("0") has to find the root.
            TreeRole.FindNode("0").Select();
            btnUp.Enabled = false;
            btnDown.Enabled = false;
            foreach (TreeNode tn in TreeView1.Nodes)  //第一筆... 
            {
                clearPremTree(tn);
            }
        }
        /// <summary>
        /// 按鈕
        /// </summary>
        /// <param name="use"></param>
        private void btnuse(Boolean use)
        {
            // Add is enabled only when use is false and the user holds the new right; Edit,
            // Delete, Save and Cancel simply follow use.
            btnAdd.Enabled = !use && User.IsNewAuth;
            btnEdit.Enabled = use;
            btnDel.Enabled = use;
            btnSave.Enabled = use;
            btnCancel.Enabled = use;
        }
        /// <summary>
        /// id
        /// </summary>
        /// <param name="Role_ID"></param>
        private void savePremRole(string Role_ID)
        {
            // Collects the checked groups into a one-column table and hands it to
            // sysRolePO.saveRolePrem for the given role.
            DataTable dt = new DataTable();
            dt.Columns.Add("Group_ID");
            getPremcheck(TreeView1.Nodes[0], ref dt);
            sysRolePO.saveRolePrem(Role_ID, dt);
        }
        /// <summary>
        /// dt
        /// </summary>
        /// <param name="node"></param>
        /// <param name="dt"></param>
        private void getPremcheck(TreeNode node, ref DataTable dt)
        {
            // The root "0" is never stored; nodes are visited parent first, so rows come in tree
            // order.
            if (node.Checked && node.Value != "0")
            {
                DataRow dr = dt.NewRow();
                dr["Group_ID"] = node.Value.Trim();
                dt.Rows.Add(dr);
            }
            foreach (TreeNode childnode in node.ChildNodes)
            {
                getPremcheck(childnode, ref dt);
            }
        }
        /// <summary>
        /// 儲存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSave_Click(object sender, EventArgs e){
            if (string.IsNullOrEmpty(txtRole_Name.Text)){
                lblmsg.Text = lblnamenull.Text ;   //名稱不能為空！
            }else{
                // The name passes when sysRolePO.checkRoleName returns zero, or when it equals the
                // name held in ViewState["checkname"], which during edit is the role's own loaded
                // name.
                if ((sysRolePO.checkRoleName(txtRole_Name.Text.Trim()) == 0) || (ViewState["checkname"].ToString() == txtRole_Name.Text.Trim())){
                    if (ViewState["edit"].ToString() == "add"){
                        // A new role gets a fresh GUID string as its Role_ID, and the same value
                        // keys its permission rows.
                        string Role_ID= System.Guid.NewGuid().ToString().Trim();
                        if (sysRolePO.ADDRoledata(Role_ID, ddlParent_Role_ID.SelectedValue.Trim(), txtRole_Name.Text.Trim(), txtRole_Depiction.Text.Trim(), txtSeq.Text.Trim()) > 0){
                            // Permissions are saved only after the role row was inserted, which is
                            // signalled by a count above zero.
                            if (DBAccess.GetDataPrem())
                            {
                                savePremRole(Role_ID);
                            }
                            lblmsg.Text = string.Empty;
                            ddlParent_IDs();
                            lblmsg.Text = string.Empty;
                            contralnouse();
                            btnuse(false);
                            CreateTreeRoleMenu();
                            CreateMenu();
                            TreeView1.Enabled = false;
                        } else {
                            lblmsg.Text = lblRoleAdd.Text;    //Role新增異常！
                        }
                    }
                    // The two mode checks are separate; with an empty mode neither runs and
                    // nothing is saved.
                    if (ViewState["edit"].ToString() == "edit"){
                        if (sysRolePO.EditRoledata(txtRole_ID.Text.Trim(), ddlParent_Role_ID.SelectedValue.Trim(), txtRole_Name.Text.Trim(), txtRole_Depiction.Text.Trim()) > 0){
                            if (DBAccess.GetDataPrem())
                            {
                                savePremRole(txtRole_ID.Text.Trim());
                            }
                            lblmsg.Text = string.Empty;
                            ddlParent_IDs();
                            lblmsg.Text = string.Empty;
                            contralnouse();
                            btnuse(false);
                            CreateTreeRoleMenu();
                            CreateMenu();
                            TreeView1.Enabled = false;
                        }
                        else{
                            lblmsg.Text = lblRoleEdit.Text;    //Role修改異常！
                        }
                    }
                }else{
                    lblmsg.Text = lblcheckName.Text;    //名稱不可重複使用！
                }
            }
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
        }
        /// <summary>
        /// 外掛check 沒子權限的節點如Menu下的點告
        /// </summary>
        /// <param name="e"></param>
        protected void TreeView1_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e){
            // Selecting the node first makes it the tree's selected node; the new check state is
            // then pushed down to all its descendants.
            e.Node.Select();  //先點到該節點
            NodeCheckBoxPrem(e.Node, e.Node.Checked);
        }
        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Clicking a node's text checks it and every descendant that has a visible checkbox.
            TreeView1.SelectedNode.Checked = true;
            NodeCheckBoxPrem(TreeView1.SelectedNode, true);
        }
        /// <summary>
        /// 狀況節點子點只能Menu、Function有子權限...處理Tree函數
        /// </summary>
        /// <param name="Node"></param>
        /// <param name="check"></param>
        private void NodeCheckBoxPrem(TreeNode Node,bool check){
            // Nodes with a hidden checkbox, which are groups held by a child role, are always left
            // unchecked, so getPremcheck never stores them.
            if (Node.ShowCheckBox == true)
            {
                Node.Checked = check;
            }
            else
            {
                Node.Checked = false;
            }
            foreach (TreeNode tn in Node.ChildNodes)
            {
                if (tn.ShowCheckBox == true)
                {
                    tn.Checked = check;
                }
                else {
                    tn.Checked = false;
                }
                NodeCheckBoxPrem(tn, check);
            }
        }
        /// <summary>
        /// Sets checkbox visibility on a node and, through the recursion, on every descendant,
        /// clearing each check mark along the way.
        /// </summary>
        private void NodeshowCheckBox(TreeNode Node, bool check){
            Node.ShowCheckBox = check; 
            Node.Checked=false;    //不管是否顯示都是Check false
            foreach (TreeNode tn in Node.ChildNodes) { 
                Node.ShowCheckBox = check;
                Node.Checked=false;
                NodeshowCheckBox(tn, check);
            }
        }
        protected void btnUp_Click(object sender, EventArgs e){  //上
            // The root cannot move.
            if (TreeRole.SelectedNode.Value != "0")
            {
                int index = 0;
                int nowseq=0;
                int preseq = 0;
                string nodepath = TreeRole.SelectedNode.ValuePath;//以為節點是Value值相比較！
                //先判斷
                for (int i = 0; i < TreeRole.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    // Finds the selected node's position among its siblings by comparing values;
                    // the last sibling with a matching value wins.
                    if (TreeRole.SelectedNode.Parent.ChildNodes[i].Value.Trim() == TreeRole.SelectedNode.Value.Trim())
                    {
                        index = i;//該節點再上層父節點的第幾個節點
                    }
                }
                //再做動作
                if (index > 0)
                {
                    // Only a node that is not first can move up. Both Seq values are read from the
                    // database and swapped; for example, if the selected node has Seq 5 at index 1
                    // and the previous sibling has Seq 3, the selected node gets 3, the other gets
                    // 5, and the rebuilt tree, sorted by Seq, shows it first.
                    nowseq=int.Parse(sysRolePO.GetNodeData(TreeRole.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    preseq=int.Parse(sysRolePO.GetNodeData(TreeRole.SelectedNode.Parent.ChildNodes[index-1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    sysRolePO.changnodeseq(TreeRole.SelectedNode.Parent.ChildNodes[index].Value.Trim(), preseq, TreeRole.SelectedNode.Parent.ChildNodes[index-1].Value.Trim(), nowseq);
                    txtSeq.Text = preseq.ToString();
                    CreateTreeRoleMenu();
                }
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
                // The value path is made of Role_IDs, which the swap does not change, so the same
                // node is found and selected again after the rebuild.
                TreeRole.FindNode(nodepath).Select();//繼續選取原節點資料。
            }
        }
        protected void btnDown_Click(object sender, EventArgs e){  //下
            if (TreeRole.SelectedNode.Value != "0")
            {                
                int index = 0;
                int nowseq = 0;
                int nextseq = 0;
                string nodepath = TreeRole.SelectedNode.ValuePath;//以為節點是Value值相比較！
                //先判斷
                for (int i = 0; i < TreeRole.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    if (TreeRole.SelectedNode.Parent.ChildNodes[i].Value.Trim() == TreeRole.SelectedNode.Value.Trim())
                    {
                        index = i;//該節點再上層父節點的第幾個節點
                    }
                }
                //再做動作
                if (index < (TreeRole.SelectedNode.Parent.ChildNodes.Count - 1))
                {
                    // Mirrors btnUp_Click: only a node that is not last can move, and it swaps Seq
                    // with the next sibling, so txtSeq then shows the next sibling's former Seq.
                    nowseq = int.Parse(sysRolePO.GetNodeData(TreeRole.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    nextseq = int.Parse(sysRolePO.GetNodeData(TreeRole.SelectedNode.Parent.ChildNodes[index + 1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    sysRolePO.changnodeseq(TreeRole.SelectedNode.Parent.ChildNodes[index].Value.Trim(), nextseq, TreeRole.SelectedNode.Parent.ChildNodes[index+1].Value.Trim(), nowseq);
                    txtSeq.Text = nextseq.ToString();
                    CreateTreeRoleMenu();
                }
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);    //確定刪除?
                TreeRole.FindNode(nodepath).Select();//繼續選取原節點資料。
            }
        }

    }
}
