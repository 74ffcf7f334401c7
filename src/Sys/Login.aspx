<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="eAIWeb.Sys.LoginM" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>eAIWeb</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblWellcome" runat="server" Text="歡迎使用 eAIWeb"></asp:Label><br />
        <asp:Label ID="lblMsg" runat="server" Visible="false" ForeColor="Red"></asp:Label>
        <asp:CustomValidator ID="cvErr" runat="server" Visible="false" Display="Dynamic" ForeColor="Red"></asp:CustomValidator><br />
        <asp:Label ID="lblAccount" runat="server" Text="帳號"></asp:Label>
        <asp:TextBox ID="txtAccount" runat="server"></asp:TextBox><br />
        <asp:Label ID="lblPassword" runat="server" Text="密碼"></asp:Label>
        <asp:TextBox ID="txtPwd" runat="server" TextMode="Password"></asp:TextBox><br />
        <asp:Label ID="lblLanguage" runat="server" Text="語系"></asp:Label>
        <asp:DropDownList ID="ddlLanguage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLanguage_SelectedIndexChanged">
            <asp:ListItem Value="zh-TW" Text="繁體中文"></asp:ListItem>
            <asp:ListItem Value="en-US" Text="English"></asp:ListItem>
        </asp:DropDownList><br />
        <asp:Button ID="btnLogin" runat="server" Text="登入" OnClick="btnLogin_Click" /><br />
        <asp:Label ID="lblSysVersion" runat="server"></asp:Label>
        <asp:Label ID="lblAccountErr" runat="server" Visible="false" Text="帳號不存在"></asp:Label>
        <asp:Label ID="lblPwdErr" runat="server" Visible="false" Text="密碼錯誤"></asp:Label>
        <asp:Label ID="lblDBErr" runat="server" Visible="false" Text="資料庫連線錯誤"></asp:Label>
        <asp:Label ID="lblAuntNO" runat="server" Visible="false" Text="帳號已停用"></asp:Label>
        <asp:Label ID="lblOverTimeInterval" runat="server" Visible="false" Text="試用期間已過，無法登入系統"></asp:Label>
        <asp:Label ID="lblKey" runat="server" Visible="false" Text="找不到合法的授權檔，無法登入系統"></asp:Label>
    </form>
</body>
</html>
