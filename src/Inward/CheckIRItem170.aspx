<%@ Page Title="Inward Return Items" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="CheckIRItem170.aspx.cs" Inherits="EFT_Proj.Inward.CheckIRItem170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward return items</h2>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
            <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
            <div id="divEFTItemList" runat="server">
                <table class="box">
                    <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
                    <tr><td></td><td><asp:Button ID="ButtonTxList" runat="server" Text="Show" OnClick="ButtonTxList_Click" /></td></tr>
                </table>
                <h3>New inward returns</h3>
                <asp:GridView ID="gridviewTxList" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateField HeaderText="Trace"><ItemTemplate><asp:HyperLink ID="hlProcess" runat="server" Target="_blank" Text='<%# Eval("TraceNumber") %>'
                            NavigateUrl='<%# "/Inward/CheckIRItemProcess170.aspx?edrId=" + Eval("EdrOutId") %>' /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
                        <asp:BoundField DataField="OrigBankName" HeaderText="Returning bank" />
                        <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                        <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                        <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                        <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="ReturnReason" HeaderText="Return reason" />
                        <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
                        <asp:BoundField DataField="StatusStr" HeaderText="Status" />
                        <asp:BoundField DataField="ErrorMessage" HeaderText="Error" />
                    </Columns>
                </asp:GridView>
                <h3>Dishonoured returns to send</h3>
                <asp:GridView ID="gridviewInwardDishonoredReturns" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateField HeaderText="Dishonour"><ItemTemplate><asp:HiddenField ID="hdEdrOutId" runat="server" Value='<%# Eval("EdrOutId") %>' /><asp:LinkButton ID="LinkButtonSendDisReturn" runat="server" Text="Generate and send" OnClick="GenerateAndSendDisReturnXml" /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                        <asp:BoundField DataField="OrigBankName" HeaderText="Returning bank" />
                        <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                        <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                        <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="MakerReturnReason" HeaderText="Dishonour reason" />
                        <asp:BoundField DataField="AdviceNo" HeaderText="Advice no" />
                        <asp:BoundField DataField="StatusStr" HeaderText="Status" />
                    </Columns>
                </asp:GridView>
                <p><asp:LinkButton ID="PostBack" runat="server" Text="Reload list" OnClick="pb_Click" /></p>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="updateProgress" runat="server" AssociatedUpdatePanelID="downloadICE"><ProgressTemplate>Working...</ProgressTemplate></asp:UpdateProgress>
</asp:Content>
