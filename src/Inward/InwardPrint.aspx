<%@ Page Title="Inward Print" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Inward_Print.aspx.cs" Inherits="EFT_Proj.Inward.InwardPrint" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward print</h2>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <table class="box">
        <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td>Branch</td><td><asp:DropDownList ID="ddlBranch" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="ButtonGetItems" runat="server" Text="Show" OnClick="ButtonGetItems_Click" />
            <asp:Button ID="ButtonAllPDF" runat="server" Text="Save PDFs of all listed branches" OnClick="ButtonAllPDF_Click" /></td></tr>
    </table>
    <h3><asp:Label ID="LabelBranch" runat="server" /></h3>
    <ul>
        <li><asp:LinkButton ID="LinkButtonInward" runat="server" Text="Inward Items" OnClick="LinkButtonInward_Click" /></li>
        <li><asp:LinkButton ID="LinkButtonCSV" runat="server" Text="Inward Items CSV" OnClick="LinkButtonInward_Click" /></li>
        <li><asp:LinkButton ID="LinkButtonInwardReturn" runat="server" Text="Inward Return Items" OnClick="LinkButtonInward_Click" /></li>
        <li><asp:LinkButton ID="LinkButtonInwardDisRet" runat="server" Text="Inward Dishonoured Returns" OnClick="LinkButtonInward_Click" /></li>
        <li><asp:LinkButton ID="LinkButtonInConsDisRet" runat="server" Text="Inward Contested Dishonoured Returns" OnClick="LinkButtonInward_Click" /></li>
    </ul>
    <div id="divZalvadex" runat="server" Visible="false" class="box">
        <asp:LinkButton ID="LinkButtonCrExcel" runat="server" Text="Credit Excel (all branches)" OnClick="LinkButtonInward_Click" />
        <asp:LinkButton ID="LinkButtonDrExcel" runat="server" Text="Debit Excel (all branches)" OnClick="LinkButtonInward_Click" />
    </div>
    <div id="divPelmeren" runat="server" Visible="false" class="box">
        <asp:LinkButton ID="LinkButtonPelmerenHeadOff" runat="server" Text="Head office CSV" OnClick="LinkButtonInward_Click" />
        <asp:LinkButton ID="LinkButtonPelmerenBranch" runat="server" Text="Branch CSV" OnClick="LinkButtonInward_Click" />
    </div>
    <rsweb:ReportViewer ID="ReportViewer1" runat="server" Visible="false" />
</asp:Content>
