<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="sysFavoritesMenu.aspx.cs" Inherits="eAIWeb.Sys.sysFavoritesMenu" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:Label ID="lblUser" runat="server" Text="使用者："></asp:Label>
            <asp:Label ID="lblUserName" runat="server"></asp:Label><br />
            <asp:Label ID="lblmsg" runat="server" ForeColor="Red"></asp:Label>
            <table>
                <tr>
                    <td valign="top">
                        <asp:Label ID="lblMenuPre" runat="server" Text="可用功能"></asp:Label><br />
                        <asp:Button ID="btnEdit" runat="server" Text="加入我的最愛" OnClick="btnEdit_Click" />
                        <asp:TreeView ID="TreePermMenu" runat="server" OnSelectedNodeChanged="TreePermMenu_SelectedNodeChanged" OnTreeNodeCheckChanged="TreePermMenu_TreeNodeCheckChanged"></asp:TreeView>
                    </td>
                    <td valign="top">
                        <asp:Label ID="lblMenu" runat="server" Text="我的最愛"></asp:Label><br />
                        <asp:Button ID="btnUp" runat="server" Text="上移" OnClick="btnUp_Click" />
                        <asp:Button ID="btnDown" runat="server" Text="下移" OnClick="btnDown_Click" />
                        <asp:Button ID="btnDel" runat="server" Text="刪除" OnClick="btnDel_Click" />
                        <asp:Button ID="btnDelNoPrem" runat="server" Text="刪除無權限的項目" OnClick="btnDelNoPrem_Click" />
                        <asp:TreeView ID="TreeFavorMenu" runat="server" OnSelectedNodeChanged="TreeFavorMen_SelectedNodeChanged" OnTreeNodeCheckChanged="TreeFavorMen_TreeNodeCheckChanged"></asp:TreeView>
                    </td>
                </tr>
            </table>
            <asp:Label ID="lblAdd" runat="server" Visible="false" Text="加入我的最愛失敗"></asp:Label>
            <asp:Label ID="lblDel" runat="server" Visible="false" Text="刪除失敗"></asp:Label>
            <asp:Label ID="lbldelmsg" runat="server" Visible="false" Text="確定要刪除嗎？"></asp:Label>
            <asp:Label ID="lblInvalid" runat="server" Visible="false" Text="無權限"></asp:Label>
            <asp:Label ID="lblRoot" runat="server" Visible="false" Text="全部"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
