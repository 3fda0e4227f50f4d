<%@ Page Title="Inward Checker" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" EnableEventValidation="false" CodeBehind="CheckItemFinal170.aspx.cs" Inherits="EFT_Proj.Inward.CheckItemFinal170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Inward checker</h2>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
            <table class="box">
                <tr><td>Branch</td><td><asp:DropDownList ID="ddlBranch" runat="server" /></td></tr>
                <tr><td>Transaction type</td><td><asp:DropDownList ID="ddTransactionType" runat="server" /></td></tr>
                <tr><td>Session</td><td><asp:DropDownList ID="ddlSession" runat="server" /></td></tr>
                <tr><td>Settlement date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                    <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
                <tr><td></td><td><asp:Button ID="ButtonTxList" runat="server" Text="Show items" OnClick="ButtonTxList_Click" /></td></tr>
            </table>
            <asp:UpdateProgress ID="updateProgress" runat="server" AssociatedUpdatePanelID="downloadICE"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
            <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
            <div id="divEFTItemList" runat="server">
                <asp:GridView ID="gridviewTxList" runat="server" CssClass="grid" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
                    OnRowDataBound="gridviewItems_RowDataBound" OnPageIndexChanging="gridviewTxList_OnPageIndexChanging">
                    <Columns>
                        <asp:TemplateField HeaderText="Select"><ItemTemplate><asp:HiddenField ID="creditMultiCheckerHidden" runat="server" Value='<%# Eval("EdrInId") %>' /><asp:CheckBox ID="creditMultiChecker" runat="server" AutoPostBack="true" OnCheckedChanged="chkRow_CheckedChanged" /></ItemTemplate></asp:TemplateField>
                        <asp:TemplateField HeaderText="Trace"><ItemTemplate><asp:HyperLink ID="hlItem" runat="server" Target="_blank" Text='<%# Eval("TraceNumber") %>'
                            NavigateUrl='<%# "/Inward/CheckItemProcessFinal170.aspx?edrId=" + Eval("EdrInId") %>' /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="BranchName" HeaderText="Branch" />
                        <asp:BoundField DataField="OrigBankName" HeaderText="Originating bank" />
                        <asp:BoundField DataField="CompanyName" HeaderText="Company" />
                        <asp:BoundField DataField="ReceivingBankRt" HeaderText="Routing number" />
                        <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
                        <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
                        <asp:BoundField DataField="AmountCr" HeaderText="Credit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="AmountDr" HeaderText="Debit" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="CurrencyStr" HeaderText="Currency" />
                        <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
                        <asp:BoundField DataField="StatusStr" HeaderText="Status" />
                        <asp:BoundField DataField="FtNo" HeaderText="FT number" />
                        <asp:BoundField DataField="ErrorMessage" HeaderText="Error" />
                    </Columns>
                </asp:GridView>
            </div>
            <asp:Panel ID="MultipleCreditHonorSection" runat="server" CssClass="box">
                <asp:RadioButton ID="RadioButton1" runat="server" GroupName="selectItems" Text="Select all" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" />
                <asp:RadioButton ID="RadioButton2" runat="server" GroupName="selectItems" Text="Select none" AutoPostBack="true" OnCheckedChanged="RadioButton_CheckedChanged" />
                <asp:Button ID="CreditBulkHonor" runat="server" Text="Accept selected" OnClick="CreditBulkHonor_Click" />
            </asp:Panel>
            <p><asp:LinkButton ID="PostBack" runat="server" Text="Reload list" OnClick="refreshList" /></p>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
