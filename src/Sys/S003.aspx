<%@ Page Title="eAIWeb" Language="C#" MasterPageFile="~/MasterPage/MasterPage.Master" AutoEventWireup="true" CodeBehind="S003.aspx.cs" Inherits="eAIWeb.Sys.sysLanguage" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        // The code-behind calls init() and $('[id$=maintenance-form]').dialog('open' / 'close'): the form is shown and hidden in place.
        function init() { }
        function $(selector) {
            return { dialog: function (action) { document.getElementById('maintenance-form').style.display = (action == 'open') ? '' : 'none'; } };
        }
    </script>
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:ImageButton ID="btnAdd" runat="server" AlternateText="新增" ToolTip="新增" OnClick="btnAdd_Click" />
            <asp:ImageButton ID="btnDel" runat="server" AlternateText="刪除" ToolTip="刪除" OnClick="btnDel_Click" />
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowSorting="true"
                OnSorting="GridView1_Sorting" OnRowDataBound="GridView1_RowDataBound" OnSelectedIndexChanged="GridView1_SelectedIndexChanged">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate>
                            <asp:CheckBox ID="CheckBox1" runat="server" />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:CommandField ShowSelectButton="true" SelectText="修改" />
                    <asp:BoundField DataField="CultureValue" HeaderText="語系代碼" SortExpression="CultureValue" />
                    <asp:BoundField DataField="CultureText" HeaderText="語系名稱" SortExpression="CultureText" />
                </Columns>
            </asp:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
    <div id="maintenance-form" style="display:none;">
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Label ID="lblCultureValue" runat="server" Text="語系代碼"></asp:Label>
                <asp:TextBox ID="txtCultureValue" runat="server" MaxLength="10"></asp:TextBox>
                <asp:Label ID="lblBCultureValue" runat="server" Visible="false"></asp:Label>
                <asp:Label ID="lbltxtCultureValueerr" runat="server" Visible="false" ForeColor="Red" Text="請輸入語系代碼"></asp:Label><br />
                <asp:Label ID="lblCultureText" runat="server" Text="語系名稱"></asp:Label>
                <asp:TextBox ID="txtCultureText" runat="server" MaxLength="50"></asp:TextBox>
                <asp:Label ID="lblCultureTextErr" runat="server" Visible="false" ForeColor="Red" Text="請輸入語系名稱"></asp:Label><br />
                <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
    <asp:Label ID="lblIsBlank" runat="server" Visible="false"></asp:Label>
    <asp:Label ID="lblIsDuplicate" runat="server" Visible="false" Text="語系代碼重複"></asp:Label>
    <asp:Label ID="lblDelMsg" runat="server" Visible="false" Text="確定要刪除勾選的語系嗎？"></asp:Label>
    <asp:Label ID="lbldelerr" runat="server" Visible="false" Text=" 使用中，無法刪除"></asp:Label>
</asp:Content>
