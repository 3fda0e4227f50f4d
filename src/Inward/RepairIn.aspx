<%@ Page Title="Repair Inward" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="RepairIn.aspx.cs" Inherits="EFT_Proj.Inward.RepairIn" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Repair inward item</h2>
    <div class="box">
        Item id <asp:TextBox ID="TextItemIdFind" runat="server" />
        <asp:Button ID="ButtonFind" runat="server" Text="Find" OnClick="ButtonFind_Click" />
    </div>
    <table class="box">
        <tr><td>Item id</td><td><asp:Label ID="LabelItemId" runat="server" /></td><td></td></tr>
        <tr><td>Trace number</td><td><asp:Label ID="LabelTraceNo" runat="server" /></td><td></td></tr>
        <tr><td>Amount</td><td><asp:Label ID="LabelAmount" runat="server" /></td><td></td></tr>
        <tr><td>Account</td><td><asp:Label ID="LabelAcc" runat="server" /></td><td></td></tr>
        <tr><td>Receiver</td><td><asp:Label ID="LabelName" runat="server" /></td><td></td></tr>
        <tr><td>Effective entry date</td><td><asp:Label ID="LabelEffectiveDate" runat="server" /></td><td></td></tr>
        <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="TextSettDate" runat="server" /> <asp:Image ID="Image2" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="TextSettDate" Format="dd/MM/yyyy" /></td>
            <td><asp:Button ID="ButtonSettDate" runat="server" Text="Change settlement date" OnClick="ButtonChange_Click" /></td></tr>
        <tr><td>Branch</td><td><asp:DropDownList ID="ddlOperBranch" runat="server" /></td>
            <td><asp:Button ID="ButtonOperBranch" runat="server" Text="Change branch" OnClick="ButtonChange_Click" /></td></tr>
        <tr><td>Status</td><td><asp:DropDownList ID="ddlStatus" runat="server" /></td>
            <td><asp:Button ID="ButtonStatus" runat="server" Text="Change status" OnClick="ButtonChange_Click" /></td></tr>
        <tr><td>File name</td><td><asp:Label ID="LabelFileName" runat="server" /></td>
            <td><asp:Button ID="ButtonDeleteReturn" runat="server" Text="Delete outward return item" OnClick="ButtonDeleteReturn_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
</asp:Content>
