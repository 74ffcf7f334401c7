/*
 * Shows and saves the site-wide mail and directory (AD) settings, along with read-only license
 * details. Page_Load fills the form once from SysSetInfo.GetSysSet and LicenseInfo.GetLicense, or
 * disables editing when no settings record exists. btnSave_Click builds a new settings object from
 * the trimmed form values and stores it with SysSetInfo.SetSysSet. btnAD_Click tests the directory
 * credentials typed on the form without saving them.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using eAIWeb.BO;
namespace eAIWeb.Sys{
    public partial class SystemSetting : eAIWeb.BO.BasePage{
        protected void Page_Load(object sender, EventArgs e){
            // The form is filled only on the first request, so values typed before a postback are
            // not overwritten by stored ones.
            if (!IsPostBack){
                SysSetInfo.SysSet obj_SysSet = SysSetInfo.GetSysSet();
                if (obj_SysSet != null){
                    Control(true);
                    LicenseInfo.License lic = LicenseInfo.GetLicense();
                    txtWebSystemTital.Text = lic.WebSystemTital;
                    txtSysVersion.Text = LicenseInfo.SysVersion;
                    txtWebSystemMail.Text = obj_SysSet.WebSystemMail ;
                    txtSystemMail.Text = obj_SysSet.SystemMail;
                    txtSMTP.Text = obj_SysSet.SMTP;
                    cbEnableAuth.Checked = obj_SysSet.EnableAuth;
                    txtMailUser.Text = obj_SysSet.MailUser;
                    txtMailPWD.Text = obj_SysSet.MailPWD;
                    cbDataPrem.Checked = lic.DataPerm;
                    // Shows the license period as two dates in yyyy/MM/dd form joined by " ~ ".
                    txtEndTime.Text = string.Format("{0} ~ {1}", lic.StartTime.ToString("yyyy/MM/dd"), lic.EndTime.ToString("yyyy/MM/dd"));
                    txtADDomain.Text = obj_SysSet.ADDomain;
                    txtADAccount.Text = obj_SysSet.ADAccount;
                    txtADPWD.Text = obj_SysSet.ADPWD;
                }
                else
                {
                    // Without a stored record, the editable fields and Save are disabled and only
                    // the not-found message is shown; the license fields stay empty.
                    Control(false);
                    lblMsg.Text = lblNotExist.Text;
                }
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Runs on every request just before rendering and copies the current text into the
            // rendered Value attribute, so the AD password box shows its value again even where
            // the control would not render its text by itself.
            txtADPWD.Attributes.Add("Value", txtADPWD.Text);
        }

        /// <summary>
        /// 儲存
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e){
            SysSetInfo.SysSet obj_SysSet = new SysSetInfo.SysSet();
                obj_SysSet.WebSystemMail = txtWebSystemMail.Text.Trim() ; 
                obj_SysSet.SystemMail = txtSystemMail.Text.Trim();
                obj_SysSet.SMTP = txtSMTP.Text.Trim();
                obj_SysSet.EnableAuth = cbEnableAuth.Checked;
                obj_SysSet.MailUser = txtMailUser.Text.Trim();
                obj_SysSet.MailPWD = txtMailPWD.Text.Trim();
                obj_SysSet.ADDomain = txtADDomain.Text.Trim();
                obj_SysSet.ADAccount = txtADAccount.Text.Trim();
                obj_SysSet.ADPWD = txtADPWD.Text.Trim();
                // With mail authentication on, both mail user and mail password must be filled, or
                // nothing is saved and the error label is shown; with it off, the record is saved
                // whatever these two hold.
                if (obj_SysSet.EnableAuth)
                {
                    if (!string.IsNullOrEmpty(obj_SysSet.MailUser.Trim()) && !string.IsNullOrEmpty(obj_SysSet.MailPWD.Trim()))
                    {                        
                        lblMsg.Text = string.Empty;                        
                        SysSetInfo.SetSysSet(obj_SysSet);
                        // The success text is placed inside single quotes of a script alert shown
                        // after the response loads.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "script", string.Format("alert('{0}');", lblSuccess.Text), true);
                    }
                    else{
                        lblMsg.Text = lblERRor.Text;//驗證機制啟用後，信箱及密碼都得填寫！
                  }
                }
                else{                    
                    SysSetInfo.SetSysSet(obj_SysSet);
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "script", string.Format("alert('{0}');", lblSuccess.Text), true);
                }            
        }
        /// <summary>
        /// AD連線測試
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAD_Click(object sender, EventArgs e)
        {
            // All three directory fields must be non-blank after trimming before a connection is
            // tried; otherwise the blank-parameter message is shown instead.
            if (txtADDomain.Text.Trim() != "" && txtADAccount.Text.Trim() != "" && txtADPWD.Text.Trim() != "")
            {
                if (eAIWeb.BO.AD.ConnectTest(txtADDomain.Text.Trim(), txtADAccount.Text.Trim(), txtADPWD.Text.Trim()))
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "script", string.Format("alert('{0}');", lblADSuccess.Text), true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "script", string.Format("alert('{0}');", lblADErr.Text), true);
                }
            }
            else {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "script", string.Format("alert('{0}');", lblADParameterIsBlank.Text), true);
            }
        }
        /// <summary>
        /// Turns editing of the mail and AD fields and Save on or off together; the license fields
        /// and the AD test button are left as they are.
        /// </summary>
        private void Control(bool enabled)
        {
            txtWebSystemMail.Enabled = enabled ;
            txtSystemMail.Enabled=enabled;
            txtSMTP.Enabled=enabled;
            cbEnableAuth.Enabled = enabled;
            txtMailUser.Enabled=enabled;
            txtMailPWD.Enabled=enabled;
            btnSave.Enabled = enabled;
            txtADDomain.Enabled = enabled;
            txtADAccount.Enabled = enabled;
            txtADPWD.Enabled = enabled;

        }
    }
}
