<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="MenuM.aspx.cs" Inherits="eAIWeb.Mobile.MenuM" %>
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
                        <asp:Label ID="lblfuntype" runat="server" Text="目錄"></asp:Label>
                        <asp:CheckBox ID="cbxlblfuntype" runat="server" AutoPostBack="true" OnCheckedChanged="cbxlblfuntype_CheckedChanged" /><br />
                        <asp:Label ID="lblFunction_ID" runat="server" Text="功能代號"></asp:Label>
                        <asp:TextBox ID="txtFunction_ID" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblName" runat="server" Text="名稱"></asp:Label>
                        <asp:TextBox ID="txtName" runat="server" MaxLength="50"></asp:TextBox>
                        <asp:Label ID="lblNameerr" runat="server" Visible="false" ForeColor="Red" Text="請輸入名稱"></asp:Label><br />
                        <asp:Label ID="lblParent_ID" runat="server" Text="上層目錄"></asp:Label>
                        <asp:DropDownList ID="ddlParent_ID" runat="server"></asp:DropDownList><br />
                        <asp:Label ID="lblPath" runat="server" Text="路徑"></asp:Label>
                        <asp:TextBox ID="txtPath" runat="server" MaxLength="200"></asp:TextBox>
                        <asp:Label ID="lblPatherr" runat="server" Visible="false" ForeColor="Red" Text="請輸入路徑"></asp:Label><br />
                        <asp:Label ID="Label1" runat="server" Text="圖示路徑"></asp:Label>
                        <asp:TextBox ID="txtPicPath" runat="server" MaxLength="200"></asp:TextBox><br />
                        <asp:Label ID="lblSeq" runat="server" Text="順序"></asp:Label>
                        <asp:TextBox ID="txtSeq" runat="server"></asp:TextBox>
                        <asp:Label ID="lblSeqerr" runat="server" Visible="false" ForeColor="Red" Text="請輸入順序"></asp:Label><br />
                        <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" />
                        <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" /><br />
                        <asp:Label ID="lblmsg" runat="server" ForeColor="Red"></asp:Label>
                    </td>
                </tr>
            </table>
            <asp:Label ID="lblnodechange" runat="server" Visible="false" Text="此目錄下仍有項目，不可改為功能"></asp:Label>
            <asp:Label ID="lblgetnodeerr" runat="server" Visible="false" Text="讀取選單資料失敗"></asp:Label>
            <asp:Label ID="lbldelmsg" runat="server" Visible="false" Text="確定要刪除此項目嗎？"></asp:Label>
            <asp:Label ID="lblNodel" runat="server" Visible="false" Text="此項目仍有下層項目或權限，無法刪除"></asp:Label>
            <asp:Label ID="lblrooterr" runat="server" Visible="false" Text="根節點不可修改"></asp:Label>
            <asp:Label ID="lblrootdelerr" runat="server" Visible="false" Text="根節點不可刪除"></asp:Label>
            <asp:Label ID="lblcheckName" runat="server" Visible="false" Text="同一目錄下名稱重複"></asp:Label>
            <asp:Label ID="lblEdit" runat="server" Visible="false" Text="修改失敗"></asp:Label>
            <asp:Label ID="lblAdd" runat="server" Visible="false" Text="新增失敗"></asp:Label>
            <asp:Label ID="lbllangerr" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lbllangcheckerr" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lbllanDelerr" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lblRoot" runat="server" Visible="false" Text="行動選單"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
