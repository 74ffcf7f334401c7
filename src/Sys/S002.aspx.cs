/*
 * Maintains a hierarchy of groups on one page. The tree is rebuilt from the table returned by
 * sysGroupPO.GetMenu. Selecting a node loads its row into the edit fields, and Add, Edit, Delete,
 * Up, Down and Save call sysGroupPO and then redraw the tree. The root node carries the value "0"
 * and stands for no group; txtGroup_ID holding "0" is how the handlers tell that the root is the
 * current item. ViewState["edit"] tells Save whether to insert ("add") or update ("edit"), and
 * ViewState["checkname"] keeps the name loaded from the database for the duplicate-name test.
 */
using System;
using eAIWeb.BO.PO;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace eAIWeb.Sys
{
    /// <summary>
    /// 群組設定檔
    /// </summary>
    public class sysGroupt : BO.BasePage
    {
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected Button btnUp;
        protected Button btnDown;
        protected TreeView TreeView1;
        protected Button btnAdd;
        protected Button btnEdit;
        protected Button btnDel;
        protected Label lblGroup_ID;
        protected TextBox txtGroup_ID;
        protected Label lblGroup_Name;
        protected TextBox txtGroup_Name;
        protected Label lblNameerr;
        protected Label lblParent_Group_ID;
        protected DropDownList ddlParent_Group_ID;
        protected Label lblLev;
        protected TextBox txtLev;
        protected Label lblSeq;
        protected TextBox txtSeq;
        protected Button btnSave;
        protected Button btnCancel;
        protected Label lblmsg;
        /// <summary>
        /// The labels from here to lblRoot only supply text: the handlers copy their Text into
        /// lblmsg, into the delete confirm script, or use it as the root caption.
        /// </summary>
        protected Label lblgetnodeerr;
        protected Label lbldelmsg;
        protected Label lblNodel;
        protected Label lblrooterr;
        protected Label lblrootdelerr;
        protected Label lblcheckName;
        protected Label lblEdit;
        protected Label lblAdd;
        protected Label lblRoot;

        /// <summary>
        /// 副程式(網頁載入時動作)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // On the first request only, the tree is built before contralnouse runs, because
            // contralnouse selects the node with value "0" through FindNode and needs the root to
            // exist already.
            if (!IsPostBack)
            {
                CreateMenu();
                contralnouse();
                // Makes the browser ask for confirmation with the lbldelmsg text and cancels the
                // postback when the user declines; most handlers set this script again after they
                // run.
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
                ViewState["edit"] = "";
                ddlParent_IDs();
                // With false, every button except Add is disabled, and Add follows the new right;
                // the rights checks below can still disable Add, Up, Down, Edit and Delete.
                btnuse(false);
                TreeView1.SelectedNodeStyle.Font.Bold = true;
                TreeView1.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;
                if (!User.IsDeleteAuth)
                    btnDel.Enabled = false;

                if (!User.IsModifyAuth)
                {
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnEdit.Enabled = false;
                }

                if (!User.IsNewAuth)
                    btnAdd.Enabled = false;
                ViewState["edit"] = "";
            }
        }

        /// <summary>
        /// 副程式(建立TREENODE)
        /// </summary>
        private void CreateMenu()
        {
            // Rebuilds the whole tree: a root node with value "0" and caption lblRoot, then each
            // top-level group (null Parent_Group_ID, ordered by Seq) handed to CreateSubMenu to
            // add itself and its descendants. Clearing the nodes drops any selection, which is why
            // Up and Down reselect by path afterwards.
            TreeNode node = new TreeNode();
            TreeView1.Nodes.Clear();
            node.Text = lblRoot.Text;
            node.Value = "0";
            node.NavigateUrl = "";
            node.Target = "_Top";
            TreeView1.Nodes.Clear();   //因為sub會先自動建立一次,故先刪除一次除root
            TreeView1.Nodes.Add(node);
            // When GetMenu returns null the tree keeps only the root node.
            DataTable dt = sysGroupPO.GetMenu();
            if (dt != null)
            {
                DataRow[] rows = dt.Select("Parent_Group_ID IS NULL","Seq ASC");
                if (rows.Length > 0)
                {
                    foreach (DataRow row in rows)
                    {
                        CreateSubMenu(dt, row, node);
                    }
                }
            }
            lblmsg.Text = string.Empty;
            TreeView1.ExpandAll();
        }

        /// <summary>
        /// 副程式(把Menu做成一層層)
        /// </summary>
        /// <param name="dt">資料集</param>
        /// <param name="row">資料列</param>
        /// <param name="tNode">TreeNode</param>
        private void CreateSubMenu(DataTable dt, DataRow row, TreeNode tNode)
        {
            // Finds the direct children of this row by matching Parent_Group_ID to its Group_ID,
            // ordered by Seq, and recurses into each. For example, group A with children B (Seq 2)
            // and C (Seq 1) yields A > C, B under the given node.
            DataRow[] rows = dt.Select("Parent_Group_ID='" + row["Group_ID"] + "'", "Seq ASC");
            if (rows.Length > 0)
            {
                // A group with children gets Target "node"; a group without children takes the
                // else branch and gets Target "function". Both use the trimmed Group_ID as the
                // node value that the other handlers look up.
                TreeNode node = new TreeNode();
                node.Text = row["Group_Name"].ToString().Trim();
                node.Value = row["Group_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                tNode.ChildNodes.Add(node);
                foreach (DataRow row1 in rows)
                {
                    CreateSubMenu(dt, row1, node);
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
        /// 副程式(當Tree按下選取項目時在TEXT上變化動作)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Root selected: the fields are cleared and txtGroup_ID is set to "0". Add stays
            // usable, and so do Edit and Down from btnuse(true), but btnEdit_Click only reports
            // lblrooterr for the root and btnDown_Click ignores it.
            if (TreeView1.SelectedNode.Value == "0")//按下root
            {
                txtGroup_ID.Text = "0";
                txtGroup_Name.Text = string.Empty;
                ViewState["checkname"] = "";
                ddlParent_Group_ID.Text = string.Empty;
                txtLev.Text = string.Empty;
                txtSeq.Text = string.Empty;
                btnuse(true);
                btnSave.Enabled = false;
                btnCancel.Enabled = false;
                btnAdd.Enabled = true;
                btnUp.Enabled = false;
                btnDel.Enabled = false;
                txtGroup_Name.Enabled = false;
            }
            else//按下一般節點
            {
                // Up and Delete start disabled here. btnuse(true) enables them again only when the
                // group's row is found, so they stay off when the lookup returns no rows.
                btnUp.Enabled = false;
                btnDel.Enabled = false;
                DataTable dt = sysGroupPO.GetNodeData(TreeView1.SelectedNode.Value.Trim());
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    txtGroup_ID.Text = row["Group_ID"].ToString().Trim();
                    txtGroup_Name.Text = row["Group_Name"].ToString().Trim();
                    // Keeps the stored name so that saving an edit without changing the name is
                    // not rejected by the duplicate-name check in btnSave_Click.
                    ViewState["checkname"] = row["Group_Name"].ToString().Trim();
                    // The parent value is set as the list's selection, so it has to be one of the
                    // items bound by ddlParent_IDs.
                    ddlParent_Group_ID.SelectedValue = (row["Parent_Group_ID"] == null) ? "" : row["Parent_Group_ID"].ToString().Trim();
                    txtLev.Text = row["Lev"].ToString().Trim();
                    txtSeq.Text = row["Seq"].ToString().Trim();
                    row = null;
                    btnuse(true);
                    btnSave.Enabled = false;
                    btnCancel.Enabled = false;
                    btnAdd.Enabled = true;
                    lblmsg.Text = string.Empty;
                    txtGroup_Name.Enabled = false;
                }
                else//撈取不到值
                {
                    txtGroup_ID.Text = string.Empty;
                    txtGroup_Name.Text = string.Empty;
                    ViewState["checkname"] = "";
                    ddlParent_Group_ID.Text = string.Empty;
                    txtLev.Text = string.Empty;
                    txtSeq.Text = string.Empty;
                    lblmsg.Text = lblgetnodeerr.Text;
                    txtGroup_Name.Enabled = false;
                }
            }
            // Rights are applied after the branches because btnuse(true) and the direct
            // assignments above may have enabled buttons this user is not allowed to use.
            if (!User.IsDeleteAuth)
                btnDel.Enabled = false;

            if (!User.IsModifyAuth)
            {
                btnUp.Enabled = false;
                btnDown.Enabled = false;
                btnEdit.Enabled = false;
            }

            if (!User.IsNewAuth)
                btnAdd.Enabled = false;
        }

        /// <summary>
        /// 副程式(ddlParent_IDs下拉式選單)
        /// </summary>
        private void ddlParent_IDs()
        {
            // Items are cleared first so rebinding after a save or delete does not append a second
            // copy of the list; the source supplies Text and Value columns.
            ddlParent_Group_ID.Items.Clear();
            ddlParent_Group_ID.DataSource = sysGroupPO.ddlParent_Group();
            ddlParent_Group_ID.DataTextField = "Text";
            ddlParent_Group_ID.DataValueField = "Value";
            ddlParent_Group_ID.DataBind();
        }

        /// <summary>
        /// 副程式(btnCancel)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Drops the pending add or edit: contralnouse empties the fields and selects the root,
            // and btnuse(false) leaves only Add available.
            lblmsg.Text = string.Empty;
            contralnouse();
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
            btnuse(false);
        }

        /// <summary>
        /// 副程式(btnAdd)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // The new group goes under the current item. From the root it has no parent, Lev 0,
            // and Seq from countseq with an empty id. Otherwise, for a selected group with ID 5 at
            // Lev 1, the parent becomes 5, Lev becomes 2, and Seq comes from countseq("5").
            if (txtGroup_ID.Text.Trim() == "0")//按下root的情況下,Parent_Group_ID自動為null,層級目前為0,Seq為count
            {
                ddlParent_Group_ID.Text = string.Empty;
                txtLev.Text = "0";
                txtSeq.Text = sysGroupPO.countseq(string.Empty).ToString();
            }
            else//一般接點
            {
                ddlParent_Group_ID.SelectedValue = txtGroup_ID.Text.Trim();
                // txtLev must hold an integer here; Int32.Parse throws on empty or non-numeric
                // text.
                txtLev.Text = (Int32.Parse(txtLev.Text) + 1).ToString();
                txtSeq.Text = sysGroupPO.countseq(txtGroup_ID.Text.Trim()).ToString();
            }
            txtGroup_ID.Enabled = false;
            // The ID is cleared because the new group has no ID yet. Only the name field is left
            // editable, so parent, level and order stay as computed above.
            txtGroup_ID.Text = string.Empty;
            txtGroup_Name.Enabled = true;
            txtGroup_Name.Text = string.Empty;
            ddlParent_Group_ID.Enabled = false;
            txtLev.Enabled = false;
            txtSeq.Enabled = false;
            // Makes btnSave_Click call ADDdata instead of Editdata.
            ViewState["edit"] = "add";
            ViewState["checkname"] = "";//新增時不沿用所選節點的名稱,否則與所選群組同名可略過重複檢查
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
            btnSave.Enabled = true;
            btnAdd.Enabled = false;
            btnCancel.Enabled = true;
            btnEdit.Enabled = false;
            btnDel.Enabled = false;
        }

        /// <summary>
        /// 副程式(btnEdit)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // The root cannot be renamed, so it only shows the lblrooterr message. For a group,
            // only the name field is opened; Save passes the unchanged Seq with the new name.
            if (txtGroup_ID.Text.Trim() == "0")//ROOT
            {
                lblmsg.Text = lblrooterr.Text;
            }
            else//非ROOT
            {
                lblmsg.Text = string.Empty;
                btnAdd.Enabled = false;
                btnDel.Enabled = false;
                btnSave.Enabled = true;
                btnEdit.Enabled = false;
                btnCancel.Enabled = true;
                ViewState["edit"] = "edit";
                txtGroup_Name.Enabled = true;
            }
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }

        /// <summary>
        /// 副程式(btnDel)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            // The root cannot be deleted. For a group, the delete happens only when sysDelcheck
            // returns 0; afterwards the parent list, form, buttons and tree are all rebuilt so the
            // removed group disappears from each.
            if (txtGroup_ID.Text.Trim() == "0")//ROOT
            {
                lblmsg.Text = lblrootdelerr.Text;
            }
            else//非ROOT
            {
                if (sysGroupPO.sysDelcheck(txtGroup_ID.Text.Trim()) == 0)//確認沒有子接點才可刪
                {
                    sysGroupPO.deldata(txtGroup_ID.Text.Trim());
                    lblmsg.Text = string.Empty;
                    ddlParent_IDs();
                    contralnouse();
                    btnuse(false);
                    CreateMenu();
                }
                else
                {
                    lblmsg.Text = lblNodel.Text;
                }
            }
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }

        /// <summary>
        /// 副程式(btnUp)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnUp_Click(object sender, EventArgs e)
        {
            // Finds the selected node's position among its siblings by comparing values. It then
            // swaps its Seq with the previous sibling's through changnodeseq; top-level groups
            // have the root as parent, so Parent is set for any non-root node. Example: A (Seq 1)
            // and B (Seq 3), B selected at index 1: nowseq 3, preseq 1, B gets 1 and A gets 3, so
            // B is drawn first.
            if (TreeView1.SelectedNode.Value != "0")//非ROOT
            {
                int index = 0;
                int nowseq = 0;
                int preseq = 0;
                // The value path is taken before CreateMenu replaces every node. It still finds
                // the same group afterwards because only the order among siblings changes, not the
                // parent chain.
                string nodepath = TreeView1.SelectedNode.ValuePath;
                for (int i = 0; i < TreeView1.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    if (TreeView1.SelectedNode.Parent.ChildNodes[i].Value.Trim() == TreeView1.SelectedNode.Value.Trim())
                    {
                        index = i;
                    }
                }
                // At index 0 nothing is swapped and the tree is not rebuilt, but the node is still
                // reselected.
                if (index > 0)//此節點非第一筆可往上移
                {
                    nowseq = int.Parse(sysGroupPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    preseq = int.Parse(sysGroupPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index - 1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    sysGroupPO.changnodeseq(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim(), preseq, TreeView1.SelectedNode.Parent.ChildNodes[index - 1].Value.Trim(), nowseq);
                    txtSeq.Text = preseq.ToString();
                    CreateMenu();
                }
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
                TreeView1.FindNode(nodepath).Select();
            }
        }

        /// <summary>
        /// 副程式(btnDown)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Mirror of btnUp_Click: swaps the Seq values of the selected node and the next
            // sibling, so C (Seq 2) followed by D (Seq 5) becomes D with 2 and C with 5. The last
            // sibling is left unchanged.
            if (TreeView1.SelectedNode.Value != "0")//非ROOT
            {
                int index = 0;
                int nowseq = 0;
                int nextseq = 0;
                string nodepath = TreeView1.SelectedNode.ValuePath;
                for (int i = 0; i < TreeView1.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    if (TreeView1.SelectedNode.Parent.ChildNodes[i].Value.Trim() == TreeView1.SelectedNode.Value.Trim())
                    {
                        index = i;
                    }
                }
                if (index < TreeView1.SelectedNode.Parent.ChildNodes.Count - 1)//此節點非最後一筆可往下移
                {
                    nowseq = int.Parse(sysGroupPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    nextseq = int.Parse(sysGroupPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index + 1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    sysGroupPO.changnodeseq(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim(), nextseq, TreeView1.SelectedNode.Parent.ChildNodes[index + 1].Value.Trim(), nowseq);
                    txtSeq.Text = nextseq.ToString();
                    CreateMenu();
                }
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
                TreeView1.FindNode(nodepath).Select();
            }
        }

        /// <summary>
        /// 副程式(btnSave)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // An empty or blank name shows lblNameerr and nothing is saved.
            bool n_check = true;
            if (string.IsNullOrEmpty(txtGroup_Name.Text.Trim()))
            {
                n_check = false;
                lblNameerr.Visible = true;
            }

            if (n_check)
            {
                lblNameerr.Visible = false;
                lblmsg.Text = string.Empty;
                // For an edit, checkname holds the loaded name, so keeping "Sales" passes even
                // though checkName finds the group itself, while renaming it to an existing name
                // fails. For an add, checkname is empty, so any existing name is refused.
                if (sysGroupPO.checkName(txtGroup_Name.Text.Trim()) == 0 || Convert.ToString(ViewState["checkname"]) == txtGroup_Name.Text.Trim())//判斷新增值是否重複,同名稱排除掉
                {
                    // Both mode tests run, but ViewState["edit"] holds a single value, so at most
                    // one of the two saves is attempted.
                    if (ViewState["edit"].ToString() == "add")//新增
                    {
                        // A result above zero counts as success and resets the page; otherwise the
                        // lblAdd message is shown and the form stays filled for another try.
                        if (sysGroupPO.ADDdata(txtGroup_Name.Text.Trim(), ddlParent_Group_ID.SelectedValue.ToString().Trim(), txtLev.Text.Trim(), txtSeq.Text.Trim()) > 0)
                        {
                            lblmsg.Text = string.Empty;
                            ddlParent_IDs();
                            lblmsg.Text = string.Empty;
                            contralnouse();
                            btnuse(false);
                            CreateMenu();
                        }
                        else
                            lblmsg.Text = lblAdd.Text;
                    }
                    if (ViewState["edit"].ToString() == "edit")//編輯
                    {
                        // Only the name and Seq are sent with the ID; the parent and level of an
                        // existing group are not changed here.
                        if (sysGroupPO.Editdata(txtGroup_ID.Text.Trim(), txtGroup_Name.Text.Trim(),txtSeq.Text.Trim()) > 0)
                        {
                            lblmsg.Text = string.Empty;
                            ddlParent_IDs();
                            lblmsg.Text = string.Empty;
                            contralnouse();
                            btnuse(false);
                            CreateMenu();
                        }
                        else
                            lblmsg.Text = lblEdit.Text;
                    }
                }
                else//名稱重複
                {
                    lblmsg.Text = lblcheckName.Text;
                }
            }
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }

        /// <summary>
        /// 副程式(內容清空並禁用)
        /// </summary>
        private void contralnouse()
        {
            // Returns the page to the root state: txtGroup_ID "0" makes a following Add create a
            // top-level group, every field is emptied and locked, and the root node is selected,
            // which requires the tree to be built.
            bool enabled = false;
            txtGroup_ID.Text = "0";
            txtGroup_ID.Enabled = enabled;
            txtGroup_Name.Text = string.Empty;
            txtGroup_Name.Enabled = enabled;
            ddlParent_Group_ID.Text = string.Empty;
            ddlParent_Group_ID.Enabled = enabled;
            txtLev.Text = string.Empty;
            txtLev.Enabled = enabled;
            txtSeq.Text = string.Empty;
            txtSeq.Enabled = enabled;
            lblmsg.Text = string.Empty;
            TreeView1.FindNode("0").Select();
        }

        /// <summary>
        /// 副程式(btnuse 啟用及禁用)
        /// </summary>
        /// <param name="use"></param>
        private void btnuse(bool use)
        {
            // With false, every button is disabled except Add, which follows the new right; with
            // true, every button is enabled and Add is disabled. Other rights are not checked
            // here, so callers that enable buttons apply them afterwards.
            btnAdd.Enabled = !use && User.IsNewAuth;
            btnEdit.Enabled = use;
            btnDel.Enabled = use;
            btnSave.Enabled = use;
            btnCancel.Enabled = use;
            btnUp.Enabled = use;
            btnDown.Enabled = use;
        }
    }
}
