<%@ Page Title="Holidays" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Holiday.aspx.cs" Inherits="EFT_Proj.Admin.Holiday" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Holidays</h2>
    <table class="box">
        <tr><td>Year</td><td><asp:TextBox ID="txtYear" runat="server" /> <asp:Button ID="btnGetHoliday" runat="server" Text="List" OnClick="btnGetHoliday_Click" /></td></tr>
        <tr><td>Date (dd/MM/yyyy)</td><td><asp:TextBox ID="txtDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDate" Format="dd/MM/yyyy" />
            <asp:Button ID="btnAddHoliday" runat="server" Text="Add" OnClick="btnAddHoliday_Click" />
            <asp:Button ID="btnDelHoliday" runat="server" Text="Delete" OnClick="btnDelHoliday_Click" /></td></tr>
        <tr><td>Friday open</td><td><asp:RadioButtonList ID="RadioFriday" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="RadioFriday_SelectedIndexChanged">
            <asp:ListItem Value="true">Open</asp:ListItem><asp:ListItem Value="false">Closed</asp:ListItem></asp:RadioButtonList></td></tr>
        <tr><td>Saturday open</td><td><asp:RadioButtonList ID="RadioSaturday" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="RadioSaturday_SelectedIndexChanged">
            <asp:ListItem Value="true">Open</asp:ListItem><asp:ListItem Value="false">Closed</asp:ListItem></asp:RadioButtonList></td></tr>
    </table>
    <asp:Label ID="lbHolidays" runat="server" />
</asp:Content>
