<%@ Page Title="Search Items" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Search.aspx.cs" Inherits="EFT_Proj.Admin.Search" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Search items</h2>
    <table class="box">
        <tr><td>Type</td><td><asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="0">Outward</asp:ListItem><asp:ListItem Value="10">Inward</asp:ListItem>
            <asp:ListItem Value="11">Return</asp:ListItem><asp:ListItem Value="12">Dishonoured return</asp:ListItem></asp:DropDownList></td></tr>
        <tr><td>Settlement date from (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" />
            to <asp:TextBox ID="tbDateTo" runat="server" /> <asp:Image ID="Image2" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbDateTo" Format="dd/MM/yyyy" /></td></tr>
        <tr><td>Bank</td><td><asp:DropDownList ID="ddlBanks" runat="server" /></td></tr>
        <tr><td>Amount from</td><td><asp:TextBox ID="tbAmntFrom" runat="server" /> to <asp:TextBox ID="tbAmntTo" runat="server" /></td></tr>
        <tr><td>Currency</td><td><asp:DropDownList ID="ddlCurrency" runat="server">
            <asp:ListItem Value="0">BDT</asp:ListItem><asp:ListItem Value="1">USD</asp:ListItem><asp:ListItem Value="2">GBP</asp:ListItem>
            <asp:ListItem Value="3">EUR</asp:ListItem><asp:ListItem Value="4">JPY</asp:ListItem><asp:ListItem Value="5">CAD</asp:ListItem></asp:DropDownList></td></tr>
        <tr><td>Receiver name</td><td><asp:TextBox ID="tbRecvName" runat="server" /></td></tr>
        <tr><td>Receiver account</td><td><asp:TextBox ID="tbRecvAcc" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="BtnSearch" runat="server" Text="Search" OnClick="BtnSearch_Click" />
            <asp:Button ID="BtnClear" runat="server" Text="Clear" OnClick="BtnClear_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:GridView ID="gvItems" runat="server" CssClass="grid" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="gvItems_PageIndexChanging">
        <Columns>
            <asp:TemplateField HeaderText="Trace"><ItemTemplate><asp:HyperLink ID="hlDetails" runat="server" Target="_blank" Text='<%# Eval("TraceNumber") %>'
                NavigateUrl='<%# "/Admin/ItemDetails.aspx?edrId=" + Eval("EdrId") + "&type=" + (Container.DataItem is EFT_Proj.DAL.EFTModel.EdrBatchIn ? 10 : 0) %>' /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
            <asp:BoundField DataField="ItemTypeStr" HeaderText="Type" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
            <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
            <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
        </Columns>
    </asp:GridView>
</asp:Content>
