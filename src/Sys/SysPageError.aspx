<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SysPageError.aspx.cs" Inherits="eAIWeb.Sys.sysPageError" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>eAIWeb</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label3" runat="server" Text="系統發生錯誤"></asp:Label><br />
        <asp:Label ID="Label1" runat="server" Text="錯誤頁面："></asp:Label>
        <asp:Label ID="lblErrPage" runat="server"></asp:Label><br />
        <asp:Label ID="Label2" runat="server" Text="錯誤訊息："></asp:Label>
        <asp:Label ID="lblErrMsg" runat="server"></asp:Label><br />
        <asp:Button ID="Button1" runat="server" Text="通知系統管理員" OnClick="Button1_Click" />
        <asp:Label ID="lblmsg" runat="server"></asp:Label>
        <asp:Label ID="lblmailOK" runat="server" Visible="false" Text="已通知系統管理員"></asp:Label>
        <asp:Label ID="lblmailErr" runat="server" Visible="false" Text="通知失敗"></asp:Label>
        <asp:Label ID="lblmailAdd" runat="server" Visible="false" Text="系統發生錯誤，請協助處理。"></asp:Label>
        <asp:Label ID="lblmailAdd0" runat="server" Visible="false" Text="錯誤訊息："></asp:Label>
        <asp:Label ID="lblmailAdd1" runat="server" Visible="false" Text="此信件由系統自動發送。"></asp:Label>
        <asp:Label ID="lbluser" runat="server" Visible="false" Text="使用者："></asp:Label>
    </form>
</body>
</html>
