<%@ Page Title="Authorize DDI" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="DDI171.aspx.cs" Inherits="EFT_Proj.DDI.AuthorizeDDI170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Authorize DDI</h2>
    <div id="freeBatches" runat="server">
        <h3><asp:Label ID="LabelBank" runat="server" /></h3>
        <div class="box">
            Branch <asp:DropDownList ID="ddlBranch" runat="server" />
            <asp:Button ID="ButtonGetBatches" runat="server" Text="Show batches" OnClick="LoadBatchesClick" />
        </div>
        <asp:GridView ID="gridviewOpenBatches" runat="server" CssClass="grid" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Lock"><ItemTemplate><asp:HiddenField ID="hdBatchID" runat="server" Value='<%# Eval("DDIBatchOutId") %>' /><asp:LinkButton ID="LinkButtonLock" runat="server" Text="Lock" OnClick="LockBatchForChecker" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DDIBatchOutId" HeaderText="Batch id" />
                <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
                <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                <asp:BoundField DataField="Secc" HeaderText="Type" />
                <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
                <asp:BoundField DataField="FrequencyStr" HeaderText="Frequency" />
                <asp:BoundField DataField="EffectiveEntryDate" HeaderText="Effective date" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="ValidTillDate" HeaderText="Valid till" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="UserName" HeaderText="User" />
                <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            </Columns>
        </asp:GridView>
    </div>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <div id="itemList" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Batch details" /></h3>
        <table class="box">
            <tr><td>Batch id</td><td><asp:Label ID="LabelBatchID" runat="server" /></td></tr>
            <tr><td>Batch number</td><td><asp:Label ID="LabelBatchNumber" runat="server" /></td></tr>
            <tr><td>Type</td><td><asp:Label ID="LabelType" runat="server" /></td></tr>
            <tr><td>Company id</td><td><asp:Label ID="LabelCompanyId" runat="server" /></td></tr>
            <tr><td>Company name</td><td><asp:Label ID="LabelCompName" runat="server" /></td></tr>
            <tr><td>Entry description</td><td><asp:Label ID="LabelEntryDesc" runat="server" /></td></tr>
            <tr><td>Discretionary data</td><td><asp:Label ID="LabelDiscData" runat="server" /></td></tr>
            <tr><td>Items</td><td><asp:Label ID="LabelItemCount" runat="server" /></td></tr>
            <tr><td>Total debit</td><td><asp:Label ID="LabelDebit" runat="server" /> <asp:Label ID="LabelDebitCurrency" runat="server" /></td></tr>
        </table>
        <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
            OnRowDataBound="gridviewItems_RowDataBound" OnPageIndexChanging="gridviewItems_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="Action"><ItemTemplate><asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("DDIOutId") %>' /><asp:LinkButton ID="LinkButtonDelete" runat="server" Text="Delete" OnClick="ButtonDeleteItemYes_Click" />
                    <asp:LinkButton ID="LinkButtonRm" runat="server" Text="Remake" OnClick="UpdateItem" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                <asp:BoundField DataField="AccountFrom" HeaderText="Sender account" />
                <asp:BoundField DataField="SenderName" HeaderText="Sender" />
                <asp:BoundField DataField="RecvBankName" HeaderText="Receiving bank" />
                <asp:BoundField DataField="RecvBranchName" HeaderText="Receiving branch" />
                <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing number" />
                <asp:BoundField DataField="DfiAccountNumber" HeaderText="Receiver account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                <asp:BoundField DataField="ReceiverId" HeaderText="Receiver id" />
                <asp:BoundField DataField="TransactionCode" HeaderText="Tx code" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
                <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            </Columns>
        </asp:GridView>
        <p>
            <asp:Button ID="ButtonUpdateBatch" runat="server" Text="Finalize batch" OnClick="ButtonUpdateBatch_Click" />
            <asp:Button ID="ButtonUnlockBatch" runat="server" Text="Unlock batch" OnClick="ButtonUnlockBatch_Click" />
        </p>
        <div class="box">
            Finalize this batch? <asp:Button ID="ButtonYes" runat="server" Text="Yes" OnClick="ButtonYes_Click" />
        </div>
    </div>
</asp:Content>
