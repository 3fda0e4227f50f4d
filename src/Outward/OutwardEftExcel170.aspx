<%@ Page Title="Outward Excel Upload" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="OutwardEftExcel170.aspx.cs" Inherits="EFT_Proj.Outward.OutwardEftExcel170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Outward Excel upload</h2>
    <div class="box">
        <asp:Label ID="Label4" runat="server" Text="Outward items (.xls)" /><br />
        Currency <asp:DropDownList ID="ddlCurrency" runat="server" />
        Insertion type <asp:DropDownList ID="ddInsertionType" runat="server" />
        <asp:FileUpload ID="FileUploadExcel" runat="server" />
        <asp:Button ID="btParseXlsFile" runat="server" Text="Upload" OnClick="btParseXlsFile_Click" />
        <asp:Button ID="btnValidateXlsFile" runat="server" Text="Validate" OnClick="btnValidateXlsFile_Click" />
    </div>
    <h3><asp:Label ID="Label1" runat="server" Text="Batch" /> <asp:Image ID="Image2" runat="server" Visible="false" /></h3>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <table class="box">
        <tr><td>Payment type</td><td><asp:Label ID="lbEftApplicationType" runat="server" /></td></tr>
        <tr><td>Service class</td><td><asp:Label ID="lbServiceClass" runat="server" /></td></tr>
        <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td>Company id</td><td><asp:Label ID="tbCompanyId" runat="server" /></td></tr>
        <tr><td>Company name</td><td><asp:Label ID="tbCompanyName" runat="server" /></td></tr>
        <tr><td>Description</td><td><asp:Label ID="tbDescription" runat="server" /></td></tr>
        <tr><td>Discretionary data</td><td><asp:Label ID="tbDiscData" runat="server" /></td></tr>
        <tr><td>Currency</td><td><asp:Label ID="LabelCurrency" runat="server" /></td></tr>
        <tr><td>Sender</td><td><asp:Label ID="SenderBalance" runat="server" /></td></tr>
    </table>
    <h3><asp:Label ID="Label2" runat="server" Text="Items" /> <asp:Image ID="Image3" runat="server" Visible="false" /></h3>
    <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="gridviewItems_RowDataBound">
        <Columns>
            <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing no" />
            <asp:BoundField DataField="ReceiverBranchName" HeaderText="Branch" />
            <asp:BoundField DataField="TransactionCode" HeaderText="Tx code" />
            <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="DfiAccountNumber" HeaderText="Receiver A/C" />
            <asp:BoundField DataField="ReceiverId" HeaderText="Receiver id" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver name" />
            <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
            <asp:BoundField DataField="SenderName" HeaderText="Sender name" />
            <asp:BoundField DataField="SenderAcc" HeaderText="Sender A/C" />
            <asp:BoundField DataField="ReceiverEmail" HeaderText="Receiver e-mail" />
            <asp:BoundField DataField="SenderEmail" HeaderText="Sender e-mail" />
            <asp:BoundField DataField="SenderNameCBS" HeaderText="Sender name (CBS)" />
            <asp:BoundField DataField="SenderBalance" HeaderText="Sender balance" />
        </Columns>
    </asp:GridView>
    <p>
        <asp:Button ID="BtInsertItems" runat="server" Text="Create batch" OnClick="ButtonYes_Click" />
        <asp:Button ID="BtnCancelItems" runat="server" Text="Cancel" OnClick="BtnCancelItems_Click" />
    </p>
</asp:Content>
