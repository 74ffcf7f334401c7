/*
 * Code-behind for a page that maintains a menu tree stored through sysMenuPO, and the per-culture
 * translations of each menu name through LanguagePO. CreateMenu builds a TreeView from the menu
 * rows. Selecting a node loads that row into a read-only form. Add or Edit unlocks the form and
 * records the mode in ViewState["edit"], which btnSave_Click reads to choose between insert and
 * update. ViewState also carries "checkname" (the name as loaded, used to skip the duplicate-name
 * check) and "path" (the last loaded path, restored when the folder checkbox is cleared). After
 * each save or delete, the page rebinds the parent list, calls contralnouse to reset the form and
 * select the root, and rebuilds the tree; button states come from btnuse and are then narrowed by
 * the user's permission flags.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using eAIWeb.BO;
using eAIWeb.BO.PO;
using System.IO;
using System.Text;

namespace eAIWeb.Sys
{
    public partial class sysMenut : BasePage
    {
        #region Page_load

        /// <summary>
        /// On the first request this builds the tree, resets the form and sets the ViewState keys
        /// that later handlers read. The delete confirmations at the end are assigned on every
        /// request, postbacks included.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // init
                CreateMenu();
                // contralnouse calls FindNode("0") to select the root, so CreateMenu must already
                // have put the root node into the tree.
                this.contralnouse();
                // btnSave_Click and cbxlblfuntype_CheckedChanged call ToString on these keys, so
                // they start as empty strings rather than null.
                this.ViewState["path"] = "";
                this.ViewState["edit"] = "";

                //get ddlParent_ID
                this.ddlParent_IDs();
                // For a user with IsNewAuth, only Add stays enabled; Edit, Delete, Save, Cancel,
                // Up and Down wait until a node is selected.
                this.btnuse(false);

                //鎖node
                TreeView1.SelectedNodeStyle.Font.Bold = true;
                TreeView1.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;

                // 權限控制
                if (!LicenseInfo.GetLicense().DataPerm)
                {
                    // With the data-permission feature off in the license, the radio list is
                    // hidden, and btnSave_Click sends "" instead of its value because it tests
                    // rblDataPerm.Visible.
                    lblDataPerm.Visible = false;
                    rblDataPerm.Visible = false;
                }

                // These checks run after btnuse so that they override it; they are repeated in
                // TreeView1_SelectedNodeChanged because btnuse(true) re-enables the buttons.
                if (!User.IsDeleteAuth)
                {
                    btnDel.Enabled = false;
                }

                if (!User.IsModifyAuth)
                {
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnEdit.Enabled = false;
                }

                if (!User.IsNewAuth)
                {
                    btnAdd.Enabled = false;
                }
            }

            // 刪除確認
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
            // The confirm text comes from lbldelmsg; returning false when the user cancels stops
            // the button's postback.
            btnDel0.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }

        #endregion

        #region 取得TreeVite Node
        /// <summary>
        ///取得TreeVite Node
        /// </summary>
        private void CreateMenu()
        {
            // The root node has Value "0", which is the marker the other handlers test for.
            TreeNode tn = new TreeNode();
            this.TreeView1.Nodes.Clear();
            tn.Text = this.lblRoot.Text; //Root
            tn.Value = "0";
            tn.NavigateUrl = "";
            tn.Target = "_Top";
            this.TreeView1.Nodes.Clear();
            this.TreeView1.Nodes.Add(tn);
            // A null table leaves only the root in the tree.
            DataTable dtMenus = sysMenuPO.GetMenu();
            if (dtMenus != null)
            {
                // Top-level rows have a null Parent_ID and are added in ascending Seq order; each
                // one recurses into its own children.
                DataRow[] drs = dtMenus.Select("Parent_ID IS NULL", "Seq ASC");
                if (drs.Length > 0)
                {
                    foreach (DataRow dr in drs)
                    {
                        CreateSubMenu(dtMenus, dr, tn);
                    }/***end foreach ***/
                }/***end if***/
            }
            this.TreeView1.ExpandAll();
        }/***end function***/

        /// <summary>
        /// 建立子Menu
        /// </summary>
        /// <param name="dt">子Menu的內容</param>
        /// <param name="row">目前的子Menu的內容</param>
        /// <param name="tNode">TreeNode</param>
        private void CreateSubMenu(DataTable dt, DataRow row, TreeNode tNode)
        {
            // Children are the rows whose Parent_ID equals this row's Function_ID, sorted by Seq.
            // For example, if row 5 has children with Seq 2 and 1, the child with Seq 1 is added
            // first.
            DataRow[] drs = dt.Select("Parent_ID='" + row["Function_ID"] + "'", "Seq ASC");
            if (drs.Length > 0)
            {
                // A row with children becomes a node with Target "node" and recursion continues
                // under it; Target reflects whether children exist when the tree is built, not
                // whether Path is set.
                TreeNode tn = new TreeNode();
                tn.Text = row["Name"].ToString().Trim();
                // Node values hold the trimmed Function_ID, which GetNodeData, FindNode and the
                // Up/Down sibling search all rely on.
                tn.Value = row["Function_ID"].ToString().Trim();
                tn.NavigateUrl = "";
                tn.Target = "node";
                tNode.ChildNodes.Add(tn);
                foreach (DataRow dr in drs)
                {
                    CreateSubMenu(dt, dr, tn);
                }
            }
            else
            {
                // A row with no children becomes a leaf with Target "function".
                TreeNode tn = new TreeNode();
                tn.Text = row["Name"].ToString().Trim();
                tn.Value = row["Function_ID"].ToString().Trim();
                tn.NavigateUrl = "";
                tn.Target = "function";
                tNode.ChildNodes.Add(tn);
            }
        }/***end sub***/
        #endregion

        #region TreeVite Node Select
        /// <summary>
        /// TreeVite Node Select
        /// </summary>
        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
            // For the root, the form is cleared and txtFunction_ID is set to "0"; Add, Edit and
            // Delete test for that value to treat the root specially.
            if (this.TreeView1.SelectedNode.Value == "0")
            {
                this.txtFunction_ID.Text = "0";
                this.txtName.Text = string.Empty;
                this.ViewState["checkname"] = "";
                this.ddlParent_ID.Text = string.Empty;
                this.txtPath.Text = string.Empty;
                this.txtSeq.Text = string.Empty;
                this.cbxlblfuntype.Checked = false;
                // After btnuse(true), Save and Cancel are turned off again, so a selection only
                // exposes Add, Edit, Delete, Up and Down.
                btnuse(true);

                this.btnSave.Enabled = false;
                this.btnCancel.Enabled = false;

                // Add is enabled only when the node has no path. The root's path was just cleared,
                // so Add is on for it; for other nodes, only entries without a path can take
                // children.
                btnAdd.Enabled = string.IsNullOrEmpty(this.txtPath.Text);
            }
            else
            {
                // The node is looked up again by its Function_ID, and only the first returned row
                // is used.
                System.Data.DataTable dtmenu = sysMenuPO.GetNodeData(this.TreeView1.SelectedNode.Value.Trim());
                if (dtmenu.Rows.Count > 0)
                {
                    System.Data.DataRow dr = dtmenu.Rows[0];
                    this.txtFunction_ID.Text = dr["Function_ID"].ToString().Trim();
                    this.txtName.Text = dr["Name"].ToString().Trim();
                    this.lblOName.Text = dr["Name"].ToString().Trim();
                    this.ViewState["checkname"] = dr["Name"].ToString().Trim();
                    // DataRow returns DBNull rather than null for a database null, and
                    // DBNull.ToString() is "", so a null column still yields an empty string.
                    // Selecting "" requires an item with that value in ddlParent_ID.
                    this.ddlParent_ID.SelectedValue = dr["Parent_ID"] == null ? "" : dr["Parent_ID"].ToString().Trim();
                    this.txtPath.Text = dr["Path"] == null ? "" : dr["Path"].ToString().Trim();
                    // The loaded path is kept so that unchecking the folder checkbox can restore
                    // it.
                    this.ViewState["path"] = dr["Path"] == null ? "" : dr["Path"].ToString().Trim();
                    // A checked box means the entry has no path.
                    if (string.IsNullOrEmpty(this.txtPath.Text))
                        this.cbxlblfuntype.Checked = true;
                    else
                        this.cbxlblfuntype.Checked = false;
                    this.txtPath.Enabled = false;
                    this.txtSeq.Text = dr["Seq"].ToString().Trim();
                    // An empty Data_Perm is shown as "N".
                    this.rblDataPerm.SelectedValue = dr["Data_Perm"].ToString().Trim() == "" ? "N" : dr["Data_Perm"].ToString().Trim();

                    dr = null;
                    btnuse(true);

                    this.btnSave.Enabled = false;
                    this.btnCancel.Enabled = false;

                    btnAdd.Enabled = string.IsNullOrEmpty(this.txtPath.Text);
                    lblmsg.Text = string.Empty;
                }
                else
                {
                    // No row was found for the selected id, so the form is cleared and
                    // lblgetnodeerr is shown.
                    this.cbxlblfuntype.Checked = false;
                    this.txtFunction_ID.Text = string.Empty;
                    this.txtName.Text = string.Empty;
                    this.lblOName.Text = string.Empty;
                    this.ddlParent_ID.Text = string.Empty;
                    this.txtPath.Text = string.Empty;
                    this.txtSeq.Text = string.Empty;
                    this.lblmsg.Text = this.lblgetnodeerr.Text;
                }
            }
            // Whatever was selected, the fields stay locked until Edit or Add is clicked.
            this.cbxlblfuntype.Enabled = false;
            this.txtName.Enabled = false;
            this.rblDataPerm.Enabled = false;
            btnLang.Enabled = true;

            // Permission flags are applied again because btnuse(true) above re-enabled these
            // buttons.
            if (!User.IsDeleteAuth)
            {
                btnDel.Enabled = false;
            }

            if (!User.IsModifyAuth)
            {
                btnUp.Enabled = false;
                btnDown.Enabled = false;
                btnEdit.Enabled = false;
            }

            if (!User.IsNewAuth)
            {
                btnAdd.Enabled = false;
            }
        }
        #endregion

        #region ddlParent_ID取得
        /// <summary>
        /// ddlParent_ID取得
        /// </summary>
        private void ddlParent_IDs()
        {
            // The parent list is rebound after every add, edit and delete so it matches the stored
            // menu. Setting SelectedValue to "" after DataBind requires the bound data to contain
            // an item with value "".
            this.ddlParent_ID.Items.Clear();
            this.ddlParent_ID.DataSource = sysMenuPO.ddlParent_ID();
            this.ddlParent_ID.DataTextField = "Text";
            this.ddlParent_ID.DataValueField = "Value";
            this.ddlParent_ID.DataBind();
            ddlParent_ID.SelectedValue = "";
        }
        #endregion

        #region cbxlblfuntype_CheckedChanged
        /// <summary>
        /// cbxlblfuntype_CheckedChanged
        /// </summary>
        protected void cbxlblfuntype_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box marks the entry as pathless, so the path is cleared and locked
            // together with the data permission.
            if (this.cbxlblfuntype.Checked)
            {
                this.txtPath.Enabled = false;
                this.txtPath.Text = string.Empty;
                this.rblDataPerm.Enabled = false;
            }
            else
            {
                // An empty Function_ID means an add is in progress (btnAdd_Click clears it), so
                // there is no stored node to check.
                if (string.IsNullOrEmpty(this.txtFunction_ID.Text.Trim()))
                {
                    this.txtPath.Enabled = true;
                    this.txtPath.Text = ViewState["path"].ToString().Trim();
                    this.rblDataPerm.Enabled = true;
                }
                else
                {
                    // For an existing node, a count above zero from checknodechange blocks the
                    // change: the box is re-checked and lblnodechange is alerted; a count of zero
                    // re-enables the path and restores ViewState["path"].
                    if (sysMenuPO.checknodechange(this.txtFunction_ID.Text.Trim()) > 0)
                    {
                        this.cbxlblfuntype.Checked = true;
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "nodechange", string.Format("alert('{0}');", this.lblnodechange.Text), true);
                    }
                    else
                    {
                        this.txtPath.Enabled = true;
                        this.txtPath.Text = ViewState["path"].ToString().Trim();
                        this.rblDataPerm.Enabled = true;
                    }
                }
            }
            // The confirmation script is reassigned after this partial postback.
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }
        #endregion

        #region btnSave_Click
        /// <summary>
        /// btnSave_Click
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // The name passes if checkFunction_Name returns 0 for this name under the selected
            // parent, or if it equals ViewState["checkname"]. For example, editing "Reports"
            // without renaming it passes even though a matching row exists. Otherwise lblcheckName
            // is shown.
            if ((sysMenuPO.checkFunction_Name(this.txtName.Text.Trim(), this.ddlParent_ID.SelectedValue.ToString().Trim()) == 0) || (ViewState["checkname"].ToString() == this.txtName.Text.Trim()))
            {
                // Name and Seq are always required, and Path only when the folder box is
                // unchecked; every check runs, so several error labels can appear at once.
                bool chk = true;
                if (string.IsNullOrEmpty(this.txtName.Text))
                {
                    chk = false;
                    this.lblNameerr.Visible = true;
                }
                if (!this.cbxlblfuntype.Checked)
                {
                    if (string.IsNullOrEmpty(this.txtPath.Text))
                    {
                        chk = false;
                        this.lblPatherr.Visible = true;
                    }
                }
                if (string.IsNullOrEmpty(this.txtSeq.Text))
                {
                    chk = false;
                    this.lblSeqerr.Visible = true;
                }
                if (chk)
                {
                    // The mode comes from ViewState["edit"], which only btnAdd_Click ("add") and
                    // btnEdit_Click ("edit") set; with any other value nothing is saved.
                    if (this.ViewState["edit"].ToString() == "add")
                    {
                        this.lblNameerr.Visible = false;
                        this.lblPatherr.Visible = false;
                        this.lblSeqerr.Visible = false;
                        this.lblmsg.Text = string.Empty;
                        // A result above zero counts as success. The page then rebinds the parent
                        // list, resets the form, returns the buttons to idle and rebuilds the
                        // tree; otherwise lblAdd is shown.
                        if (sysMenuPO.ADDdata(this.ddlParent_ID.SelectedValue.ToString().Trim(),
                            this.txtPath.Text.Trim(), this.txtName.Text.Trim(), this.txtSeq.Text.Trim(), this.rblDataPerm.Visible ? this.rblDataPerm.SelectedValue : "") > 0)
                        {
                            this.lblmsg.Text = string.Empty;
                            this.ddlParent_IDs();
                            this.lblmsg.Text = string.Empty;
                            this.contralnouse();
                            this.btnuse(false);
                            this.CreateMenu();
                            this.btnLang.Enabled = true;
                        }
                        else
                        {
                            this.lblmsg.Text = this.lblAdd.Text;
                        }
                    }

                    if (this.ViewState["edit"].ToString() == "edit")
                    {
                        this.lblNameerr.Visible = false;
                        this.lblPatherr.Visible = false;
                        this.lblSeqerr.Visible = false;
                        // The update also sends lblOName, the name as loaded before editing,
                        // together with the new values.
                        if (sysMenuPO.Editdata(this.txtFunction_ID.Text.Trim(), this.ddlParent_ID.SelectedValue.ToString().Trim(),
                            this.txtPath.Text.Trim(), this.txtName.Text.Trim(), this.txtSeq.Text.Trim(), this.rblDataPerm.Visible ? this.rblDataPerm.SelectedValue : "", this.lblOName.Text.Trim()) > 0)
                        {
                            this.lblmsg.Text = string.Empty;
                            this.ddlParent_IDs();
                            this.lblmsg.Text = string.Empty;
                            this.contralnouse();
                            this.btnuse(false);
                            this.CreateMenu();
                            this.btnLang.Enabled = true;
                        }
                        else
                        {
                            this.lblmsg.Text = this.lblEdit.Text;
                        }
                    }
                }
            }
            else
            {
                this.lblmsg.Text = this.lblcheckName.Text;
            }
        }

        #endregion

        #region btnCancel_Click
        /// <summary>
        /// btnCancel_Click
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancelling discards the form contents and returns to the idle state with the root
            // selected.
            this.lblmsg.Text = string.Empty;
            this.contralnouse();
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
            this.btnuse(false);
        }
        #endregion

        #region btnAdd_Click
        /// <summary>
        /// btnAdd_Click
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // The new entry goes under the selected node: with the root it has no parent,
            // otherwise the parent is the selected id. Seq is prefilled from countseq for that
            // parent and then locked.
            if (this.txtFunction_ID.Text.Trim() == "0")
            {
                this.ddlParent_ID.Text = string.Empty;
                this.ddlParent_ID.Enabled = false;
                this.txtSeq.Text = sysMenuPO.countseq(string.Empty).ToString();
            }
            else
            {
                this.ddlParent_ID.SelectedValue = this.txtFunction_ID.Text.Trim();
                this.ddlParent_ID.Enabled = false;
                this.txtSeq.Text = sysMenuPO.countseq(this.txtFunction_ID.Text.Trim()).ToString();
            }
            this.txtSeq.Enabled = false;
            this.cbxlblfuntype.Checked = false;
            this.cbxlblfuntype.Enabled = true;
            // Clearing the id is how cbxlblfuntype_CheckedChanged recognises add mode.
            this.txtFunction_ID.Text = string.Empty;
            this.txtFunction_ID.Enabled = false;
            this.txtName.Text = string.Empty;
            this.lblOName.Text = string.Empty;
            this.txtName.Enabled = true;
            this.txtPath.Text = string.Empty;
            // The box was just unchecked, so path and data permission are enabled, with "G" as the
            // default permission.
            this.txtPath.Enabled = !cbxlblfuntype.Checked;
            this.rblDataPerm.Enabled = !cbxlblfuntype.Checked;
            this.rblDataPerm.SelectedValue = "G";

            this.ViewState["edit"] = "add";
            this.ViewState["checkname"] = "";//新增時不沿用所選節點的名稱,否則與所選目錄同名可略過重複檢查

            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);

            // During an add, only Save and Cancel are active.
            this.btnSave.Enabled = true;
            this.btnAdd.Enabled = false;
            this.btnCancel.Enabled = true;
            this.btnEdit.Enabled = false;
            this.btnDel.Enabled = false;
            this.btnLang.Enabled = false;
        }
        #endregion

        #region btnEdit_Click
        /// <summary>
        /// btnEdit_Click
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // The root (id "0") cannot be edited. For other nodes, name, folder flag, data
            // permission and path (unless the box is checked) are unlocked. Parent and Seq are
            // never enabled on this page, so order changes only through Up/Down.
            if (this.txtFunction_ID.Text.Trim() == "0")
            {
                this.lblmsg.Text = this.lblrooterr.Text;
            }
            else
            {
                this.lblmsg.Text = string.Empty;
                this.btnAdd.Enabled = false;
                this.btnDel.Enabled = false;
                this.btnSave.Enabled = true;
                this.btnCancel.Enabled = true;
                this.btnEdit.Enabled = false;
                this.ViewState["edit"] = "edit";
                this.cbxlblfuntype.Enabled = true;
                this.txtName.Enabled = true;
                if (!this.cbxlblfuntype.Checked)
                {
                    this.txtPath.Enabled = true;
                }
                this.rblDataPerm.Enabled = true;
            }

            // The language button is disabled in both branches, including after the root error.
            this.btnLang.Enabled = false;
        }
        #endregion

        #region  btnDel_Click
        /// <summary>
        /// btnDel_Click
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            // The root cannot be deleted, and a node is deleted only when checkdeldata returns 0
            // for it; otherwise lblNodel is shown.
            if (this.txtFunction_ID.Text.Trim() == "0")
            {
                this.lblmsg.Text = this.lblrootdelerr.Text;
            }
            else
            {
                if (sysMenuPO.checkdeldata(this.txtFunction_ID.Text.Trim()) == 0)
                {
                    // After deleting, the parent list, form, buttons and tree are refreshed in the
                    // same order as after a save.
                    sysMenuPO.deldata(this.txtFunction_ID.Text.Trim(), this.txtName.Text.Trim());
                    this.lblmsg.Text = string.Empty;
                    this.ddlParent_IDs();
                    this.contralnouse();
                    btnuse(false);
                    this.CreateMenu();
                }
                else
                {
                    this.lblmsg.Text = this.lblNodel.Text;
                }
            }
        }
        #endregion

        #region btnUp_Click
        /// <summary>
        /// btnUp_Click
        /// </summary>
        protected void btnUp_Click(object sender, EventArgs e)
        {

            // Swaps Seq with the previous sibling. The loop finds the node's index among its
            // parent's children by value; the first child keeps index 0 and nothing changes.
            // Example: siblings with Seq 1, 3, 7 and the third selected (index 2) — it gets 3 and
            // the previous one gets 7.
            if (this.TreeView1.SelectedNode.Value != "0")
            {
                int index = 0;
                int nowseq = 0;
                int preseq = 0;
                string ValuePath = this.TreeView1.SelectedNode.ValuePath;

                for (int i = 0; i < this.TreeView1.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    if (this.TreeView1.SelectedNode.Parent.ChildNodes[i].Value.Trim() == this.TreeView1.SelectedNode.Value.Trim())
                    {
                        index = i;
                    }
                }
                if (index > 0)
                {
                    // Both Seq values are read from storage through GetNodeData, not from the
                    // tree.
                    nowseq = int.Parse(sysMenuPO.GetNodeData(this.TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    preseq = int.Parse(sysMenuPO.GetNodeData(this.TreeView1.SelectedNode.Parent.ChildNodes[index - 1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    sysMenuPO.changnodeseq(this.TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim(), preseq, this.TreeView1.SelectedNode.Parent.ChildNodes[index - 1].Value.Trim(), nowseq);
                    this.txtSeq.Text = preseq.ToString();
                    CreateMenu();
                }
                this.btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", this.lbldelmsg.Text);
                // The ValuePath (node values joined by the tree's separator) was captured before
                // CreateMenu rebuilt the tree; values don't change with Seq, so the same node is
                // found again. Select() does not raise SelectedNodeChanged, which is why txtSeq
                // was updated by hand.
                TreeView1.FindNode(ValuePath).Select();
            }

        }
        #endregion

        #region btnDown_Click
        /// <summary>
        /// btnDown_Click
        /// </summary>
        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Mirror of btnUp_Click: swaps Seq with the next sibling, and the last child (index
            // Count - 1) is left alone.
            if (this.TreeView1.SelectedNode.Value != "0")
            {
                int index = 0;
                int nowseq = 0;
                int nextseq = 0;
                string ValuePath = this.TreeView1.SelectedNode.ValuePath;

                for (int i = 0; i < this.TreeView1.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    if (this.TreeView1.SelectedNode.Parent.ChildNodes[i].Value.Trim() == this.TreeView1.SelectedNode.Value.Trim())
                    {
                        index = i;
                    }
                }
                if (index < (this.TreeView1.SelectedNode.Parent.ChildNodes.Count - 1))
                {
                    nowseq = int.Parse(sysMenuPO.GetNodeData(this.TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    nextseq = int.Parse(sysMenuPO.GetNodeData(this.TreeView1.SelectedNode.Parent.ChildNodes[index + 1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    sysMenuPO.changnodeseq(this.TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim(), nextseq, this.TreeView1.SelectedNode.Parent.ChildNodes[index + 1].Value.Trim(), nowseq);
                    this.txtSeq.Text = nextseq.ToString();
                    CreateMenu();
                }
                this.btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", this.lbldelmsg.Text);
                TreeView1.FindNode(ValuePath).Select();

                this.lblmsg.Text = string.Empty;
            }
        }
        #endregion

        #region contralnouse
        /// <summary>
        /// Returns the form to idle: every input is locked and emptied, the permission is reset to
        /// "G", the root is selected, and txtFunction_ID is set to "0" so the form agrees with the
        /// root selection. FindNode("0") must find the root, or Select() is called on null.
        /// </summary>
        private void contralnouse()
        {
            bool use = false;
            this.cbxlblfuntype.Enabled = use;
            this.cbxlblfuntype.Checked = use;
            this.txtFunction_ID.Enabled = use;
            this.txtFunction_ID.Text = string.Empty;
            this.txtName.Text = string.Empty;
            this.lblOName.Text = string.Empty;
            this.txtName.Enabled = use;
            this.ddlParent_ID.Text = string.Empty;
            this.ddlParent_ID.Enabled = use;
            this.txtPath.Enabled = use;
            this.txtPath.Text = string.Empty;
            this.txtSeq.Enabled = use;
            this.txtSeq.Text = string.Empty;
            this.rblDataPerm.Enabled = use;
            this.rblDataPerm.SelectedValue = "G";

            TreeView1.FindNode("0").Select();
            this.txtFunction_ID.Text = "0";
        }
        #endregion

        #region btnuse
        /// <summary>
        /// true means a node is selected. Add takes the opposite state and is also gated by
        /// IsNewAuth; for example, btnuse(false) for a user without IsNewAuth leaves every button
        /// here disabled.
        /// </summary>
        private void btnuse(bool use)
        {
            this.btnAdd.Enabled = !use && User.IsNewAuth;
            this.btnEdit.Enabled = use;
            this.btnDel.Enabled = use;
            this.btnSave.Enabled = use;
            this.btnCancel.Enabled = use;
            this.btnUp.Enabled = use;
            this.btnDown.Enabled = use;
        }
        #endregion

        #region Language

        #region btnListCancel_Click
        /// <summary>
        /// Closes the jQuery UI dialog whose element id ends in languageList; several registrations
        /// here reuse the key "add".
        /// </summary>
        protected void btnListCancel_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=languageList]').dialog('close')", true);
        }
        #endregion

        #region btnLCancel_Click
        protected void btnLCancel_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=languageEdit]').dialog('close')", true);
        }
        #endregion

        #region btnLang_Click
        /// <summary>
        /// The translation list opens only when a node's name is loaded; lblLname then holds that
        /// name, which keys every LanguagePO call in this region.
        /// </summary>
        protected void btnLang_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtName.Text))
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=languageList]').dialog('open')", true);
                this.lblLname.Text = this.txtName.Text;
                this.getLangMenuList();
            }
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "langerr", string.Format("alert('{0}');", this.lbllangerr.Text), true);
            }
        }
        #endregion

        #region getLangMenuList
        /// <summary>
        /// getLangMenuList
        /// </summary>
        private void getLangMenuList()
        {
            // Rebinds the grid of translations for the name in lblLname.
            grdlanguage.DataSource = LanguagePO.GetMenuData(this.lblLname.Text);
            grdlanguage.DataBind();

        }
        #endregion
        /// <summary>
        /// getLangLIst
        /// </summary>
        private void getLangList()
        {
            // Refills the culture choices from LanguagePO.GetData.
            this.ddlCultureValue.Items.Clear();
            this.ddlCultureValue.DataSource = LanguagePO.GetData();
            this.ddlCultureValue.DataTextField = "CultureText";
            this.ddlCultureValue.DataValueField = "CultureValue";
            this.ddlCultureValue.DataBind();
        }

        #region btnAdd0_Click
        /// <summary>
        /// An enabled culture list is the flag btnLSave_Click uses to insert a new translation
        /// rather than update one.
        /// </summary>
        protected void btnAdd0_Click(object sender, ImageClickEventArgs e)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=languageEdit]').dialog('open')", true);
            this.txtTranslation.Text = string.Empty;
            this.ddlCultureValue.Enabled = true;

            this.getLangList();
        }
        #endregion

        #region btnLSave_Click
        /// <summary>
        /// A translation is required. In insert mode, CheckMenuData must return true before
        /// InsertMeanData runs, otherwise lbllangcheckerr is alerted; in update mode,
        /// UpdateMenuData runs directly. Success closes the dialog and refreshes the list, and a
        /// zero result alerts lblAdd.
        /// </summary>
        protected void btnLSave_Click(object sender, EventArgs e)
        {
            bool valid = true;
            if (string.IsNullOrEmpty(this.txtTranslation.Text.Trim()))
            {
                valid = false;
                this.lblTranslationerr.Visible = true;
            }
            else
            {
                this.lblTranslationerr.Visible = false;
            }

            if (valid)
            {
                if (this.ddlCultureValue.Enabled)
                {
                    if (LanguagePO.CheckMenuData(this.lblLname.Text.Trim(), this.ddlCultureValue.SelectedValue.Trim()))
                    {
                        if (LanguagePO.InsertMeanData(this.lblLname.Text.Trim(), this.ddlCultureValue.SelectedValue.Trim(), this.txtTranslation.Text.Trim()) > 0)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=languageEdit]').dialog('close')", true);
                            this.getLangMenuList();
                        }
                        else
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "adderr", string.Format("alert('{0}');", this.lblAdd.Text), true);
                        }
                    }
                    else
                    {
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "adderr", string.Format("alert('{0}');", this.lbllangcheckerr.Text), true);
                    }
                }
                else
                {
                    if (LanguagePO.UpdateMenuData(this.lblLname.Text.Trim(), this.ddlCultureValue.SelectedValue.Trim(), this.txtTranslation.Text.Trim()) > 0)
                    {
                        this.getLangMenuList();
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=languageEdit]').dialog('close')", true);
                    }
                    else
                    {
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "adderr", string.Format("alert('{0}');", this.lblAdd.Text), true);
                    }
                }
            }




        }
        #endregion

        #region grdlanguage_SelectedIndexChanged
        /// <summary>
        /// grdlanguage_SelectedIndexChanged
        /// </summary>
        protected void grdlanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The culture comes from column 2 and the translation from column 3, which is
            // HTML-decoded because bound cell text is encoded. Disabling the culture list puts
            // btnLSave_Click into update mode.
            this.ddlCultureValue.SelectedValue = this.grdlanguage.Rows[this.grdlanguage.SelectedIndex].Cells[2].Text;
            this.txtTranslation.Text = HttpUtility.HtmlDecode(this.grdlanguage.Rows[this.grdlanguage.SelectedIndex].Cells[3].Text);
            this.ddlCultureValue.Enabled = false;

            this.getLangList();
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "add", "$('[id$=languageEdit]').dialog('open')", true);
        }
        #endregion

        #region grdlanguage_RowDataBound
        /// <summary>
        /// grdlanguage_RowDataBound
        /// </summary>
        protected void grdlanguage_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows get the hover colour.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#80FFFF';");
            }

            // The onmouseout branch is not limited to data rows, so header and footer rows also
            // get a handler.
            if (e.Row.RowState == DataControlRowState.Alternate)//如果是偶數行，onmouseout的時候背景色是MintCream
            {
                e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor='MintCream';");
            }
            else//如果是奇數行，onmouseout的時候背景色是LightYellow
            {
                e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor='LightYellow';");
            }

            //排序
            if (this.ViewState["SortDirection"] != null && this.ViewState["SortExpression"] != null && e.Row.RowType == DataControlRowType.Header)
            {
                foreach (DataControlField dcf in grdlanguage.Columns)
                {
                    if (dcf.SortExpression.Equals(this.ViewState["SortExpression"].ToString().Trim()))
                    {
                        Label sortLabel = new Label();
                        sortLabel.Text = this.ViewState["SortDirection"].ToString().Equals("ASC") ? "▲" : "▼";
                        e.Row.Cells[grdlanguage.Columns.IndexOf(dcf)].Controls.Add(sortLabel);
                    }
                }
            }

        }
        #endregion

        #region btnDel0_Click
        protected void btnDel0_Click(object sender, ImageClickEventArgs e)
        {
            // Builds a comma list of the culture values (column 2) of checked rows and drops the
            // trailing comma. For example, checking "en-US" and "ja-JP" gives "en-US,ja-JP". Each
            // row must hold CheckBox1, because a missing control would make the cast null.
            StringBuilder s = new StringBuilder();
            foreach (GridViewRow r in grdlanguage.Rows)
            {
                CheckBox cb = (CheckBox)r.Cells[0].FindControl("CheckBox1");
                if (cb.Checked)
                    s.AppendFormat("{0},", r.Cells[2].Text);
            }

            // With nothing checked, no delete call is made, but the grid is still refreshed.
            if (s.Length > 0)
            {
                LanguagePO.DeleteMENUData(this.lblLname.Text.Trim(), s.ToString().Remove(s.ToString().Length - 1, 1));

            }
            this.getLangMenuList();
        }
        #endregion

        #endregion

    }/***end class***/
}/***end namespace***/
