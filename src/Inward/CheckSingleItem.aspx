<%@ Page Title="Single Item" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="CheckSingleItem.aspx.cs" Inherits="EFT_Proj.Inward.CheckSingleItem" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Single inward item</h2>
    <div id="divSearchBox" runat="server" class="box">
        <asp:Label ID="Label1" runat="server" Text="Trace number" /> <asp:TextBox ID="textTraceNo" runat="server" />
        Settlement date (dd/MM/yyyy) <asp:TextBox ID="textSettlementDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="textSettlementDate" Format="dd/MM/yyyy" />
        <asp:Button ID="buttonSearch" runat="server" Text="Search" OnClick="buttonSearch_Click" />
    </div>
    <asp:GridView ID="gridviewTxList" runat="server" CssClass="grid" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="Trace"><ItemTemplate><asp:HyperLink ID="hlItem" runat="server" Target="_blank" Text='<%# Eval("TraceNumber") %>'
                NavigateUrl='<%# "/Inward/CheckItemProcess170.aspx?edrId=" + Eval("EdrInId") %>' /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="BranchName" HeaderText="Branch" />
            <asp:BoundField DataField="OrigBankName" HeaderText="Originating bank" />
            <asp:BoundField DataField="CompanyName" HeaderText="Company" />
            <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
            <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
            <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
            <asp:BoundField DataField="StatusStr" HeaderText="Status" />
        </Columns>
    </asp:GridView>
    <p><asp:LinkButton ID="PostBack" runat="server" Text="Reload list" OnClick="refreshList" /></p>
</asp:Content>
