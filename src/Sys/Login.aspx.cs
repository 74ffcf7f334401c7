/*
 * Runs the sign-in page: the session language is applied to the thread before the page loads, and
 * on the first request the license is checked and the form is locked with a message if it fails. A
 * request can be signed in two ways: automatically, when the session holds a domain user name that
 * the AD lookup finds as an active account, or through the button, by matching the typed password
 * against the decrypted stored one. Both ways add the user ID to the shared Application["Online"]
 * list under a lock, set Session["User"] and Session["Acunt"] and the auth cookie, write a
 * tracking entry when enabled, then redirect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Threading;
using System.Globalization;
using eAIWeb.BO;
using eAIWeb.BO.PO;

namespace eAIWeb.Sys
{
    public partial class LoginM : BasePage
    {
        /// <summary>
        /// InitializeCulture has already set the UI culture by this point; this also sets the
        /// formatting culture, and Page_Load reads its name back into the dropdown.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            if (Session["Language"] != null)
            {
                // An unknown culture name makes the CultureInfo constructor throw; the stored
                // value comes from the dropdown or from a culture name that was read earlier.
                CultureInfo ci = new CultureInfo(Session["Language"].ToString().Trim());
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }
        }
        /// <summary>
        /// Runs before the controls are built, so localized text in the markup follows the session
        /// language; when none is stored, the default UI culture stays.
        /// </summary>
        protected override void InitializeCulture()
        {
            if (Session["Language"] != null)
            {
                Page.UICulture = Session["Language"].ToString().Trim();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Setting SelectedValue throws if the culture name is not one of the dropdown's
                // values. Storing the name here means later requests use this same culture.
                ddlLanguage.SelectedValue = Thread.CurrentThread.CurrentCulture.Name;
                Session["Language"] = Thread.CurrentThread.CurrentCulture.Name;
                string sMsg = "";
                // Messages come from hidden labels, so they are localized with the page. A missing
                // license shows lblKey; a limited version past its time interval shows
                // lblOverTimeInterval.
                LicenseInfo.License license = LicenseInfo.GetLicense();
                 
                if (license == null)
                {
                    sMsg = this.lblKey.Text;
                }
                else if (license != null)
                {
                    // 有證明檔,試用時間正常值
                    if (license.IsLimitVersion && license.IsOverTimeInterval())
                    {
                        sMsg = this.lblOverTimeInterval.Text;
                    }
                }
                // Disabling btnLogin also turns off the automatic domain sign-in below and the
                // click handler, and view state keeps it disabled across postbacks.
                if (sMsg.Length > 0)
                {
                    lblMsg.Visible = true;
                    lblMsg.Text = sMsg;
                    txtAccount.Enabled = false;
                    txtPwd.Enabled = false;
                    btnLogin.Enabled = false;
                }

                SysSetInfo.SysSet config=SysSetInfo.GetSysSet();
                if (config != null)
                {
                    // The text comes from LicenseInfo, but it is only shown when a system settings
                    // record exists.
                    lblSysVersion.Text = LicenseInfo.SysVersion;
                }
            }

            //--以網路名稱登入系統
            if (btnLogin.Enabled && Session["DomainUser"] != null && (string)Session["DomainUser"] != "")
            {
                // This is checked on every request, postbacks included, as long as the form is
                // enabled.
                string domainUser = (string)Session["DomainUser"];
                DataTable dtUser = AD.QueryAdAccount(domainUser);
                // bool.Parse throws if On_Work_Flag holds anything but true or false text; an
                // account that is not found or is inactive just falls through to the normal form.
                if (dtUser != null && dtUser.Rows.Count > 0 && bool.Parse(dtUser.Rows[0]["On_Work_Flag"].ToString().Trim()))
                {
                    // 上線表
                    Application.Lock();
                    // A single list object is shared by all sessions. The lock serializes reading
                    // and writing it, and the Contains check keeps each ID in the list once.
                    List<string> onlineList;
                    if (Application["Online"] != null)
                    {
                        onlineList = (List<string>)Application["Online"];
                    }
                    else
                    {
                        onlineList = new List<string>();
                    }

                    if (!onlineList.Contains(dtUser.Rows[0]["ID"].ToString()))
                    {
                        onlineList.Add(dtUser.Rows[0]["ID"].ToString());
                    }
                    Application["Online"] = onlineList;
                    Application.UnLock();

                    Session["User"] = dtUser.Rows[0]["ID"].ToString();
                    Session["Acunt"] = dtUser.Rows[0]["Acunt"].ToString();
                    // Removing the name stops the automatic sign-in from running again on later
                    // requests.
                    Session.Contents.Remove("DomainUser");

                    BO.UserAuth.SetCookie(dtUser.Rows[0]["Acunt"].ToString(),dtUser.Rows[0]["Password"].ToString());

                    AuthPO po = new AuthPO();
                    if (po.IsTrack(Session["User"].ToString()))
                    {
                        po.Track("登入:LogIn");
                    }
                    if (Session["NextPage"] != null)
                    {
                        // NextPage is joined to "~", so "/Sys/X.aspx" becomes "~/Sys/X.aspx".
                        // Redirect ends the response here.
                        Response.Redirect(string.Format("~{0}", Session["NextPage"]));
                    }
                    else
                    {
                        Response.Redirect("~/Default.aspx");
                    }         
                }
            }
        }
        protected void btnLogin_Click(object sender, EventArgs e)
        {
            if (!btnLogin.Enabled) return;//Mono 仍會執行停用按鈕的事件,無合法授權時不可登入
            AuthPO po = new AuthPO();
            // A null table is reported as a database error, and zero rows as an unknown account.
            DataTable dt = po.GetUserByAcunt(this.txtAccount.Text);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    if (bool.Parse(dt.Rows[0]["On_Work_Flag"].ToString().Trim()))
                    {
                        // The stored password is decrypted and compared with the typed text using
                        // an exact, case-sensitive match.
                        if (Security.Decryptor(dt.Rows[0]["Password"].ToString())==this.txtPwd.Text)
                        {

                            Application.Lock();
                            List<string> onlineList;
                            if (Application["Online"] != null)
                            {
                                onlineList = (List<string>)Application["Online"];
                            }
                            else
                            {
                                onlineList = new List<string>();
                            }

                            if (!onlineList.Contains(dt.Rows[0]["ID"].ToString()))
                            {
                                onlineList.Add(dt.Rows[0]["ID"].ToString());
                            }
                            Application["Online"] = onlineList;
                            Application.UnLock();

                            Session["User"] = dt.Rows[0]["ID"].ToString();
                            Session["Acunt"] = dt.Rows[0]["Acunt"].ToString();

                            BO.UserAuth.SetCookie(dt.Rows[0]["Acunt"].ToString(), dt.Rows[0]["Password"].ToString());

                            if (po.IsTrack(Session["User"].ToString()))
                            {
                                po.Track("登入:LogIn");
                            }

                            if (Session["NextPage"] != null)
                            {
                                Response.Redirect(string.Format("~{0}", Session["NextPage"]));
                            }
                            else
                            {
                                Response.Redirect("~/Default.aspx");
                            }                        
                        }
                        else
                        {
                            // Every failure sets the validator message from a hidden localized
                            // label.
                            this.cvErr.ErrorMessage = this.lblPwdErr.Text;
                        }

                    }
                    else
                    {
                        this.cvErr.ErrorMessage = this.lblAuntNO.Text;
                    }
                    
                }
                else
                {
                    this.cvErr.ErrorMessage = this.lblAccountErr.Text;
                }
            }
            else
            {
                this.cvErr.ErrorMessage = this.lblDBErr.Text;
            }
            // Only failures reach this point, because a successful sign-in has already ended the
            // response with a redirect.
            if (this.cvErr.ErrorMessage.Length > 0)
            {
                this.cvErr.IsValid = false;
                this.cvErr.Visible = true;
            }
            // The chosen language is kept even when sign-in fails.
            Session["Language"] = ddlLanguage.SelectedValue.Trim();
        }

        protected void ddlLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            Session["Language"] = ddlLanguage.SelectedValue.Trim();
            // Request.FilePath drops the query string. The fresh GET runs InitializeCulture with
            // the new language.
            Response.Redirect(Request.FilePath);

        }
    }
}
