<%@ Page Title="Inward Advice" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="InwardPdf.aspx.cs" Inherits="EFT_Proj.Inward.InwardPdf" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward advice</h2>
    <table class="box">
        <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td>Dispatch prefix</td><td><asp:TextBox ID="txtPrefix" runat="server" />
            <asp:Button ID="ButtonPrefixUpdate" runat="server" Text="Save prefix" OnClick="ButtonPrefixUpdate_Click" /></td></tr>
        <tr><td>First dispatch number</td><td><asp:TextBox ID="txtStart" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="ButtonSummary" runat="server" Text="Zone summary" OnClick="ButtonSummary_Click" />
            <asp:Button ID="ButtonGeneratePdfs" runat="server" Text="Generate advice PDFs" OnClick="ButtonGeneratePdfs_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:GridView ID="gridviewTxList" runat="server" CssClass="grid" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="NameStr" HeaderText="Dispatch no" />
            <asp:BoundField DataField="Code" HeaderText="Branch" />
            <asp:BoundField DataField="ZoneName" HeaderText="Routing number" />
            <asp:BoundField DataField="RecptCrItem" HeaderText="Credit items" />
            <asp:BoundField DataField="RecptCrAmount" HeaderText="Credit amount" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="RecptDrItem" HeaderText="Debit items" />
            <asp:BoundField DataField="RecptDrAmount" HeaderText="Debit amount" DataFormatString="{0:N2}" />
        </Columns>
    </asp:GridView>
</asp:Content>
