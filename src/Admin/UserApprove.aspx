<%@ Page Title="Approve Users" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="UserApprove.aspx.cs" Inherits="EFT_Proj.Admin.UserApprove" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h2>Approve users</h2>
    <p><asp:Button ID="ButtonGetUser" runat="server" Text="Refresh" OnClick="ButtonGetUser_Click" /></p>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <table class="box">
        <tr><td>User id</td><td><asp:Label ID="LabelUserID" runat="server" /></td></tr>
        <tr><td>User name</td><td><asp:TextBox ID="TextBoxName" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Full name</td><td><asp:TextBox ID="txtFullName" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Phone</td><td><asp:TextBox ID="txtPhoneNo" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Role</td><td><asp:Label ID="labelRole" runat="server" /></td></tr>
        <tr><td>Status after approval</td><td><asp:Label ID="labelStatus" runat="server" /></td></tr>
    </table>
    <table class="grid box">
        <tr><th>Currency</th><th>Maker limit</th><th>Checker limit</th><th>Send limit</th></tr>
        <tr><td>BDT</td><td><asp:TextBox ID="txtMakeLimitBdt" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtCheckLimitBdt" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtSendLimitBdt" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>USD</td><td><asp:TextBox ID="txtMakeLimitUsd" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtCheckLimitUsd" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtSendLimitUsd" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>EUR</td><td><asp:TextBox ID="txtMakeLimitEur" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtCheckLimitEur" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtSendLimitEur" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>JPY</td><td><asp:TextBox ID="txtMakeLimitJpy" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtCheckLimitJpy" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtSendLimitJpy" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>GBP</td><td><asp:TextBox ID="txtMakeLimitGbp" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtCheckLimitGbp" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtSendLimitGbp" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>CAD</td><td><asp:TextBox ID="txtMakeLimitCad" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtCheckLimitCad" runat="server" ReadOnly="true" /></td><td><asp:TextBox ID="txtSendLimitCad" runat="server" ReadOnly="true" /></td></tr>
    </table>
    <p>
        <asp:Button ID="btnAddUser" runat="server" Text="Approve" OnClick="btnAddUser_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </p>
    <h3><asp:Label ID="LabelBranch" runat="server" /></h3>
    <asp:GridView ID="gridviewActive" runat="server" CssClass="grid" AutoGenerateColumns="false" OnSelectedIndexChanging="gridviewActive_SelectedIndexChanging">
        <Columns>
            <asp:CommandField ShowSelectButton="true" />
            <asp:TemplateField HeaderText="User id"><ItemTemplate><asp:HiddenField ID="hdUserID" runat="server" Value='<%# Eval("UserID") %>' /><%# Eval("UserID") %></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="Name" HeaderText="User name" />
            <asp:BoundField DataField="FullName" HeaderText="Full name" />
            <asp:BoundField DataField="EmailAddress" HeaderText="E-mail" />
            <asp:BoundField DataField="ActivityStatus" HeaderText="Status" />
        </Columns>
    </asp:GridView>
</asp:Content>
