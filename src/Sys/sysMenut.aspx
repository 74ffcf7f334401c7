<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="sysMenut.aspx.cs" Inherits="eAIWeb.Sys.sysMenut" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <div id="languageEdit">
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Label ID="lblCultureValue" runat="server" Text="語系"></asp:Label>
                <asp:DropDownList ID="ddlCultureValue" runat="server"></asp:DropDownList><br />
                <asp:Label ID="lblTranslation" runat="server" Text="翻譯"></asp:Label>
                <asp:TextBox ID="txtTranslation" runat="server"></asp:TextBox>
                <asp:Label ID="lblTranslationerr" runat="server" Visible="false" Text="請輸入翻譯"></asp:Label><br />
                <asp:Button ID="btnLSave" runat="server" Text="儲存" OnClick="btnLSave_Click" />
                <asp:Button ID="btnLCancel" runat="server" Text="取消" OnClick="btnLCancel_Click" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
    <div id="languageList">
        <asp:UpdatePanel ID="UpdatePanel3" runat="server">
            <ContentTemplate>
                <asp:Label ID="lblLLname" runat="server" Text="選單名稱："></asp:Label>
                <asp:Label ID="lblLname" runat="server"></asp:Label><br />
                <asp:ImageButton ID="btnAdd0" runat="server" AlternateText="新增" OnClick="btnAdd0_Click" />
                <asp:ImageButton ID="btnDel0" runat="server" AlternateText="刪除" OnClick="btnDel0_Click" />
                <asp:Button ID="btnListCancel" runat="server" Text="關閉" OnClick="btnListCancel_Click" />
                <asp:GridView ID="grdlanguage" runat="server" AutoGenerateColumns="false"
                    OnSelectedIndexChanged="grdlanguage_SelectedIndexChanged" OnRowDataBound="grdlanguage_RowDataBound">
                    <Columns>
                        <asp:TemplateField>
                            <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate>
                        </asp:TemplateField>
                        <asp:CommandField ShowSelectButton="true" SelectText="修改" />
                        <asp:BoundField DataField="CultureValue" HeaderText="語系" />
                        <asp:BoundField DataField="text" HeaderText="翻譯" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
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
                        <asp:Label ID="lblFunction_ID" runat="server" Text="編號"></asp:Label>
                        <asp:TextBox ID="txtFunction_ID" runat="server"></asp:TextBox><br />
                        <asp:Label ID="lblName" runat="server" Text="名稱"></asp:Label>
                        <asp:TextBox ID="txtName" runat="server"></asp:TextBox>
                        <asp:Label ID="lblNameerr" runat="server" Visible="false" Text="請輸入名稱"></asp:Label>
                        <asp:Label ID="lblOName" runat="server" Visible="false"></asp:Label><br />
                        <asp:Label ID="lblParent_ID" runat="server" Text="上層目錄"></asp:Label>
                        <asp:DropDownList ID="ddlParent_ID" runat="server"></asp:DropDownList><br />
                        <asp:Label ID="lblPath" runat="server" Text="路徑"></asp:Label>
                        <asp:TextBox ID="txtPath" runat="server"></asp:TextBox>
                        <asp:Label ID="lblPatherr" runat="server" Visible="false" Text="請輸入路徑"></asp:Label><br />
                        <asp:Label ID="lblSeq" runat="server" Text="順序"></asp:Label>
                        <asp:TextBox ID="txtSeq" runat="server"></asp:TextBox>
                        <asp:Label ID="lblSeqerr" runat="server" Visible="false" Text="請輸入順序"></asp:Label><br />
                        <asp:Label ID="lblDataPerm" runat="server" Text="資料權限"></asp:Label>
                        <asp:RadioButtonList ID="rblDataPerm" runat="server" RepeatDirection="Horizontal">
                            <asp:ListItem Value="N" Text="不控管"></asp:ListItem>
                            <asp:ListItem Value="U" Text="人員"></asp:ListItem>
                            <asp:ListItem Value="G" Text="部門"></asp:ListItem>
                            <asp:ListItem Value="UG" Text="人員及部門"></asp:ListItem>
                        </asp:RadioButtonList>
                        <asp:Label ID="lblLanguage" runat="server" Text="多語系"></asp:Label>
                        <asp:Button ID="btnLang" runat="server" Text="翻譯" OnClick="btnLang_Click" /><br />
                        <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" />
                        <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" /><br />
                        <asp:Label ID="lblmsg" runat="server" ForeColor="Red"></asp:Label>
                    </td>
                </tr>
            </table>
            <asp:Label ID="lblnodechange" runat="server" Visible="false" Text="此目錄下仍有選單，不可改為功能！"></asp:Label>
            <asp:Label ID="lblgetnodeerr" runat="server" Visible="false" Text="取得選單資料有誤！"></asp:Label>
            <asp:Label ID="lbldelmsg" runat="server" Visible="false" Text="確定刪除？"></asp:Label>
            <asp:Label ID="lblNodel" runat="server" Visible="false" Text="此選單下仍有選單或權限，不可刪除！"></asp:Label>
            <asp:Label ID="lblrooterr" runat="server" Visible="false" Text="根目錄不可修改！"></asp:Label>
            <asp:Label ID="lblrootdelerr" runat="server" Visible="false" Text="根目錄不可刪除！"></asp:Label>
            <asp:Label ID="lblcheckName" runat="server" Visible="false" Text="名稱不可重複使用！"></asp:Label>
            <asp:Label ID="lblEdit" runat="server" Visible="false" Text="修改失敗！"></asp:Label>
            <asp:Label ID="lblAdd" runat="server" Visible="false" Text="新增失敗！"></asp:Label>
            <asp:Label ID="lbllangerr" runat="server" Visible="false" Text="請先選擇選單！"></asp:Label>
            <asp:Label ID="lbllangcheckerr" runat="server" Visible="false" Text="此語系已有翻譯！"></asp:Label>
            <asp:Label ID="lbllanDelerr" runat="server" Visible="false"></asp:Label>
            <asp:Label ID="lblRoot" runat="server" Visible="false" Text="選單"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
