<%@ Page Title="Create Outward XML" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="CreateOutwardXmlAll.aspx.cs" Inherits="EFT_Proj.Outward.CreateOutwardXmlAll" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Create outward XML</h2>
    <table class="box">
        <tr><td>Batches per run</td><td><asp:TextBox ID="txtCount" runat="server" Text="50" />
            <asp:Button ID="btnRefresh" runat="server" Text="Show batches" OnClick="btnRefresh_Click" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnGenerateXml" runat="server" Text="Generate XML for listed batches" OnClick="btnGenerateXml_Click" /></td></tr>
        <tr><td>Out folder</td><td><asp:Label ID="lbXmlCount" runat="server" />
            <asp:Button ID="btnSendAll" runat="server" Text="Send all" OnClick="btnSendAll_Click" />
            <asp:Button ID="btnFtp" runat="server" Text="Test FTP" OnClick="btnFtp_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:GridView ID="gvBatchList" runat="server" CssClass="grid" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="BranchName" HeaderText="Branch" />
            <asp:BoundField DataField="BatchOutId" HeaderText="Batch id" />
            <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
            <asp:BoundField DataField="CompanyName" HeaderText="Company" />
            <asp:BoundField DataField="Secc" HeaderText="Type" />
            <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
            <asp:BoundField DataField="EffectiveEntryDate" HeaderText="Effective date" DataFormatString="{0:dd/MM/yyyy}" />
            <asp:BoundField DataField="UserName" HeaderText="User" />
            <asp:BoundField DataField="StatusStr" HeaderText="Status" />
        </Columns>
    </asp:GridView>
    <p><asp:LinkButton ID="PostBack" runat="server" Text="Reload list" OnClick="refreshList" /></p>
</asp:Content>
