<%@ Page Title="Unlock Batch" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Unlock.aspx.cs" Inherits="EFT_Proj.Outward.Unlock" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Locked batches</h2>
    <asp:GridView ID="gridviewOpenBatches" runat="server" CssClass="grid" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="Unlock"><ItemTemplate><asp:HiddenField ID="hdBatchID" runat="server" Value='<%# Eval("BatchOutId") %>' /><asp:LinkButton ID="LinkButtonUnlock" runat="server" Text="Unlock" OnClick="UnlockBatch" /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="BatchOutId" HeaderText="Batch id" />
            <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
            <asp:BoundField DataField="CompanyName" HeaderText="Company" />
            <asp:BoundField DataField="UserName" HeaderText="Locked by" />
            <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
            <asp:BoundField DataField="EffectiveEntryDate" HeaderText="Effective date" DataFormatString="{0:dd/MM/yyyy}" />
        </Columns>
    </asp:GridView>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
</asp:Content>
