/*
 * Web Forms page for maintaining a menu tree. It shows menu entries as a TreeView under a fixed
 * root, fills a detail form from the selected entry, and lets the user add, edit, delete and
 * reorder entries through MenuPO. Add, Edit and Delete act on txtFunction_ID, where "0" stands for
 * the root. ViewState carries state between postbacks: "edit" holds the pending mode read by Save,
 * "path" keeps the last loaded path, and "checkname" keeps the loaded name for the duplicate-name
 * check. After each successful write the form is reset, the parent list is rebound and the tree is
 * rebuilt from the database.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using eAIWeb.Mobile.BO;
using System.Data;

namespace eAIWeb.Mobile
{
    /// <summary>
    /// The hidden labels such as lbldelmsg, lblnodechange, lblrooterr and lblNodel supply message
    /// text that is copied into lblmsg, alerts or confirm scripts.
    /// </summary>
    public class MenuM : eAIWeb.BO.BasePage
    {
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected Button btnUp;
        protected Button btnDown;
        protected TreeView TreeView1;
        protected Button btnAdd;
        protected Button btnEdit;
        protected Button btnDel;
        protected Label lblfuntype;
        protected CheckBox cbxlblfuntype;
        protected Label lblFunction_ID;
        protected TextBox txtFunction_ID;
        protected Label lblName;
        protected TextBox txtName;
        protected Label lblNameerr;
        protected Label lblParent_ID;
        protected DropDownList ddlParent_ID;
        protected Label lblPath;
        protected TextBox txtPath;
        protected Label lblPatherr;
        protected Label Label1;
        protected TextBox txtPicPath;
        protected Label lblSeq;
        protected TextBox txtSeq;
        protected Label lblSeqerr;
        protected Button btnSave;
        protected Button btnCancel;
        protected Label lblmsg;
        protected Label lblnodechange;
        protected Label lblgetnodeerr;
        protected Label lbldelmsg;
        protected Label lblNodel;
        protected Label lblrooterr;
        protected Label lblrootdelerr;
        protected Label lblcheckName;
        protected Label lblEdit;
        protected Label lblAdd;
        protected Label lbllangerr;
        protected Label lbllangcheckerr;
        protected Label lbllanDelerr;
        protected Label lblRoot;

        /// <summary>
        /// Setup runs only on the first request; later postbacks keep tree, form and button states
        /// from view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                CreateMenu();
                // contralnouse selects the node with value path "0", so it must run after
                // CreateMenu has added the root, or FindNode returns null and Select throws.
                contralnouse();
                this.ViewState["path"] = "";
                this.ViewState["edit"] = "";
                ddlParent_IDs();
                // Starts with only Add available, which btnuse still gates on IsNewAuth.
                btnuse(false);
                TreeView1.SelectedNodeStyle.Font.Bold = true;
                TreeView1.SelectedNodeStyle.BackColor = System.Drawing.Color.LightGreen;
                // Rights are applied after btnuse so they override the enabled states it set.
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
            // The confirm text is rebuilt on every request, so a Cancel in the browser dialog
            // stops the postback and btnDel_Click never runs.
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }

        /// <summary>
        /// Rebuilds the whole tree from MenuPO.GetMenu under a root whose value is "0". Every write
        /// path calls this, so the tree always mirrors the stored rows. Any selection is lost.
        /// </summary>
        private void CreateMenu()
        {

            TreeNode root = new TreeNode();
            TreeView1.Nodes.Clear();
            root.Text = lblRoot.Text;
            root.Value = "0";
            root.NavigateUrl = "";
            root.Target = "_Top";
            TreeView1.Nodes.Clear();
            TreeView1.Nodes.Add(root);
            DataTable dt = MenuPO.GetMenu();
            if (dt != null)
            {
                // Rows with a null Parent_ID are top-level entries and are placed directly under
                // the root in ascending Seq order.
                DataRow[] rows = dt.Select("Parent_ID IS NULL", "Seq ASC");
                if (rows.Length > 0)
                {

                    foreach (DataRow row in rows)
                    {
                        CreateSubMenu(dt, row, root);
                    }
                }
            }
            TreeView1.ExpandAll();
        }
        /// <summary>
        /// Adds the node for the row under tNode and recurses into its children. A row that has
        /// children gets Target "node". A row without children gets Target "function".
        /// </summary>
        private void CreateSubMenu(DataTable dt, DataRow row, TreeNode tNode)
        {
            // Children are matched by comparing Parent_ID to this row's Function_ID as a string
            // and are ordered by Seq. For example, row 5 with children at Seq 2 and Seq 1 adds the
            // Seq 1 child first.
            DataRow[] rows = dt.Select("Parent_ID='" + row["Function_ID"] + "'", "Seq ASC");
            TreeNode node;
            if (rows.Length > 0)
            {
                node = new TreeNode();
                node.Text = row["Name"].ToString().Trim();
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "node";
                tNode.ChildNodes.Add(node);
                foreach (DataRow childRow in rows)
                {
                    CreateSubMenu(dt, childRow, node);
                }
                return;
            }
            else
            {
                node = new TreeNode();
                node.Text = row["Name"].ToString().Trim();
                node.Value = row["Function_ID"].ToString().Trim();
                node.NavigateUrl = "";
                node.Target = "function";
                tNode.ChildNodes.Add(node);
            }
        }

        /// <summary>
        /// Loads the selected entry into the form in read-only mode and enables the row buttons.
        /// Add stays on only where a child may be created.
        /// </summary>
        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
            // The root has no stored row, so the form is cleared and txtFunction_ID is set to "0",
            // which Add, Edit and Delete use to recognise the root.
            if (TreeView1.SelectedNode.Value == "0")
            {
                txtFunction_ID.Text = "0";
                txtName.Text = string.Empty;
                this.ViewState["checkname"] = "";
                ddlParent_ID.Text = string.Empty;
                txtPath.Text = string.Empty;
                txtPicPath.Text = string.Empty;
                txtSeq.Text = string.Empty;
                cbxlblfuntype.Checked = false;
                btnuse(true);
                btnSave.Enabled = false;
                btnCancel.Enabled = false;
                // txtPath was just cleared, so this turns Add back on after btnuse(true) switched
                // it off.
                btnAdd.Enabled = string.IsNullOrEmpty(txtPath.Text);
            }
            else
            {
                DataTable dt = MenuPO.GetNodeData(TreeView1.SelectedNode.Value.Trim());
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    txtFunction_ID.Text = row["Function_ID"].ToString().Trim();
                    txtName.Text = row["Name"].ToString().Trim();
                    // Save accepts this name without the duplicate check, so an edit that keeps
                    // the name is not rejected as a clash with itself.
                    this.ViewState["checkname"] = row["Name"].ToString().Trim();
                    ddlParent_ID.SelectedValue = row["Parent_ID"] == null ? "" : row["Parent_ID"].ToString().Trim();
                    txtPath.Text = row["Path"] == null ? "" : row["Path"].ToString().Trim();
                    txtPicPath.Text = row["Pic_Path"] == null ? "" : row["Pic_Path"].ToString().Trim();
                    // Saved so that unchecking the folder box during an edit can restore the
                    // stored path.
                    this.ViewState["path"] = row["Path"] == null ? "" : row["Path"].ToString().Trim();
                    // An entry without a path is shown as a folder: the box is checked and Add is
                    // allowed. An entry with a path is a leaf, so Add is disabled.
                    if (string.IsNullOrEmpty(txtPath.Text))
                    {
                        cbxlblfuntype.Checked = true;
                    }
                    else
                    {
                        cbxlblfuntype.Checked = false;
                    }
                    txtPath.Enabled = false;
                    txtPicPath.Enabled = false;
                    txtSeq.Text = row["Seq"].ToString().Trim();
                    row = null;
                    btnuse(true);
                    btnSave.Enabled = false;
                    btnCancel.Enabled = false;
                    btnAdd.Enabled = string.IsNullOrEmpty(txtPath.Text);
                    lblmsg.Text = string.Empty;
                }
                else
                {
                    cbxlblfuntype.Checked = false;
                    txtFunction_ID.Text = string.Empty;
                    txtName.Text = string.Empty;
                    ddlParent_ID.Text = string.Empty;
                    txtPath.Text = string.Empty;
                    txtPicPath.Text = string.Empty;
                    txtSeq.Text = string.Empty;
                    lblmsg.Text = lblgetnodeerr.Text;
                }
                // Depth is 0 for the root and 1 for top-level entries. New entries can only go
                // under depth 0 or 1, so the tree is at most two levels below the root.
                if (TreeView1.SelectedNode.Depth > 1)
                {
                    btnAdd.Enabled = false;
                }
            }
            // The folder box and name stay read-only until Edit or Add enables them.
            cbxlblfuntype.Enabled = false;
            txtName.Enabled = false;

            // These rights checks run last, so they override every enable decision made above.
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

        /// <summary>
        /// Binds the parent choices from MenuPO.ddlParent_ID using its Text and Value columns.
        /// </summary>
        private void ddlParent_IDs()
        {

            ddlParent_ID.Items.Clear();
            ddlParent_ID.DataSource = MenuPO.ddlParent_ID();
            ddlParent_ID.DataTextField = "Text";
            ddlParent_ID.DataValueField = "Value";
            ddlParent_ID.DataBind();
            // Setting SelectedValue to a value that is not among the bound items throws, so the
            // bound list must contain an item with an empty value.
            ddlParent_ID.SelectedValue = "";
        }
        /// <summary>
        /// Switches the entry between folder type (no path) and leaf type (path required), with
        /// AutoPostBack handling the change on the server.
        /// </summary>
        protected void cbxlblfuntype_CheckedChanged(object sender, EventArgs e)
        {

            if (cbxlblfuntype.Checked)
            {
                txtPath.Enabled = false;
                txtPath.Text = "";
            }
            else
            {
                // An existing entry for which checknodechange returns a positive count cannot
                // leave folder type. The box is re-checked and an alert is queued through the
                // ScriptManager. Entries being added have an empty ID and skip this check.
                if (!string.IsNullOrEmpty(txtFunction_ID.Text.Trim()) && MenuPO.checknodechange(txtFunction_ID.Text.Trim()) > 0)
                {
                    cbxlblfuntype.Checked = true;


                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "nodechange", string.Format("alert('{0}');", lblnodechange.Text), true);
                }
                else
                {
                    txtPath.Enabled = true;
                    // Restores the path saved at the last selection rather than leaving the box
                    // empty.
                    txtPath.Text = this.ViewState["path"].ToString().Trim();
                }
            }
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
        }

        /// <summary>
        /// Validates and then writes the form according to the mode stored in ViewState["edit"]. If
        /// the mode is neither "add" nor "edit", nothing is written.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // The save passes when MenuPO.checkFunction_Name returns 0 for this name and parent,
            // or when the name equals the one loaded at selection. Otherwise lblcheckName is
            // shown.
            if (MenuPO.checkFunction_Name(txtName.Text.Trim(), ddlParent_ID.SelectedValue.ToString().Trim()) == 0 || Convert.ToString(this.ViewState["checkname"]) == txtName.Text.Trim())
            {
                bool isSave = true;
                if (string.IsNullOrEmpty(txtName.Text))
                {
                    isSave = false;
                    lblNameerr.Visible = true;
                }
                // A path is required only for leaf entries. Folder entries are saved with an empty
                // path.
                if (!cbxlblfuntype.Checked && string.IsNullOrEmpty(txtPath.Text))
                {
                    isSave = false;
                    lblPatherr.Visible = true;
                }
                if (string.IsNullOrEmpty(txtSeq.Text))
                {
                    isSave = false;
                    lblSeqerr.Visible = true;
                }
                if (isSave)
                {
                    // The error labels are hidden only after all three checks pass, so a failed
                    // check keeps earlier errors visible.
                    if (this.ViewState["edit"].ToString() == "add")
                    {
                        lblNameerr.Visible = false;
                        lblPatherr.Visible = false;
                        lblSeqerr.Visible = false;
                        lblmsg.Text = "";
                        // A positive result counts as success. The form is reset and the tree
                        // rebuilt from the database. On failure the form stays as entered and
                        // lblAdd is shown.
                        if (MenuPO.ADDdata(ddlParent_ID.SelectedValue.ToString().Trim(), txtPath.Text.Trim(), txtPicPath.Text.Trim(), txtName.Text.Trim(), txtSeq.Text.Trim()) > 0)
                        {
                            lblmsg.Text = "";
                            ddlParent_IDs();
                            lblmsg.Text = "";
                            contralnouse();
                            btnuse(false);
                            CreateMenu();
                        }
                        else
                        {
                            lblmsg.Text = lblAdd.Text;
                        }
                    }
                    if (this.ViewState["edit"].ToString() == "edit")
                    {
                        lblNameerr.Visible = false;
                        lblPatherr.Visible = false;
                        lblSeqerr.Visible = false;
                        // Edit sends the ID together with the current parent and Seq. Both
                        // controls stay disabled in edit mode, so those values are unchanged.
                        if (MenuPO.Editdata(txtFunction_ID.Text.Trim(), ddlParent_ID.SelectedValue.ToString().Trim(), txtPath.Text.Trim(), txtPicPath.Text.Trim(), txtName.Text.Trim(), txtSeq.Text.Trim()) > 0)
                        {
                            lblmsg.Text = "";
                            ddlParent_IDs();
                            lblmsg.Text = "";
                            contralnouse();
                            btnuse(false);
                            CreateMenu();
                        }
                        else
                        {
                            lblmsg.Text = lblEdit.Text;
                        }
                    }
                }
            }
            else
            {
                lblmsg.Text = lblcheckName.Text;
            }
        }

        /// <summary>
        /// Drops the pending input and returns to the root. ViewState["edit"] keeps its value, but
        /// Save stays disabled until Add or Edit runs again.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            lblmsg.Text = "";
            contralnouse();
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
            btnuse(false);
        }
        /// <summary>
        /// Prepares an empty form for a child of the selected node, or a top-level entry when the
        /// root is selected.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
           
            // An empty parent creates a top-level entry. MenuPO.countseq receives the same parent
            // key to produce the new Seq.
            if (txtFunction_ID.Text.Trim() == "0")
            {
                ddlParent_ID.Text = string.Empty;
                ddlParent_ID.Enabled = false;
                txtSeq.Text = MenuPO.countseq(string.Empty).ToString();
            }
            else
            {
                ddlParent_ID.SelectedValue = txtFunction_ID.Text.Trim();
                ddlParent_ID.Enabled = false;
                txtSeq.Text = MenuPO.countseq(txtFunction_ID.Text.Trim()).ToString();
            }
            // Seq comes only from countseq. Users cannot type it and change order only with Up and
            // Down.
            txtSeq.Enabled = false;
            cbxlblfuntype.Checked = false;
            cbxlblfuntype.Enabled = true;
            // Clearing the ID disables the child-count guard in cbxlblfuntype_CheckedChanged and
            // marks the form as a new entry.
            txtFunction_ID.Text = string.Empty;
            txtFunction_ID.Enabled = false;
            txtName.Text = string.Empty;
            txtName.Enabled = true;
            txtPath.Text = string.Empty;
            txtPicPath.Text = string.Empty;
            if (cbxlblfuntype.Checked)
            {
                txtPath.Enabled = false;
            }
            else
            {
                txtPath.Enabled = true;
            }
            // Sets the mode that btnSave_Click reads.
            this.ViewState["edit"] = "add";
            this.ViewState["checkname"] = "";//新增時不沿用所選節點的名稱,否則與所選目錄同名可略過重複檢查
            btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
            btnSave.Enabled = true;
            btnAdd.Enabled = false;
            btnCancel.Enabled = true;
            btnEdit.Enabled = false;
            btnDel.Enabled = false;
            txtPicPath.Enabled = true;

        }
        /// <summary>
        /// The root cannot be edited. Any other entry unlocks the name, folder box and picture
        /// path, while parent and Seq stay locked.
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {

            if (txtFunction_ID.Text.Trim() == "0")
            {
                lblmsg.Text = lblrooterr.Text;
            }
            else
            {

                lblmsg.Text = "";
                btnAdd.Enabled = false;
                btnDel.Enabled = false;
                btnSave.Enabled = true;
                btnCancel.Enabled = true;
                btnEdit.Enabled = false;
                this.ViewState["edit"] = "edit";
                cbxlblfuntype.Enabled = true;
                txtName.Enabled = true;
                // Folder entries keep the path box disabled until the box is unchecked.
                if (!cbxlblfuntype.Checked)
                {
                    txtPath.Enabled = true;
                }
                txtPicPath.Enabled = true;
            }
        }
        /// <summary>
        /// The root is refused. Any other entry is deleted only when MenuPO.checkdeldata returns 0,
        /// otherwise lblNodel is shown.
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            if (txtFunction_ID.Text.Trim() == "0")
            {
                lblmsg.Text = lblrootdelerr.Text;
            }
            else
            {
                if (MenuPO.checkdeldata(txtFunction_ID.Text.Trim()) == 0)
                {
                    MenuPO.deldata(txtFunction_ID.Text.Trim(), txtName.Text.Trim());
                    lblmsg.Text = "";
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

        }

        /// <summary>
        /// Moves the selected entry one place up among its siblings by swapping its stored Seq with
        /// the previous sibling's. A selected node is required, and btnuse(false) keeps this button
        /// off until one is chosen.
        /// </summary>
        protected void btnUp_Click(object sender, EventArgs e)
        {
            if (TreeView1.SelectedNode.Value != "0")
            {
                int index = 0;
                int nowseq = 0;
                int preseq = 0;
                // CreateMenu drops the selection, so the value path such as "0/5/12" is kept to
                // reselect the same node afterwards. The parent does not change, so the path stays
                // valid.
                string selectpath = TreeView1.SelectedNode.ValuePath;
                // The position is found by comparing node values. If values repeat, the last match
                // wins.
                for (int i = 0; i < TreeView1.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    if (TreeView1.SelectedNode.Parent.ChildNodes[i].Value.Trim() == TreeView1.SelectedNode.Value.Trim())
                    {
                        index = i;
                    }
                }
                // The first sibling has no predecessor, so nothing is swapped, but the node is
                // still reselected.
                if (index > 0)
                {
                    nowseq = int.Parse(MenuPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    preseq = int.Parse(MenuPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index - 1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    // Swaps the stored Seq values. For example, if A has Seq 1 and B has Seq 3,
                    // selecting B gives B Seq 1 and A Seq 3. int.Parse throws if a stored Seq is
                    // not an integer.
                    MenuPO.changnodeseq(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim(), preseq, TreeView1.SelectedNode.Parent.ChildNodes[index - 1].Value.Trim(), nowseq);
                    // Selecting in code does not raise SelectedNodeChanged, so the form is not
                    // reloaded and the new Seq is copied into txtSeq by hand.
                    txtSeq.Text = preseq.ToString();
                    CreateMenu();
                }
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
                TreeView1.FindNode(selectpath).Select();
            }
        }

        /// <summary>
        /// Mirror of btnUp_Click: swaps Seq with the next sibling and reselects the node by its
        /// saved value path.
        /// </summary>
        protected void btnDown_Click(object sender, EventArgs e)
        {
            if (TreeView1.SelectedNode.Value != "0")
            {
                int index = 0;
                int nowseq = 0;
                int nextseq = 0;
                string selectpath = TreeView1.SelectedNode.ValuePath;
                for (int i = 0; i < TreeView1.SelectedNode.Parent.ChildNodes.Count; i++)
                {
                    if (TreeView1.SelectedNode.Parent.ChildNodes[i].Value.Trim() == TreeView1.SelectedNode.Value.Trim())
                    {
                        index = i;
                    }
                }
                // The last sibling has no successor, so no swap happens.
                if (index < TreeView1.SelectedNode.Parent.ChildNodes.Count - 1)
                {
                    nowseq = int.Parse(MenuPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    nextseq = int.Parse(MenuPO.GetNodeData(TreeView1.SelectedNode.Parent.ChildNodes[index + 1].Value.Trim()).Rows[0]["Seq"].ToString().Trim());
                    MenuPO.changnodeseq(TreeView1.SelectedNode.Parent.ChildNodes[index].Value.Trim(), nextseq, TreeView1.SelectedNode.Parent.ChildNodes[index + 1].Value.Trim(), nowseq);
                    txtSeq.Text = nextseq.ToString();
                    CreateMenu();
                }
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lbldelmsg.Text);
                TreeView1.FindNode(selectpath).Select();
                lblmsg.Text = "";
            }
        }

        /// <summary>
        /// Empties and disables every form input and puts the form back on the root. It needs the
        /// root node to be present in the tree.
        /// </summary>
        private void contralnouse()
        {
            bool isuse = false;

            cbxlblfuntype.Enabled = isuse;
            cbxlblfuntype.Checked = isuse;
            txtFunction_ID.Enabled = isuse;
            txtFunction_ID.Text = string.Empty;
            txtName.Text = string.Empty;
            txtName.Enabled = isuse;
            ddlParent_ID.Text = string.Empty;
            ddlParent_ID.Enabled = isuse;
            txtPath.Enabled = isuse;
            txtPath.Text = string.Empty;
            txtPicPath.Enabled = isuse;
            txtPicPath.Text = string.Empty;
            txtSeq.Enabled = isuse;
            txtSeq.Text = string.Empty;
            // The root has value path "0", and setting txtFunction_ID to "0" makes later Add, Edit
            // and Delete act as if the root were selected.
            TreeView1.FindNode("0").Select();
            txtFunction_ID.Text = "0";



        }

        /// <summary>
        /// true enables the row actions (Edit, Delete, Save, Cancel, Up, Down) and turns Add off.
        /// false turns all of them off, and Add follows IsNewAuth. Callers adjust Save, Cancel and
        /// Add afterwards as needed.
        /// </summary>
        private void btnuse(bool use)
        {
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
