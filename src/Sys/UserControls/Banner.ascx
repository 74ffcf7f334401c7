<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Banner.ascx.cs" Inherits="eAIWeb.Sys.UserControls.Banner" %>
<div class="banner">
    <asp:Label ID="lblTitle" runat="server"></asp:Label>
    <asp:Label ID="lblUserName" runat="server"></asp:Label>
</div>
