<%@ Page Title="Process Pending DDI" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" EnableEventValidation="false" CodeBehind="ProcssPendingDDI.aspx.cs" Inherits="EFT_Proj.DDI.ProcssPendingDDI170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Process pending DDI</h2>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <div id="freeBatches" runat="server">
        <h3><asp:Label ID="LabelBank" runat="server" /></h3>
        <table class="box">
            <tr><td>Branch</td><td><asp:DropDownList ID="ddlBranch" runat="server" /></td></tr>
            <tr><td>Settlement from (dd/MM/yyyy)</td><td><asp:TextBox ID="sendingDateFrom" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="sendingDateFrom" Format="dd/MM/yyyy" /></td></tr>
            <tr><td>Settlement to (dd/MM/yyyy)</td><td><asp:TextBox ID="sendingDateTo" runat="server" /> <asp:Image ID="Image2" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="sendingDateTo" Format="dd/MM/yyyy" /></td></tr>
            <tr><td>Return settlement from (dd/MM/yyyy)</td><td><asp:TextBox ID="settlementDateFrom" runat="server" /> <asp:Image ID="Image3" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="settlementDateFrom" Format="dd/MM/yyyy" /></td></tr>
            <tr><td>Return settlement to (dd/MM/yyyy)</td><td><asp:TextBox ID="settlementDateTo" runat="server" /> <asp:Image ID="Image4" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender4" runat="server" TargetControlID="settlementDateTo" Format="dd/MM/yyyy" /></td></tr>
            <tr><td></td><td><asp:Button ID="ButtonGetBatches" runat="server" Text="Show items" OnClick="LoadDDIItemsClick" /></td></tr>
        </table>
    </div>
    <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false" OnRowDataBound="gridviewItems_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="Select"><ItemTemplate><asp:CheckBox ID="chkRow" runat="server" AutoPostBack="true" OnCheckedChanged="chkRow_CheckedChanged" /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
            <asp:BoundField DataField="EdrOutId" HeaderText="Item id" />
            <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
            <asp:BoundField DataField="AccountFrom" HeaderText="Sender account" />
            <asp:BoundField DataField="SenderName" HeaderText="Sender" />
            <asp:BoundField DataField="RecvBankName" HeaderText="Receiving bank" />
            <asp:BoundField DataField="RecvBranchName" HeaderText="Receiving branch" />
            <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing number" />
            <asp:BoundField DataField="DfiAccountNumber" HeaderText="Receiver account" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
            <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
            <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            <asp:BoundField DataField="FtNo" HeaderText="FT number" />
            <asp:BoundField DataField="ErrorMsg" HeaderText="Error" />
        </Columns>
    </asp:GridView>
    <div class="box">
        <asp:RadioButton ID="RadioButton1" runat="server" GroupName="selectItems" Text="Select all" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" />
        <asp:RadioButton ID="RadioButton2" runat="server" GroupName="selectItems" Text="Select none" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" />
        <asp:Button ID="CallCbsForBatchItems" runat="server" Text="Credit selected items in CBS" OnClick="CallCbsForEdrItems_Click" />
    </div>
</asp:Content>
