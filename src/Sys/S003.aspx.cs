/*
 * Maintains language entries, each a CultureValue code with a CultureText label, in a sortable
 * grid with a jQuery UI dialog for editing. GetData reloads LanguagePO.GetData after every change
 * and binds it with the sort kept in ViewState. Add or a row click fills and opens the dialog;
 * Save inserts or updates and closes it; Delete removes the checked rows. lblBCultureValue holds
 * the code of the row being edited and is empty while adding, which is how Save and CheckFormat
 * tell an insert from an update.
 */
using System;
using System.Data;
using System.Text;
using eAIWeb.BO.PO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace eAIWeb.Sys
{
    /// <summary>
    /// 語系
    /// </summary>
    public class sysLanguage : BO.BasePage
    {
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected ImageButton btnAdd;
        protected ImageButton btnDel;
        protected GridView GridView1;
        protected UpdatePanel UpdatePanel2;
        protected Label lblCultureValue;
        protected TextBox txtCultureValue;
        protected Label lblBCultureValue;
        protected Label lbltxtCultureValueerr;
        protected Label lblCultureText;
        protected TextBox txtCultureText;
        protected Label lblCultureTextErr;
        protected Button btnSave;
        protected Button btnCancel;
        protected Label lblIsBlank;
        protected Label lblIsDuplicate;
        protected Label lblDelMsg;
        protected Label lbldelerr;

        /// <summary>
        /// 副程式(網頁載入時動作)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                btnDel.OnClientClick = string.Format("if (confirm('{0}') == false) return false;", lblDelMsg.Text);
                GetData();
            }
            // Registered on every request, postbacks included, so the page's client-side init()
            // runs after each response.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "bind", "init();", true);
        }

        /// <summary>
        /// 副程式(綁定GRIDVIEWS值並過濾)
        /// </summary>
        private void GetData()
        {
            // An empty table gets one blank row so the grid still renders; the first two cells of
            // that placeholder row are then disabled.
            bool IsNew = false;
            DataTable dt = LanguagePO.GetData();
            if (dt != null && dt.Rows.Count == 0)
            {
                dt.Rows.Add(dt.NewRow());
                IsNew = true;
            }

            // The default order is CultureValue ascending, replaced by the column and direction
            // that GridView1_Sorting stored in ViewState.
            string[] sort = { "CultureValue", "ASC" };
            if (ViewState["SortExpression"] != null)
            {
                sort[0] = (String)ViewState["SortExpression"];
                sort[1] = (String)ViewState["SortDirection"];
            }
            dt.DefaultView.Sort = string.Format("{0} {1}", sort[0], sort[1]);
            GridView1.DataSource = dt;
            GridView1.DataBind();

            if (IsNew)
            {
                GridView1.Rows[0].Cells[0].Enabled = false;
                GridView1.Rows[0].Cells[1].Enabled = false;
            }
        }

        /// <summary>
        /// 副程式(Sorting)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Clicking the column that is already sorted ascending switches it to descending; any
            // other click sorts ascending. Example: CultureText gives ASC, again gives DESC, a
            // third click gives ASC, and then CultureValue gives ASC.
            string sortDirection = "ASC";
            string previousSortExpression = ViewState["SortExpression"] as String;
            if (previousSortExpression != null && previousSortExpression == e.SortExpression)
            {
                string oldsortDirection = ViewState["SortDirection"] as String;
                if (oldsortDirection != null && oldsortDirection == "ASC")
                {
                    sortDirection = "DESC";
                }
            }

            ViewState["SortDirection"] = sortDirection;
            ViewState["SortExpression"] = e.SortExpression;
            GetData();
        }

        /// <summary>
        /// 副程式(GridView指到的資料時變色 和 sorting時的圖示)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#80FFFF';");
            }
            // RowState is a flag set, so a row that is both alternate and selected is not equal to
            // Alternate and gets the LightYellow restore colour.
            if (e.Row.RowState == DataControlRowState.Alternate)
            {
                e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor='MintCream';");
            }
            else
            {
                e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor='LightYellow';");
            }

            // Adds a ▲ or ▼ label to the header cell whose column SortExpression matches the
            // stored one, using the column's index to find the cell.
            if (ViewState["SortDirection"] != null && ViewState["SortExpression"] != null)
            {
                if (e.Row.RowType == DataControlRowType.Header)
                {
                    foreach (DataControlField column in GridView1.Columns)
                    {
                        if (column.SortExpression.Equals(ViewState["SortExpression"].ToString().Trim()))
                        {
                            Label SortImage = new Label();
                            SortImage.Text = ViewState["SortDirection"].ToString().Equals("ASC") ? "▲" : "▼";
                            e.Row.Cells[GridView1.Columns.IndexOf(column)].Controls.Add(SortImage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 副程式(btnAdd)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAdd_Click(object sender, ImageClickEventArgs e)
        {
            // An empty lblBCultureValue marks the dialog as an insert, and the code field is
            // enabled because a new code must be entered.
            txtCultureValue.Text = string.Empty;
            txtCultureText.Text = string.Empty;
            lblBCultureValue.Text = string.Empty;
            txtCultureText.Enabled = true;
            txtCultureValue.Enabled = true;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "add", "$('[id$=maintenance-form]').dialog('open')", true);
            GetData();
        }

        /// <summary>
        /// 副程式(資料方格列下指定時事件作用)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cell 2 holds the code and cell 3 the label; the label is HTML-decoded because bound
            // cell text is encoded. The code is kept in lblBCultureValue to mark an update, and
            // its field is locked so the key sent to UpdateData stays the loaded one.
            txtCultureValue.Text = GridView1.Rows[GridView1.SelectedIndex].Cells[2].Text;
            txtCultureText.Text = Server.HtmlDecode(GridView1.Rows[GridView1.SelectedIndex].Cells[3].Text);
            lblBCultureValue.Text = GridView1.Rows[GridView1.SelectedIndex].Cells[2].Text;
            txtCultureValue.Enabled = false;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "add", "$('[id$=maintenance-form]').dialog('open')", true);
        }

        /// <summary>
        /// 副程式(按下刪除鈕副程式)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnDel_Click(object sender, ImageClickEventArgs e)
        {
            // Collects the codes of the checked rows with a trailing comma and removes the last
            // comma, so "en,fr," becomes "en,fr". When nothing is checked DeleteData is not
            // called. A non-empty result is shown in an alert with lbldelerr appended.
            StringBuilder strSB = new StringBuilder();
            foreach (GridViewRow row in GridView1.Rows)
            {
                CheckBox cb = (CheckBox)row.Cells[0].FindControl("CheckBox1");
                if (cb.Checked)
                {
                    strSB.AppendFormat("{0},", row.Cells[2].Text);
                }
            }
            if (strSB.Length > 0)
            {
                string result = LanguagePO.DeleteData(strSB.ToString().Remove(strSB.ToString().Length - 1, 1));
                if (!string.IsNullOrEmpty(result))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "adderr", string.Format("alert('{0}{1}');", result, lbldelerr.Text), true);
                }
            }
            GetData();
        }

        /// <summary>
        /// 副程式(btnSave)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // On failed validation the dialog is not closed and init() is registered again; on
            // success the choice between insert and update follows lblBCultureValue.
            if (CheckFormat())
            {
                if (lblBCultureValue.Text == "")
                    LanguagePO.InsertData(txtCultureValue.Text.Trim(), txtCultureText.Text.Trim());
                else
                    LanguagePO.UpdateData(txtCultureValue.Text.Trim(), txtCultureText.Text.Trim());
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "add", "$('[id$=maintenance-form]').dialog('close')", true);
                GetData();
            }
            else
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "bind", "init();", true);
            }
        }

        /// <summary>
        /// 副程式(btnCancel)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "add", "$('[id$=maintenance-form]').dialog('close')", true);
        }

        /// <summary>
        /// 函式(檢查不可儲存情況)
        /// </summary>
        /// <returns></returns>
        private bool CheckFormat()
        {
            // Both empty-field checks always run, so both error labels can show at once, and each
            // label is hidden again once its field is filled.
            bool check = true;
            if (txtCultureValue.Text.Trim() == "")
            {
                check = false;
                lbltxtCultureValueerr.Visible = true;
            }
            else
                lbltxtCultureValueerr.Visible = false;
            if (txtCultureText.Text.Trim() == "")
            {
                check = false;
                lblCultureTextErr.Visible = true;
            }
            else
                lblCultureTextErr.Visible = false;
            if (lblBCultureValue.Text == "" && LanguagePO.IsRepeat(txtCultureValue.Text.Trim()))//新增時才檢查重複(修改時代碼不變)
            {
                check = false;
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "adderr", string.Format("alert('{0}');", lblIsDuplicate.Text), true);
            }
            return check;
        }
    }
}
