<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="sysRole.aspx.cs" Inherits="eAIWeb.Sys.sysRole" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <table>
                <tr>
                    <td valign="top">
                        <asp:Button ID="btnUp" runat="server" Text="上移" OnClick="btnUp_Click" />
                        <asp:Button ID="btnDown" runat="server" Text="下移" OnClick="btnDown_Click" />
                        <asp:TreeView ID="TreeRole" runat="server" OnSelectedNodeChanged="TreeRole_SelectedNodeChanged"></asp:TreeView>
                    </td>
                    <td valign="top">
                        <asp:Button ID="btnAdd" runat="server" Text="新增" OnClick="btnAdd_Click" />
                        <asp:Button ID="btnEdit" runat="server" Text="修改" OnClick="btnEdit_Click" />
                        <asp:Button ID="btnDel" runat="server" Text="刪除" OnClick="btnDel_Click" /><br />
                        <asp:Label ID="lblRole_ID" runat="server" Text="編號"></asp:Label>
                        <asp:TextBox ID="txtRole_ID" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblRole_Name" runat="server" Text="角色名稱"></asp:Label>
                        <asp:TextBox ID="txtRole_Name" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblParent_Group_ID" runat="server" Text="上層角色"></asp:Label>
                        <asp:DropDownList ID="ddlParent_Role_ID" runat="server"></asp:DropDownList><br />
                        <asp:Label ID="lblSeq" runat="server" Text="順序"></asp:Label>
                        <asp:TextBox ID="txtSeq" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblRole_Depiction" runat="server" Text="描述"></asp:Label>
                        <asp:TextBox ID="txtRole_Depiction" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblGroupPrem" runat="server" Text="資料權限"></asp:Label>
                        <asp:TreeView ID="TreeView1" runat="server" OnTreeNodeCheckChanged="TreeView1_TreeNodeCheckChanged"
                            OnSelectedNodeChanged="TreeView1_SelectedNodeChanged"></asp:TreeView>
                        <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" />
                        <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" /><br />
                        <asp:Label ID="lblmsg" runat="server" ForeColor="Red"></asp:Label>
                    </td>
                </tr>
            </table>
            <asp:Label ID="lblgetnodeerr" runat="server" Visible="false" Text="取得角色資料有誤！"></asp:Label>
            <asp:Label ID="lblNodel" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lblrooterr" runat="server" Visible="false" Text="根節點不可修改！"></asp:Label>
            <asp:Label ID="lblrootdelerr" runat="server" Visible="false" Text="根節點不可刪除！"></asp:Label>
            <asp:Label ID="lblEdit" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lblAdd" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lbldelmsg" runat="server" Visible="false" Text="確定刪除？"></asp:Label>
            <asp:Label ID="lblRoleMsg" runat="server" Visible="false" Text="該角色已被使用，不能刪除！"></asp:Label>
            <asp:Label ID="lblcheckName" runat="server" Visible="false" Text="名稱不可重複使用！"></asp:Label>
            <asp:Label ID="lblRoleAdd" runat="server" Visible="false" Text="角色新增異常！"></asp:Label>
            <asp:Label ID="lblRoleEdit" runat="server" Visible="false" Text="角色修改異常！"></asp:Label>
            <asp:Label ID="lblnamenull" runat="server" Visible="false" Text="名稱不能為空！"></asp:Label>
            <asp:Label ID="lblRoot" runat="server" Visible="false" Text="組織"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
