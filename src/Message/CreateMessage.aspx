<%@ Page Title="Create Message" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="CreateMessage.aspx.cs" Inherits="EFT_Proj.Message.CreateMessage" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Send a message to branches</h2>
    <asp:Label ID="MsgLabel" runat="server" CssClass="error" Visible="false" />
    <table class="box">
        <tr><td>Valid until (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td>Branches</td><td><asp:ListBox ID="lbBranchList" runat="server" SelectionMode="Multiple" Rows="6" /></td></tr>
        <tr><td>Subject</td><td><asp:TextBox ID="tbSubject" runat="server" Columns="50" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbSubject" ErrorMessage="Subject required" CssClass="error" /></td></tr>
        <tr><td>Message</td><td><asp:TextBox ID="tbMessage" runat="server" TextMode="MultiLine" Rows="5" Columns="50" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbMessage" ErrorMessage="Message required" CssClass="error" /></td></tr>
        <tr><td></td><td><asp:Button ID="btSend" runat="server" Text="Send" OnClick="btSend_Click" /></td></tr>
    </table>
</asp:Content>
