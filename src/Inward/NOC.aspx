<%@ Page Title="NOC" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="NOC.aspx.cs" Inherits="EFT_Proj.Inward.NOC" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Notifications of change</h2>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
            <div id="divEFTItemList" runat="server">
                <table class="box">
                    <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
                    <tr><td></td><td><asp:Button ID="ButtonTxList" runat="server" Text="Show" OnClick="ButtonTxList_Click" /></td></tr>
                </table>
                <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
                <asp:GridView ID="gridviewNoCList" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateField HeaderText="NOC"><ItemTemplate><asp:HiddenField ID="nocEdrInId" runat="server" Value='<%# Eval("EdrInId") %>' /><asp:LinkButton ID="LinkButtonSendNoC" runat="server" Text="Generate and send" OnClick="GenerateAndSendNoCXml" /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
                        <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                        <asp:BoundField DataField="OrigBankName" HeaderText="Originating bank" />
                        <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                        <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                        <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                        <asp:BoundField DataField="SettlementDate" HeaderText="Settlement date" DataFormatString="{0:dd/MM/yyyy}" />
                        <asp:BoundField DataField="FilenameItem" HeaderText="File" />
                        <asp:BoundField DataField="StatusStr" HeaderText="Status" />
                    </Columns>
                </asp:GridView>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="updateProgress" runat="server" AssociatedUpdatePanelID="downloadICE"><ProgressTemplate>Working...</ProgressTemplate></asp:UpdateProgress>
</asp:Content>
