<%@ Page Title="Users" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="User.aspx.cs" Inherits="EFT_Proj.Admin.User" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h2>Users and limits</h2>
    <div class="box">
        Branch <asp:DropDownList ID="DropDownListBranch" runat="server" AppendDataBoundItems="true" />
        Id or name <asp:TextBox ID="txtNameSearch" runat="server" />
        <asp:Button ID="ButtonGetUser" runat="server" Text="Find" OnClick="ButtonGetUser_Click" />
    </div>
    <table class="box">
        <tr><td>User id</td><td><asp:Label ID="LabelUserID" runat="server" /></td></tr>
        <tr><td>User name</td><td><asp:TextBox ID="TextBoxName" runat="server" /></td></tr>
        <tr><td>Full name</td><td><asp:TextBox ID="txtFullName" runat="server" /></td></tr>
        <tr><td>E-mail</td><td><asp:TextBox ID="txtEmail" runat="server" /></td></tr>
        <tr><td>Phone</td><td><asp:TextBox ID="txtPhoneNo" runat="server" /></td></tr>
        <tr><td>Employee id</td><td><asp:TextBox ID="txtEmployee" runat="server" /></td></tr>
        <tr><td>Role</td><td><asp:DropDownList ID="ddlRole" runat="server" AppendDataBoundItems="true" /></td></tr>
        <tr><td>Active</td><td><asp:CheckBox ID="CheckBoxActive" runat="server" /></td></tr>
    </table>
    <table class="grid box">
        <tr><th>Currency</th><th>Maker limit</th><th>Checker limit</th><th>Send limit</th></tr>
        <tr><td>BDT</td><td><asp:TextBox ID="txtMakeLimitBdt" runat="server" Text="0" /></td><td><asp:TextBox ID="txtCheckLimitBdt" runat="server" Text="0" /></td><td><asp:TextBox ID="txtSendLimitBdt" runat="server" Text="0" /></td></tr>
        <tr><td>USD</td><td><asp:TextBox ID="txtMakeLimitUsd" runat="server" Text="0" /></td><td><asp:TextBox ID="txtCheckLimitUsd" runat="server" Text="0" /></td><td><asp:TextBox ID="txtSendLimitUsd" runat="server" Text="0" /></td></tr>
        <tr><td>EUR</td><td><asp:TextBox ID="txtMakeLimitEur" runat="server" Text="0" /></td><td><asp:TextBox ID="txtCheckLimitEur" runat="server" Text="0" /></td><td><asp:TextBox ID="txtSendLimitEur" runat="server" Text="0" /></td></tr>
        <tr><td>JPY</td><td><asp:TextBox ID="txtMakeLimitJpy" runat="server" Text="0" /></td><td><asp:TextBox ID="txtCheckLimitJpy" runat="server" Text="0" /></td><td><asp:TextBox ID="txtSendLimitJpy" runat="server" Text="0" /></td></tr>
        <tr><td>GBP</td><td><asp:TextBox ID="txtMakeLimitGbp" runat="server" Text="0" /></td><td><asp:TextBox ID="txtCheckLimitGbp" runat="server" Text="0" /></td><td><asp:TextBox ID="txtSendLimitGbp" runat="server" Text="0" /></td></tr>
        <tr><td>CAD</td><td><asp:TextBox ID="txtMakeLimitCad" runat="server" Text="0" /></td><td><asp:TextBox ID="txtCheckLimitCad" runat="server" Text="0" /></td><td><asp:TextBox ID="txtSendLimitCad" runat="server" Text="0" /></td></tr>
    </table>
    <p>
        <asp:Button ID="btnAddUser" runat="server" Text="Save" OnClick="btnAddUser_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnUnlock" runat="server" Text="Unlock" OnClick="btnUnlock_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset password" OnClick="btnReset_Click" />
    </p>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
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
    <div class="box">
        User list of <asp:DropDownList ID="ddlBranchReport" runat="server" AppendDataBoundItems="true" />
        <asp:Button ID="ButtonUserReport" runat="server" Text="Print" OnClick="ButtonUserReport_Click" />
    </div>
    <rsweb:ReportViewer ID="ReportViewer1" runat="server" Visible="false" />
</asp:Content>
