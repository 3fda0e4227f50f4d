<%@ Page Title="Pages" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="PageManagement.aspx.cs" Inherits="EFT_Proj.Admin.PageManagement" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Pages and menu</h2>
    <table class="box">
        <tr><td>Parent</td><td><asp:DropDownList ID="ddlParentPages" runat="server" AppendDataBoundItems="true" /></td></tr>
        <tr><td>Name</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td>Link</td><td><asp:TextBox ID="txtLink" runat="server" Columns="40" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtLink" ErrorMessage="Link required" CssClass="error" /></td></tr>
        <tr><td>Order</td><td><asp:TextBox ID="txtOrder" runat="server" /></td></tr>
    </table>
    <asp:HiddenField ID="hfSelectedPageID" runat="server" />
    <p>
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnEdit" runat="server" Text="Save" OnClick="btnEdit_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" CausesValidation="false" />
    </p>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:GridView ID="gvPageList" runat="server" CssClass="grid" AutoGenerateColumns="false" OnSelectedIndexChanging="gvPageList_SelectedIndexChanging" OnRowDeleting="gvPageList_RowDeleting">
        <Columns>
            <asp:CommandField ShowSelectButton="true" CausesValidation="false" />
            <asp:TemplateField HeaderText="Id"><ItemTemplate><asp:HiddenField ID="hdPageID" runat="server" Value='<%# Eval("PageID") %>' /><%# Eval("PageID") %></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="PageName" HeaderText="Name" />
            <asp:BoundField DataField="PageLink" HeaderText="Link" />
            <asp:BoundField DataField="ParentPageName" HeaderText="Parent" />
            <asp:BoundField DataField="Order" HeaderText="Order" />
        </Columns>
    </asp:GridView>
</asp:Content>
