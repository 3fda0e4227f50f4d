<%@ Page Title="Other Banks and Branches" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="OtherBranchesMgmt_2.aspx.cs" Inherits="EFT_Proj.Admin.OtherBranchesMgmt_2" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Other banks and branches</h2>
    <div class="box">
        <asp:Label ID="Label4" runat="server" Text="Import banks and branches (.xls: code 000 marks a bank row; branch name, routing number, bank name)" /><br />
        <asp:FileUpload ID="FileUploadExcel" runat="server" />
        <asp:Button ID="btParseXlsFile" runat="server" Text="Import" OnClick="btParseXlsFile_Click" />
        <asp:Button ID="btReadXlsFile" runat="server" Text="Count" OnClick="btReadXlsFile_Click" /><br />
        <asp:Label ID="Label1" runat="server" Text="Access database (media/BankDB.mdb)" />
        <asp:Button ID="ButtonMDB" runat="server" Text="Read" OnClick="ButtonMDB_Click" />
        <asp:Panel ID="PanelErrorAllBr" runat="server" CssClass="error"><asp:Label ID="labelErrorAllBr" runat="server" /></asp:Panel>
    </div>
    <div class="box">
        Bank <asp:DropDownList ID="DropDownListBank" runat="server" />
        <asp:Button ID="ButtonGetBranches" runat="server" Text="Branches" OnClick="ButtonGetBranches_Click" />
    </div>
    <table class="box">
        <tr><td>Branch name</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td>Routing number</td><td><asp:TextBox ID="txtRoutingNo" runat="server" MaxLength="9" /></td></tr>
        <tr><td>Check digit test</td><td><asp:CheckBox ID="CheckBoxValidate" runat="server" Checked="true" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnAddRt" runat="server" Text="Add branch" OnClick="btnAddRt_Click" /></td></tr>
        <tr><td>Check digit of (8 digits)</td><td><asp:TextBox ID="TextBoxCalculate" runat="server" MaxLength="9" /> <asp:Button ID="ButtonCalculate" runat="server" Text="Calculate" OnClick="ButtonCalculate_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <table class="box">
        <tr><td>New bank name</td><td><asp:TextBox ID="txtNewBankName" runat="server" /></td></tr>
        <tr><td>Short name</td><td><asp:TextBox ID="txtNewBankShort" runat="server" /></td></tr>
        <tr><td>Routing number</td><td><asp:TextBox ID="txtNewBankRTNo" runat="server" MaxLength="9" /></td></tr>
        <tr><td>New bank</td><td><asp:CheckBox ID="CheckBoxNewBank" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="ButtonNewBank" runat="server" Text="Add bank" OnClick="ButtonNewBank_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelNewBank" runat="server" CssClass="error"><asp:Label ID="labelNewBank" runat="server" /></asp:Panel>
    <h3><asp:Label ID="LabelBank" runat="server" /></h3>
    <asp:Panel ID="Panel1" runat="server">
        <asp:GridView ID="gridviewActive" runat="server" CssClass="grid" AutoGenerateColumns="false" OnSelectedIndexChanging="gridviewActive_SelectedIndexChanging">
            <Columns>
                <asp:BoundField DataField="RoutingNo" HeaderText="Routing number" />
                <asp:BoundField DataField="BranchName" HeaderText="Branch" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
