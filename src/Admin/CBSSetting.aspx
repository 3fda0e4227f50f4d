<%@ Page Title="CBS Passwords" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="CBSSetting.aspx.cs" Inherits="EFT_Proj.Admin.CBSSetting" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Core-banking passwords</h2>
    <asp:Panel ID="messagePnl" runat="server" CssClass="error"><asp:Label ID="messageLbl" runat="server" /></asp:Panel>
    <table class="box">
        <tr><td>Inputer password, part 1</td><td><asp:TextBox ID="InputerPass1" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Inputer password, part 2</td><td><asp:TextBox ID="InputerPass2" runat="server" TextMode="Password" /></td></tr>
        <tr><td></td><td><asp:Button ID="InputerPassBtn" runat="server" Text="Save inputer password" OnClick="InputerPassBtn_Click" /></td></tr>
        <tr><td>Authorizer password, part 1</td><td><asp:TextBox ID="AuthorizerPass1" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Authorizer password, part 2</td><td><asp:TextBox ID="AuthorizerPass2" runat="server" TextMode="Password" /></td></tr>
        <tr><td></td><td><asp:Button ID="AuthorizerPassBtn" runat="server" Text="Save authorizer password" OnClick="AuthorizerPassBtn_Click" /></td></tr>
    </table>
</asp:Content>
