<%@ Page Title="DDI Remake" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="DDIOutRemake170.aspx.cs" Inherits="EFT_Proj.DDI.DDIOutRemake170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>DDI remake</h2>
    <div id="freeBatches" runat="server">
        <h3><asp:Label ID="LabelBank" runat="server" /></h3>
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
            <tr><td>Company name</td><td><asp:Label ID="LabelCompanyName" runat="server" /></td></tr>
            <tr><td>Entry description</td><td><asp:TextBox ID="tbDescription" runat="server" /></td></tr>
            <tr><td>Discretionary data</td><td><asp:TextBox ID="tbDiscData" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="ButtonAddUpdateBatch" runat="server" Text="Save batch details" OnClick="ButtonAddUpdateBatch_Click" /></td></tr>
        </table>
        <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Edit"><ItemTemplate><asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("DDIOutId") %>' /><asp:LinkButton ID="LinkButtonEdit" runat="server" Text="Edit" OnClick="EditItem" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                <asp:BoundField DataField="AccountFrom" HeaderText="Sender account" />
                <asp:BoundField DataField="SenderName" HeaderText="Sender" />
                <asp:BoundField DataField="RecvBankName" HeaderText="Receiving bank" />
                <asp:BoundField DataField="RecvBranchName" HeaderText="Receiving branch" />
                <asp:BoundField DataField="DfiAccountNumber" HeaderText="Receiver account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
                <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            </Columns>
        </asp:GridView>
        <fieldset id="FsRemakeForm" runat="server" class="box">
            <legend><asp:Label ID="Label4" runat="server" Text="Edit item" /> <asp:Image ID="Image3" runat="server" Visible="false" /></legend>
            <table>
                <tr><td>Item id</td><td><asp:Label ID="labelItemID" runat="server" /></td></tr>
                <tr><td>Trace number</td><td><asp:Label ID="labelTrace" runat="server" /></td></tr>
                <tr><td>Receiving branch (branch:routing number)</td><td><asp:TextBox ID="tbReceiveBankBranch" runat="server" /></td></tr>
                <tr><td>Transaction type</td><td><asp:DropDownList ID="ddlTransectionType" runat="server" /></td></tr>
                <tr><td>Receiver account</td><td><asp:TextBox ID="tbRcvAccountNum" runat="server" /></td></tr>
                <tr><td>Amount</td><td><asp:TextBox ID="tbAmount" runat="server" /> <asp:Label ID="labelAmountWord" runat="server" /></td></tr>
                <tr><td>Receiver id</td><td><asp:TextBox ID="tbRcvId" runat="server" /></td></tr>
                <tr><td>Receiver name</td><td><asp:TextBox ID="tbRcvName" runat="server" /></td></tr>
                <tr><td>Payment info</td><td><asp:TextBox ID="tbPaymentInfo" runat="server" /></td></tr>
                <tr><td>Sender account (max <asp:Label ID="lbMaxSenderAcc" runat="server" />)</td><td><asp:Label ID="LabelSenderAcc" runat="server" /></td></tr>
                <tr><td>Sender name (max <asp:Label ID="lbMaxSenderName" runat="server" />)</td><td><asp:Label ID="LabelSenderName" runat="server" /></td></tr>
                <tr><td></td><td><asp:Button ID="btUpdateItem" runat="server" Text="Update item" OnClick="btUpdateItem_Click" />
                    <asp:Button ID="btClose" runat="server" Text="Close" OnClick="btClose_Click" /></td></tr>
            </table>
        </fieldset>
        <p>
            <asp:Button ID="ButtonUpdateBatch" runat="server" Text="Finalize batch" OnClick="ButtonUpdateBatch_Click" />
            <asp:Button ID="ButtonUnlockBatch" runat="server" Text="Unlock batch" OnClick="ButtonUnlockBatch_Click" />
        </p>
        <asp:Panel ID="PanelConfirmation" runat="server" CssClass="box">
            <asp:Label ID="label2" runat="server" Text="Send this batch back to the checker?" />
            <asp:Button ID="ButtonYes" runat="server" Text="Yes" OnClick="ButtonYes_Click" />
            <asp:Button ID="ButtonNo" runat="server" Text="No" OnClick="ButtonNo_Click" />
        </asp:Panel>
    </div>
</asp:Content>
