<%@ Page Title="Settings" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="FTPSettings.aspx.cs" Inherits="EFT_Proj.Admin.FTPSettings" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>FTP and day settings</h2>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <table class="box">
        <tr><th colspan="2">Clearing-house FTP</th></tr>
        <tr><td>Address</td><td><asp:TextBox ID="txtIPAddress" runat="server" /></td></tr>
        <tr><td>User</td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
        <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" /></td></tr>
        <tr><td>Outward folder</td><td><asp:TextBox ID="txtUploadOutward" runat="server" /></td></tr>
        <tr><td>Outward return folder</td><td><asp:TextBox ID="txtUploadOutRet" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnFtpConnect" runat="server" Text="Test connection" OnClick="btnFtpConnect_Click" />
            <asp:Button ID="btnFtpUpdate" runat="server" Text="Save" OnClick="btnFtpUpdate_Click" /></td></tr>
    </table>
    <table class="box">
        <tr><th colspan="2">Login notice</th></tr>
        <tr><td><asp:TextBox ID="TextBoxNotice" runat="server" TextMode="MultiLine" Rows="3" Columns="40" /></td>
            <td><asp:Button ID="btnStartStop" runat="server" OnClick="btnStartStop_Click" /></td></tr>
    </table>
    <table class="box">
        <tr><th colspan="2">Operation</th></tr>
        <tr><td>Cached settings</td><td><asp:Button ID="btnApp" runat="server" Text="Reload" OnClick="btnApp_Click" /></td></tr>
        <tr><td>Branch inward operation</td><td><asp:RadioButtonList ID="radioInMake" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="RadioInMake_SelectedIndexChanged">
            <asp:ListItem Value="true">Open</asp:ListItem><asp:ListItem Value="false">Closed</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>Outward return cut-off (HH:mm)</td><td><asp:TextBox ID="tbORTime" runat="server" /> <asp:Button ID="btnFtpUpdate0" runat="server" Text="Save" OnClick="btnOrTimeUpdate_Click" /></td></tr>
        <tr><td>Outward make cut-off (HH:mm)</td><td><asp:TextBox ID="tbOutMakeTime" runat="server" /> <asp:Button ID="btnOutMakeCutoff" runat="server" Text="Save" OnClick="btnOutMakeCutoff_Click" /></td></tr>
    </table>
</asp:Content>
