<%@ Page Title="Reports" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Report.aspx.cs" Inherits="EFT_Proj.Report.Report" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Reports</h2>
    <table class="box">
        <tr><td>Report</td><td><asp:DropDownList ID="ddlReportName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlReportName_SelectedIndexChanged" /></td></tr>
        <tr><td>Currency</td><td><asp:DropDownList ID="ddlCurrency" runat="server" /></td></tr>
        <tr><td>Session</td><td><asp:DropDownList ID="ddlSession" runat="server" /></td></tr>
        <tr><td>Date</td><td><asp:DropDownList ID="ddlDate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDate_SelectedIndexChanged" /></td></tr>
        <tr><td>From (dd/MM/yyyy)</td><td><asp:TextBox ID="tbFromDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbFromDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td>To (dd/MM/yyyy)</td><td><asp:TextBox ID="tbToDate" runat="server" /> <asp:Image ID="Image2" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbToDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td>Branch</td><td><asp:DropDownList ID="ddlBranch" runat="server" AppendDataBoundItems="true" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnGenReport" runat="server" Text="Show report" OnClick="btnGenReport_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <rsweb:ReportViewer ID="ReportViewer1" runat="server" />
</asp:Content>
