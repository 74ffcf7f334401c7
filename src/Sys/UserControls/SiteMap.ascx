<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="SiteMap.ascx.cs" Inherits="eAIWeb.Sys.UserControls.SiteMap" %>
<asp:Label ID="lblSiteMap" runat="server"></asp:Label>
