<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SysPageNoFind.aspx.cs" Inherits="eAIWeb.Sys.syspageNoffind" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>eAIWeb</title>
</head>
<body>
    <form id="form1" runat="server">
        找不到您要的網頁。
    </form>
</body>
</html>
