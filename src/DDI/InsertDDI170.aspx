<%@ Page Title="DDI Mandate Entry" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="InsertDDI170.aspx.cs" Inherits="EFT_Proj.DDI.InsertDDI170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" EnablePageMethods="true" />
    <script type="text/javascript">
        function eftSetValue(id, value) { var c = document.getElementById(id); if (c) c.value = value || ''; }
        function fetchCompanyInfo() {
            var id = document.getElementById('<%= tbCompanyId.ClientID %>');
            if (!id || id.value == '') return;
            PageMethods.GetCompanyInfoById(id.value, function (res) {
                if (!res) return;
                var info = JSON.parse(res);
                if (info.CompanyName) eftSetValue('<%= tbCompanyName.ClientID %>', info.CompanyName);
            });
        }
        function fetchSenderInfo() {
            var acc = document.getElementById('<%= tbSenderAcc.ClientID %>');
            if (!acc || acc.value == '') return;
            var cur = document.getElementById('<%= ddlCurrency.ClientID %>');
            PageMethods.GetSenderInfoByAccNum(acc.value, cur ? cur.value : '', function (res) {
                if (!res) return;
                var info = JSON.parse(res);
                eftSetValue('<%= tbSenderName.ClientID %>', info.SenderName);
                eftSetValue('<%= lblAvailableBalance.ClientID %>', info.SenderBalance);
                eftSetValue('<%= tbSenderEmail.ClientID %>', info.SenderEmail);
                eftSetValue('<%= SenderMobileNumber.ClientID %>', info.SenderMob ? 'Mobile: ' + info.SenderMob : '');
            });
        }
    </script>
    <h2>DDI mandate entry</h2>
    <asp:HiddenField ID="SenderAccTracer" runat="server" Value="0" />
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:Panel ID="BatchInfoPanel" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Mandate batch" /> <asp:Image ID="Image2" runat="server" Visible="false" /></h3>
        <table class="box">
            <tr><td>Currency</td><td><asp:DropDownList ID="ddlCurrency" runat="server" /></td></tr>
            <tr><td>Payment type</td><td><asp:DropDownList ID="eftApplicationType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListServiceClass_SelectedIndexChanged" /></td></tr>
            <tr><td>Service class</td><td><asp:DropDownList ID="DropDownListServiceClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListServiceClass_SelectedIndexChanged">
                <asp:ListItem Value="225">Debit</asp:ListItem></asp:DropDownList></td></tr>
            <tr><td>Frequency</td><td><asp:RadioButtonList ID="rblFrequency" runat="server" RepeatDirection="Horizontal" /></td></tr>
            <tr><td>Effective entry date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
            <tr><td>Valid till (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettTillDate" runat="server" /> <asp:Image ID="Image5" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbsettTillDate" Format="dd/MM/yyyy" /></td></tr>
            <tr><td>Company id</td><td><asp:TextBox ID="tbCompanyId" runat="server" onchange="fetchCompanyInfo();" /></td></tr>
            <tr><td>Company name</td><td><asp:TextBox ID="tbCompanyName" runat="server" /></td></tr>
            <tr><td>Description</td><td><asp:TextBox ID="tbDescription" runat="server" /></td></tr>
            <tr><td>Discretionary data</td><td><asp:TextBox ID="tbDiscData" runat="server" /></td></tr>
            <tr><td>Batch id</td><td><asp:Label ID="LabelSelectedBatchID" runat="server" Text="0" /> Items: <asp:Label ID="LabelItemCount" runat="server" Text="0" /></td></tr>
            <tr><td></td><td><asp:Button ID="CreateBatchBtn" runat="server" Text="Create batch" OnClick="btCreateBatch_Click" /></td></tr>
        </table>
    </asp:Panel>
    <asp:Panel ID="SenderReceiverInfoPanel" runat="server">
        <h3><asp:Label ID="Label4" runat="server" Text="Sender" /> <asp:Image ID="Image4" runat="server" Visible="false" /></h3>
        <table class="box">
            <tr><td><asp:Label ID="lbMaxSenderAcc" runat="server" Text="Sender A/C" /></td><td><asp:TextBox ID="tbSenderAcc" runat="server" onchange="fetchSenderInfo();" OnTextChanged="tbSenderAcc_TextChanged" />
                <asp:Button ID="FetchSenderInfoBtn" runat="server" Text="Fetch" OnClientClick="fetchSenderInfo(); return false;" /></td></tr>
            <tr><td><asp:Label ID="lbMaxSenderName" runat="server" Text="Sender name" /></td><td><asp:TextBox ID="tbSenderName" runat="server" /></td></tr>
            <tr><td>Mobile</td><td><asp:TextBox ID="SenderMobileNumber" runat="server" /></td></tr>
            <tr><td>Payment info</td><td><asp:TextBox ID="tbPaymentInfo" runat="server" /></td></tr>
            <tr><td>Sender e-mail</td><td><asp:TextBox ID="tbSenderEmail" runat="server" /></td></tr>
        </table>
        <h3><asp:Label ID="Label2" runat="server" Text="Receiver" /> <asp:Image ID="Image3" runat="server" Visible="false" /></h3>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <table class="box">
                    <tr><td>Bank</td><td><asp:DropDownList ID="DropDownListBank" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBank_SelectedIndexChanged" /></td></tr>
                    <tr><td>Branch</td><td><asp:DropDownList ID="DropDownListBranch" runat="server" DataTextField="NameAndRt" DataValueField="RoutingNo" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBranch_SelectedIndexChanged" /></td></tr>
                    <tr><td>District</td><td><asp:Label ID="labelDist" runat="server" /></td></tr>
                    <tr><td>Transaction type</td><td><asp:DropDownList ID="ddlTransectionType" runat="server" /></td></tr>
                    <tr><td>Receiver A/C</td><td><asp:TextBox ID="tbRcvAccountNum" runat="server" /></td></tr>
                    <tr><td>Amount</td><td><asp:TextBox ID="tbAmount" runat="server" /> <asp:Label ID="labelAmountWord" runat="server" /></td></tr>
                    <tr><td>Available balance</td><td><asp:TextBox ID="lblAvailableBalance" runat="server" /></td></tr>
                    <tr><td>Receiver id</td><td><asp:TextBox ID="tbRcvId" runat="server" /></td></tr>
                    <tr><td>Receiver name</td><td><asp:TextBox ID="tbRcvName" runat="server" /></td></tr>
                    <tr><td>Receiver e-mail</td><td><asp:TextBox ID="tbReceiverEmail" runat="server" /></td></tr>
                    <tr><td></td><td><asp:Button ID="btCreateItem" runat="server" Text="Add item" OnClick="btCreateItem_Click" />
                        <asp:Panel ID="updateBtnsPanel" runat="server" Visible="false">
                            <asp:Button ID="btUpdateItem" runat="server" Text="Update item" OnClick="btnUpdateItem_Click" />
                            <asp:Button ID="btnCancelUpdateItem" runat="server" Text="Cancel update" OnClick="btnCancelUpdateItem_Click" />
                        </asp:Panel></td></tr>
                </table>
            </ContentTemplate>
        </asp:UpdatePanel>
    </asp:Panel>
    <asp:Panel ID="PanelDeleteItem" runat="server" CssClass="box" Visible="false">
        <asp:HiddenField ID="DeletedItemId" runat="server" />
        <asp:Label ID="labelDeleteItem" runat="server" />
        <asp:Button ID="ButtonDeleteItemYes" runat="server" Text="Yes" OnClick="ButtonDeleteItemYes_Click" />
        <asp:Button ID="ButtonDeleteItemNo" runat="server" Text="No" OnClick="ButtonDeleteItemNo_Click" />
    </asp:Panel>
    <asp:Panel ID="PanelEditItem" runat="server" CssClass="box" Visible="false">
        <asp:HiddenField ID="EditItemId" runat="server" />
        <asp:Label ID="labelEditItem" runat="server" />
        <asp:Button ID="ButtonEditItemYes" runat="server" Text="Yes" OnClick="ButtonEditItemYes_Click" />
        <asp:Button ID="ButtonEditItemNo" runat="server" Text="No" OnClick="ButtonEditItemNo_Click" />
    </asp:Panel>
    <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowFooter="true" DataKeyNames="DDIOutId"
        OnRowDataBound="gridviewItems_RowDataBound" OnRowCommand="gridviewItems_RowCommand" OnRowDeleting="gridviewItems_RowDeleting">
        <Columns>
            <asp:BoundField DataField="DDIOutId" HeaderText="Item id" />
            <asp:BoundField DataField="ReceiverName" HeaderText="Receiver" />
            <asp:BoundField DataField="DfiAccountNumber" HeaderText="Account" />
            <asp:BoundField DataField="RecvBankName" HeaderText="Bank" />
            <asp:BoundField DataField="RecvBranchName" HeaderText="Branch" />
            <asp:BoundField DataField="TransactionCode" HeaderText="Tx code" />
            <asp:BoundField DataField="Amount" HeaderText="Amount" DataFormatString="{0:N2}" />
            <asp:BoundField DataField="AccountFrom" HeaderText="Sender A/C" />
            <asp:BoundField DataField="PaymentInfo" HeaderText="Payment info" />
            <asp:BoundField DataField="TraceNumber" HeaderText="Trace" />
            <asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbEditItem" runat="server" Text="Edit" CommandName="EditItem" CommandArgument='<%# Eval("DDIOutId") %>' /></ItemTemplate></asp:TemplateField>
            <asp:CommandField ShowDeleteButton="true" />
        </Columns>
    </asp:GridView>
    <p>
        <asp:Button ID="ButtonCloseBatch2" runat="server" Text="Close batch" OnClick="ButtonYes_Click" />
        <asp:Button ID="ButtonCancelBatch" runat="server" Text="Cancel batch" OnClick="ButtonCancel_Click" />
    </p>
</asp:Content>
