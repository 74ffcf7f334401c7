<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Menu.ascx.cs" Inherits="eAIWeb.Sys.UserControls.Menu" %>
<asp:TreeView ID="tvMenu" runat="server" ShowLines="true"></asp:TreeView>
