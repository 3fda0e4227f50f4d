<%@ Page Title="DDI Mandate Upload" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Outward.DDIExcel170.aspx.cs" Inherits="EFT_Proj.Outward.DDIExcel170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>DDI mandate upload</h2>
    <div class="box">
        DDI mandates (.xls)<br />
        Currency <asp:DropDownList ID="ddlCurrency" runat="server" />
        Insertion type <asp:DropDownList ID="ddInsertionType" runat="server" />
        <asp:FileUpload ID="FileUploadExcel" runat="server" />
        <asp:Button ID="btParseXlsFile" runat="server" Text="Upload" OnClick="btParseXlsFile_Click" />
        <asp:Button ID="btnValidateXlsFile" runat="server" Text="Validate" OnClick="btnValidateXlsFile_Click" />
    </div>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <table class="box">
        <tr><td>Payment type</td><td><asp:Label ID="lbEftApplicationType" runat="server" /></td></tr>
        <tr><td>Service class</td><td><asp:Label ID="lbServiceClass" runat="server" /></td></tr>
        <tr><td>Company id</td><td><asp:Label ID="tbCompanyId" runat="server" /></td></tr>
        <tr><td>Company name</td><td><asp:Label ID="tbCompanyName" runat="server" /></td></tr>
        <tr><td>Discretionary data</td><td><asp:Label ID="tbDiscData" runat="server" /></td></tr>
        <tr><td>Description</td><td><asp:Label ID="tbDescription" runat="server" /></td></tr>
        <tr><td>Currency</td><td><asp:Label ID="LabelCurrency" runat="server" /></td></tr>
        <tr><td>Sender</td><td><asp:Label ID="SenderBalance" runat="server" /></td></tr>
        <tr><td>Effective entry date</td><td><asp:Label ID="tbEffectiveEntryDate" runat="server" /></td></tr>
        <tr><td>Valid till</td><td><asp:Label ID="tbValidTillDate" runat="server" /></td></tr>
        <tr><td>Frequency</td><td><asp:Label ID="tbFrequency" runat="server" /></td></tr>
    </table>
    <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="gridviewItems_RowDataBound">
        <Columns>
            <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing no" />
            <asp:BoundField DataField="ReceiverBranchName" HeaderText="Branch" />
            <asp:BoundField DataField="TransactionCode" HeaderText="Tx code" />
            <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="DfiAccountNumber" HeaderText="Receiver A/C" />
            <asp:BoundField DataField="ReceiverId" HeaderText="Receiver id" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver name" />
            <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
            <asp:BoundField DataField="SenderAcc" HeaderText="Sender A/C" />
            <asp:BoundField DataField="SenderBalance" HeaderText="Sender balance" />
            <asp:BoundField DataField="SenderName" HeaderText="Sender name" />
            <asp:BoundField DataField="SenderEmail" HeaderText="Sender e-mail" />
            <asp:BoundField DataField="ReceiverEmail" HeaderText="Receiver e-mail" />
        </Columns>
    </asp:GridView>
    <p>
        <asp:Button ID="BtInsertItems" runat="server" Text="Create batch" OnClick="ButtonYes_Click" />
        <asp:Button ID="BtnCancelItems" runat="server" Text="Cancel" OnClick="BtnCancelItems_Click" />
    </p>
</asp:Content>
