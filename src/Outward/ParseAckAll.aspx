<%@ Page Title="Parse ACK" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ParseAckAll.aspx.cs" Inherits="EFT_Proj.Outward.ParseAckAll" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Parse acknowledgements</h2>
    <table class="box">
        <tr><td>Sent batches waiting for ACK</td><td><asp:Label ID="labelCount" runat="server" /></td></tr>
        <tr><td>Batches per run</td><td><asp:TextBox ID="txtCount" runat="server" Text="50" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnParseAck" runat="server" Text="Parse ACK" OnClick="btnProcessAckClick" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:GridView ID="gvBatchList" runat="server" CssClass="grid" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="Batch"><ItemTemplate><asp:HyperLink ID="hlBatch" runat="server" Target="_blank" Text="Open"
                NavigateUrl='<%# "/Outward/ProcessFinalizedBatch.aspx?batchId=" + Eval("BatchOutId") %>' /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="BatchOutId" HeaderText="Batch id" />
            <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
            <asp:BoundField DataField="BranchName" HeaderText="Branch" />
            <asp:BoundField DataField="FileNameBatch" HeaderText="File" />
            <asp:BoundField DataField="Ack" HeaderText="ACK" />
            <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            <asp:BoundField DataField="SessionEft" HeaderText="Session" />
        </Columns>
    </asp:GridView>
</asp:Content>
