<%@ Page Title="View NOC" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ViewNOC.aspx.cs" Inherits="EFT_Proj.Outward.ViewNOC" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Notifications of change</h2>
    <table class="box">
        <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
            <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
        <tr><td></td><td><asp:Button ID="ButtonTxList" runat="server" Text="Show" OnClick="ButtonTxList_Click" /></td></tr>
    </table>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <div id="divEFTItemList" runat="server">
        <asp:GridView ID="gridviewNoCList" runat="server" CssClass="grid" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="NOC"><ItemTemplate><asp:HiddenField ID="nocEdrInId" runat="server" Value='<%# Eval("EdrOutId") %>' /><asp:HyperLink ID="hlNoc" runat="server" Target="_blank" Text="View"
                    NavigateUrl='<%# "/Outward/ViewNOCProcess.aspx?edrId=" + Eval("EdrOutId") %>' />
                    <asp:LinkButton ID="LinkButtonDetails" runat="server" Text="Details" OnClick="ViewNOCDetails" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
                <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing number" />
                <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
