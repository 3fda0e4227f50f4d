<%@ Page Title="Inward Activity" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="InwardActivity.aspx.cs" Inherits="EFT_Proj.Inward.InwardActivity" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward activity</h2>
    <table class="box">
        <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td></td><td><asp:Button ID="ButtonGetItems" runat="server" Text="Show" OnClick="ButtonGetItems_OnClick" /></td></tr>
    </table>
    <asp:Label ID="output" runat="server" />
</asp:Content>
