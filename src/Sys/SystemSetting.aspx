<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="SystemSetting.aspx.cs" Inherits="eAIWeb.Sys.SystemSetting" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:Label ID="lbltital" runat="server" Text="系統設定"></asp:Label><br />
            <asp:Label ID="lblWebSystemTital" runat="server" Text="系統名稱"></asp:Label>
            <asp:TextBox ID="txtWebSystemTital" runat="server" Enabled="false"></asp:TextBox><br />
            <asp:Label ID="lblSysVersion" runat="server" Text="系統版本"></asp:Label>
            <asp:TextBox ID="txtSysVersion" runat="server" Enabled="false"></asp:TextBox><br />
            <asp:Label ID="lblWebSystemMail" runat="server" Text="系統寄件信箱"></asp:Label>
            <asp:TextBox ID="txtWebSystemMail" runat="server"></asp:TextBox><br />
            <asp:Label ID="lblSystemMail" runat="server" Text="系統管理員信箱"></asp:Label>
            <asp:TextBox ID="txtSystemMail" runat="server"></asp:TextBox><br />
            <asp:Label ID="lblSMTP" runat="server" Text="SMTP 伺服器"></asp:Label>
            <asp:TextBox ID="txtSMTP" runat="server"></asp:TextBox><br />
            <asp:Label ID="lblEnableAuth" runat="server" Text="啟用驗證"></asp:Label>
            <asp:CheckBox ID="cbEnableAuth" runat="server" /><br />
            <asp:Label ID="lblMailUser" runat="server" Text="信箱帳號"></asp:Label>
            <asp:TextBox ID="txtMailUser" runat="server"></asp:TextBox><br />
            <asp:Label ID="lblMailPWD" runat="server" Text="信箱密碼"></asp:Label>
            <asp:TextBox ID="txtMailPWD" runat="server"></asp:TextBox><br />
            <asp:Label ID="lblDataPrem" runat="server" Text="資料權限"></asp:Label>
            <asp:CheckBox ID="cbDataPrem" runat="server" Enabled="false" /><br />
            <asp:Label ID="lblEndTime" runat="server" Text="授權期間"></asp:Label>
            <asp:TextBox ID="txtEndTime" runat="server" Enabled="false"></asp:TextBox><br />
            <asp:Label ID="Label5" runat="server" Text="AD 設定"></asp:Label><br />
            <asp:Label ID="Label2" runat="server" Text="網域"></asp:Label>
            <asp:TextBox ID="txtADDomain" runat="server"></asp:TextBox><br />
            <asp:Label ID="Label3" runat="server" Text="帳號"></asp:Label>
            <asp:TextBox ID="txtADAccount" runat="server"></asp:TextBox><br />
            <asp:Label ID="Label4" runat="server" Text="密碼"></asp:Label>
            <asp:TextBox ID="txtADPWD" runat="server" TextMode="Password"></asp:TextBox>
            <asp:Button ID="btnAD" runat="server" Text="AD 連線測試" OnClick="btnAD_Click" /><br />
            <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" /><br />
            <asp:Label ID="lblMsg" runat="server" ForeColor="Red"></asp:Label>
            <asp:Label ID="lblNotExist" runat="server" Visible="false" Text="系統設定檔不存在！"></asp:Label>
            <asp:Label ID="lblSuccess" runat="server" Visible="false" Text="儲存成功！"></asp:Label>
            <asp:Label ID="lblERRor" runat="server" Visible="false" Text="驗證機制啟用後，信箱帳號及密碼都得填寫！"></asp:Label>
            <asp:Label ID="lblADErr" runat="server" Visible="false" Text="AD 連線失敗！"></asp:Label>
            <asp:Label ID="lblADSuccess" runat="server" Visible="false" Text="AD 連線成功！"></asp:Label>
            <asp:Label ID="lblADParameterIsBlank" runat="server" Visible="false" Text="請輸入 AD 網域、帳號及密碼！"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
