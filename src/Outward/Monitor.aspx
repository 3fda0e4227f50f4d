<%@ Page Title="Monitor" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Monitor.aspx.cs" Inherits="EFT_Proj.Outward.Monitor" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Monitor</h2>
    <table class="box">
        <tr><td>Type</td><td><asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="0">Outward batches</asp:ListItem><asp:ListItem Value="10">Inward items</asp:ListItem></asp:DropDownList></td></tr>
        <tr><td>Date from (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" />
            to <asp:TextBox ID="tbDateTo" runat="server" /> <asp:Image ID="Image2" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbDateTo" Format="dd/MM/yyyy" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnRefresh" runat="server" Text="Show" OnClick="BtnRefreshClick" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:Panel ID="outwardPanel" runat="server">
        <asp:GridView ID="gvBatchList" runat="server" CssClass="grid" AutoGenerateColumns="false" OnRowDataBound="gvBatchList_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="Batch number"><ItemTemplate><asp:HyperLink ID="hlLog" runat="server" Target="_blank" Text='<%# Eval("BatchNumberOut") %>'
                    NavigateUrl='<%# "/Outward/ShowLog.aspx?id=" + Eval("BatchOutId") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                <asp:BoundField DataField="StatusStr" HeaderText="Status" />
                <asp:BoundField DataField="Locked" HeaderText="Locked" />
                <asp:BoundField DataField="UserName" HeaderText="User" />
                <asp:BoundField DataField="Secc" HeaderText="Type" />
                <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
                <asp:BoundField DataField="EffectiveEntryDate" HeaderText="Effective date" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="FileNameBatch" HeaderText="File" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
    <asp:Panel ID="inwardPanel" runat="server">
        <asp:GridView ID="gridviewTxList" runat="server" CssClass="grid" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                <asp:BoundField DataField="OrigBankName" HeaderText="Originating bank" />
                <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            </Columns>
        </asp:GridView>
    </asp:Panel>
</asp:Content>
