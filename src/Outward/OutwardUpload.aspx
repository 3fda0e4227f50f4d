<%@ Page Title="Upload Outward" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="OutwardUpload.aspx.cs" Inherits="EFT_Proj.Outward.CreateOutwardXml" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Upload outward</h2>
    <div class="box">
        Branch <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Button ID="btnRefresh" runat="server" Text="Show batches" OnClick="btnRefresh_Click" />
        <asp:Button ID="btnFtp" runat="server" Text="Test FTP" OnClick="btnFtp_Click" />
    </div>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:GridView ID="gvBatchList" runat="server" CssClass="grid" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="Action"><ItemTemplate><asp:HiddenField ID="hdBatchOutId" runat="server" Value='<%# Eval("BatchOutId") %>' /><asp:LinkButton ID="LinkButtonGenerate" runat="server" Text="Generate XML" OnClick="GenerateOutwardXML" />
                <asp:LinkButton ID="LinkButtonSend" runat="server" Text="Send" OnClick="SendToPBM" /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="BatchOutId" HeaderText="Batch id" />
            <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
            <asp:BoundField DataField="BranchName" HeaderText="Branch" />
            <asp:BoundField DataField="FileNameBatch" HeaderText="File" />
            <asp:TemplateField HeaderText="Send status" />
            <asp:BoundField DataField="CompanyName" HeaderText="Company" />
            <asp:BoundField DataField="Secc" HeaderText="Type" />
            <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
            <asp:BoundField DataField="EffectiveEntryDate" HeaderText="Effective date" DataFormatString="{0:dd/MM/yyyy}" />
            <asp:BoundField DataField="UserName" HeaderText="User" />
        </Columns>
    </asp:GridView>
    <p><asp:LinkButton ID="PostBack" runat="server" Text="Reload list" OnClick="refreshList" /></p>
</asp:Content>
