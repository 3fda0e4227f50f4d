<%@ Page Title="Own Branches" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="BranchManagement.aspx.cs" Inherits="EFT_Proj.Admin.BranchManagement" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Own branches</h2>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <table class="box">
        <tr><td>Name</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td>Short name</td><td><asp:TextBox ID="txtNameShort" runat="server" /></td></tr>
        <tr><td>Routing number</td><td><asp:TextBox ID="txtRouting" runat="server" MaxLength="9" /></td></tr>
        <tr><td>Private code</td><td><asp:TextBox ID="txtPriCode" runat="server" /></td></tr>
        <tr><td>GL account</td><td><asp:TextBox ID="txtAccount" runat="server" /></td></tr>
        <tr><td>Active</td><td><asp:CheckBox ID="CheckBoxActive" runat="server" /></td></tr>
        <tr><td>AD branch</td><td><asp:CheckBox ID="CheckBoxADBranch" runat="server" /></td></tr>
    </table>
    <asp:HiddenField ID="hfSelectedBranchID" runat="server" />
    <p>
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnEdit" runat="server" Text="Save" OnClick="btnEdit_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </p>
    <div class="box">Find by name <asp:TextBox ID="TxtSearch" runat="server" AutoPostBack="true" OnTextChanged="TxtSearch_TextChanged" /></div>
    <asp:GridView ID="gvBranchList" runat="server" CssClass="grid" AutoGenerateColumns="false" OnSelectedIndexChanging="gvPageList_SelectedIndexChanging">
        <Columns>
            <asp:CommandField ShowSelectButton="true" />
            <asp:TemplateField HeaderText="Id"><ItemTemplate><asp:HiddenField ID="hdBranchID" runat="server" Value='<%# Eval("BranchId") %>' /><%# Eval("BranchId") %></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="BranchName" HeaderText="Name" />
            <asp:BoundField DataField="BranchShortName" HeaderText="Short name" />
            <asp:BoundField DataField="RoutingNumber" HeaderText="Routing number" />
            <asp:BoundField DataField="PrivateBranchCode" HeaderText="Private code" />
            <asp:BoundField DataField="GLAccount" HeaderText="GL account" />
            <asp:BoundField DataField="Rowstate" HeaderText="Row state" />
        </Columns>
    </asp:GridView>
</asp:Content>
