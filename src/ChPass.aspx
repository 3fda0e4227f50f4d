<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ChPass.aspx.cs" Inherits="EFT_Proj.ChPass" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Change Password</h2>
    <table class="box">
        <tr><td>User</td><td><asp:Label ID="lbusername" runat="server" /></td><td rowspan="5" style="padding-left:20px"><asp:Label ID="txtPassPolicy" runat="server" /></td></tr>
        <tr><td>Current password</td><td><asp:TextBox ID="TextBoxCurrent" runat="server" TextMode="Password" /></td></tr>
        <tr><td>New password</td><td><asp:TextBox ID="TextBoxNew1" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Confirm new password</td><td><asp:TextBox ID="TextBoxNew2" runat="server" TextMode="Password" /></td></tr>
        <tr><td></td><td><asp:Button ID="ButtonChange" runat="server" Text="Change" OnClick="ButtonChange_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" Visible="false" CssClass="error"><asp:Label ID="labelResult" runat="server" /></asp:Panel>
</asp:Content>
