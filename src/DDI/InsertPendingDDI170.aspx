<%@ Page Title="Insert Pending DDI" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="InsertPendingDDI.aspx.cs" Inherits="EFT_Proj.DDI.InsertPendingDDI170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Insert pending DDI</h2>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <fieldset id="Fieldset1" runat="server" class="box">
        <legend><asp:Label ID="Label2" runat="server" Text="Pending DDI items due today" /></legend>
        <table>
            <tr><td>Branch</td><td><asp:DropDownList ID="DDBranchPending" runat="server" /></td></tr>
            <tr><td>Pending items</td><td><asp:Label ID="PendingItemCountLbl" runat="server" Text="0" /></td></tr>
            <tr><td></td><td><asp:Button ID="PendingItemBtn" runat="server" Text="Show pending items" OnClick="PendingItemBtn_Click" />
                <asp:Button ID="DDIItemInsertBtn" runat="server" Text="Insert pending items" OnClick="DDIItemInsertBtn_Click" /></td></tr>
        </table>
    </fieldset>
    <div id="freeBatches" runat="server">
        <h3><asp:Label ID="LabelBank" runat="server" /></h3>
        <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="DDIBatchOutIdFK" HeaderText="Batch id" />
                <asp:TemplateField HeaderText="Batch number"><ItemTemplate><asp:Label ID="lblBatchNumber" runat="server" Text='<%# Eval("DDIBatchOut.BatchNumberOut") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Frequency"><ItemTemplate><asp:Label ID="lblFrequency" runat="server" Text='<%# Eval("DDIBatchOut.FrequencyStr") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DDIOutId" HeaderText="Item id" />
                <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                <asp:BoundField DataField="AccountFrom" HeaderText="Sender account" />
                <asp:BoundField DataField="SenderName" HeaderText="Sender" />
                <asp:BoundField DataField="RecvBankName" HeaderText="Receiving bank" />
                <asp:BoundField DataField="RecvBranchName" HeaderText="Receiving branch" />
                <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing number" />
                <asp:BoundField DataField="DfiAccountNumber" HeaderText="Receiver account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
