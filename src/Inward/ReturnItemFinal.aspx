<%@ Page Title="Send Returns" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ReturnItemFinal.aspx.cs" Inherits="EFT_Proj.Inward.ReturnItemFinal" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Send returns</h2>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
            <div id="divEFTItemList" runat="server">
                <table class="box">
                    <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
                    <tr><td></td><td><asp:Button ID="ButtonTxList" runat="server" Text="Show" OnClick="ButtonTxList_Click" /></td></tr>
                </table>
                <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
                <h3>Returns to send</h3>
                <asp:GridView ID="gridviewTxList" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateField HeaderText="Return"><ItemTemplate><asp:HiddenField ID="hdEdrInId" runat="server" Value='<%# Eval("EdrInId") %>' /><asp:LinkButton ID="LinkButtonSendReturn" runat="server" Text="Generate and send" OnClick="GenerateAndSendReturnXml" /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                        <asp:BoundField DataField="ItemTypeStr" HeaderText="Type" />
                        <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                        <asp:BoundField DataField="OrigBankName" HeaderText="Originating bank" />
                        <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                        <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                        <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                        <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
                        <asp:BoundField DataField="MakerReturnReason" HeaderText="Return reason" />
                        <asp:BoundField DataField="StatusStr" HeaderText="Status" />
                    </Columns>
                </asp:GridView>
                <h3>Sent returns</h3>
                <asp:GridView ID="gridviewSent" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                        <asp:BoundField DataField="ItemTypeStr" HeaderText="Type" />
                        <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                        <asp:BoundField DataField="OrigBankName" HeaderText="Originating bank" />
                        <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                        <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                        <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
                        <asp:BoundField DataField="MakerReturnReason" HeaderText="Return reason" />
                        <asp:BoundField DataField="StatusStr" HeaderText="Status" />
                    </Columns>
                </asp:GridView>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
