<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="S002.aspx.cs" Inherits="eAIWeb.Sys.sysGroupt" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <table>
                <tr>
                    <td valign="top">
                        <asp:Button ID="btnUp" runat="server" Text="上移" OnClick="btnUp_Click" />
                        <asp:Button ID="btnDown" runat="server" Text="下移" OnClick="btnDown_Click" />
                        <asp:TreeView ID="TreeView1" runat="server" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged"></asp:TreeView>
                    </td>
                    <td valign="top">
                        <asp:Button ID="btnAdd" runat="server" Text="新增" OnClick="btnAdd_Click" />
                        <asp:Button ID="btnEdit" runat="server" Text="修改" OnClick="btnEdit_Click" />
                        <asp:Button ID="btnDel" runat="server" Text="刪除" OnClick="btnDel_Click" /><br />
                        <asp:Label ID="lblGroup_ID" runat="server" Text="群組代號"></asp:Label>
                        <asp:TextBox ID="txtGroup_ID" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblGroup_Name" runat="server" Text="群組名稱"></asp:Label>
                        <asp:TextBox ID="txtGroup_Name" runat="server" MaxLength="50"></asp:TextBox>
                        <asp:Label ID="lblNameerr" runat="server" Visible="false" ForeColor="Red" Text="請輸入群組名稱"></asp:Label><br />
                        <asp:Label ID="lblParent_Group_ID" runat="server" Text="上層群組"></asp:Label>
                        <asp:DropDownList ID="ddlParent_Group_ID" runat="server"></asp:DropDownList><br />
                        <asp:Label ID="lblLev" runat="server" Text="層級"></asp:Label>
                        <asp:TextBox ID="txtLev" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblSeq" runat="server" Text="順序"></asp:Label>
                        <asp:TextBox ID="txtSeq" runat="server"></asp:TextBox><br />
                        <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" />
                        <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" /><br />
                        <asp:Label ID="lblmsg" runat="server" ForeColor="Red"></asp:Label>
                    </td>
                </tr>
            </table>
            <asp:Label ID="lblgetnodeerr" runat="server" Visible="false" Text="讀取群組資料失敗"></asp:Label>
            <asp:Label ID="lbldelmsg" runat="server" Visible="false" Text="確定要刪除此群組嗎？"></asp:Label>
            <asp:Label ID="lblNodel" runat="server" Visible="false" Text="此群組仍有使用者、下層群組或權限，無法刪除"></asp:Label>
            <asp:Label ID="lblrooterr" runat="server" Visible="false" Text="根節點不可修改"></asp:Label>
            <asp:Label ID="lblrootdelerr" runat="server" Visible="false" Text="根節點不可刪除"></asp:Label>
            <asp:Label ID="lblcheckName" runat="server" Visible="false" Text="群組名稱重複"></asp:Label>
            <asp:Label ID="lblEdit" runat="server" Visible="false" Text="修改失敗"></asp:Label>
            <asp:Label ID="lblAdd" runat="server" Visible="false" Text="新增失敗"></asp:Label>
            <asp:Label ID="lblRoot" runat="server" Visible="false" Text="群組"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
