<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="PermissionM.aspx.cs" Inherits="eAIWeb.Mobile.PermissionM" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <%-- the control types (role, group when licensed, user) come from sysPermissionPO.ddlControl_Type, which reads the licence --%>
    <asp:ObjectDataSource ID="odsControl_Type" runat="server" TypeName="eAIWeb.BO.PO.sysPermissionPO" SelectMethod="ddlControl_Type"></asp:ObjectDataSource>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:Label ID="lblControl_Typef" runat="server" Text="控制型態"></asp:Label>
            <asp:DropDownList ID="ddlControl_Typef" runat="server" DataSourceID="odsControl_Type" DataTextField="Text" DataValueField="Value"
                AutoPostBack="true" OnSelectedIndexChanged="ddlControl_Typef_SelectedIndexChanged"></asp:DropDownList>
            <asp:Label ID="lblControl_IDf" runat="server" Text="控制項目"></asp:Label>
            <asp:DropDownList ID="ddlControl_IDf" runat="server" Enabled="false" AutoPostBack="true" OnSelectedIndexChanged="ddlControl_IDf_SelectedIndexChanged"></asp:DropDownList>
            <asp:Button ID="btnGroupSelect" runat="server" Text="選擇部門" Visible="false" OnClick="btnGroupSelect_Click" />
            <asp:Button ID="btnUser" runat="server" Text="選擇人員" Visible="false" OnClick="btnUser_Click" /><br />
            <asp:Label ID="lblGroup" runat="server" Text="部門：" Visible="false"></asp:Label>
            <asp:Label ID="lblGroupData" runat="server" Visible="false"></asp:Label>
            <table>
                <tr>
                    <td valign="top">
                        <asp:Label ID="lblMenu" runat="server" Text="行動選單"></asp:Label>
                        <asp:TreeView ID="TreeMenu" runat="server" OnSelectedNodeChanged="TreeMenu_SelectedNodeChanged" OnTreeNodeCheckChanged="TreeMenu_TreeNodeCheckChanged"></asp:TreeView>
                    </td>
                    <td valign="top">
                        <asp:Label ID="lblPerm" runat="server" Text="權限"></asp:Label><br />
                        <asp:Button ID="btnDel" runat="server" Text="刪除" OnClick="btnDel_Click" />
                        <asp:Button ID="btnEdit" runat="server" Text="儲存" OnClick="btnEdit_Click" /><br />
                        <asp:Label ID="lblmsg" runat="server" ForeColor="Red"></asp:Label>
                    </td>
                    <td valign="top">
                        <asp:Label ID="lblMenuPre" runat="server" Text="已授權選單"></asp:Label>
                        <asp:TreeView ID="TreePermMenu" runat="server" OnSelectedNodeChanged="TreePermMenu_SelectedNodeChanged" OnTreeNodeCheckChanged="TreePermMenu_TreeNodeCheckChanged"></asp:TreeView>
                    </td>
                </tr>
            </table>
            <asp:Label ID="lblhavechidenodeerr" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lbldelmsg" runat="server" Visible="false" Text="確定刪除？"></asp:Label>
            <asp:Label ID="lblEdit" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lblAdd" runat="server" Visible="false" Text="新增失敗，請檢查資料正確性！"></asp:Label>
            <asp:Label ID="lbleditOK" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lblnoPrem" runat="server" Visible="false" Text="此權限由部門繼承，不可在此修改！"></asp:Label>
            <asp:Label ID="lblfromGroup" runat="server" Visible="false" Text="(部門)"></asp:Label>
            <asp:Label ID="lblfromRole" runat="server" Visible="false" Text="(角色)"></asp:Label>
            <asp:Label ID="lblnoadderr" runat="server" Visible="false" Text="此選單已授權！"></asp:Label>
            <asp:Label ID="lblRoot" runat="server" Visible="false" Text="全部"></asp:Label>
            <asp:Label ID="lblNoGroup" runat="server" Visible="false" Text="未分配部門"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
    <div id="detailedit-form">
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:TreeView ID="TreeGroup" runat="server" OnSelectedNodeChanged="TreeGroup_SelectedNodeChanged"></asp:TreeView>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
    <div id="User-form">
        <asp:UpdatePanel ID="UpdatePanel3" runat="server">
            <ContentTemplate>
                <asp:TreeView ID="TreeUserGroup" runat="server" OnSelectedNodeChanged="TreeUserGroup_SelectedNodeChanged"></asp:TreeView>
                <asp:Label ID="lblNamef" runat="server" Text="姓名"></asp:Label>
                <asp:TextBox ID="txtNamef" runat="server" AutoPostBack="true" OnTextChanged="txtNamef_TextChanged"></asp:TextBox>
                <asp:Label ID="lblAcuntf" runat="server" Text="帳號"></asp:Label>
                <asp:TextBox ID="txtAcuntf" runat="server" AutoPostBack="true" OnTextChanged="txtAcuntf_TextChanged"></asp:TextBox><br />
                <asp:ListBox ID="lstUser" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstUser_SelectedIndexChanged"></asp:ListBox>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
</asp:Content>
