<%@ Page Title="GL Accounts" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ManageGlAccount.aspx.cs" Inherits="EFT_Proj.Admin.ManageGlAccount" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>GL accounts</h2>
    <asp:HiddenField ID="hfLastSearchedBranchRt" runat="server" />
    <asp:HiddenField ID="hfLastSearchedCurrency" runat="server" />
    <table class="box">
        <tr><td>Branch</td><td><asp:DropDownList ID="DropDownListBranch" runat="server" DataTextField="BranchName" DataValueField="RoutingNo" /></td></tr>
        <tr><td>Currency</td><td><asp:DropDownList ID="DropDownListCurrency" runat="server" /></td></tr>
        <tr><td>Transaction type</td><td><asp:DropDownList ID="DropDownListTnxType" runat="server" /></td></tr>
        <tr><td>Account number</td><td><asp:TextBox ID="txtAccNum" runat="server" /></td></tr>
        <tr><td>Company id</td><td><asp:TextBox ID="txtCompanyId" runat="server" /></td></tr>
    </table>
    <p>
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnEdit" runat="server" Text="Save" OnClick="btnEdit_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </p>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <div class="box">
        Branch <asp:DropDownList ID="DropDownListBranchSearch" runat="server" DataTextField="BranchName" DataValueField="RoutingNo" />
        Currency <asp:DropDownList ID="DropDownListCurrencySearch" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="SearchAccount_clicked" />
    </div>
    <asp:GridView ID="gvGlAccountList" runat="server" CssClass="grid" AutoGenerateColumns="false" OnSelectedIndexChanging="gvPageList_SelectedIndexChanging"
        OnRowDeleting="gvGlAccountList_RowDeleting" OnRowDataBound="gvGlAccountList_RowDataBound">
        <Columns>
            <asp:CommandField ShowSelectButton="true" />
            <asp:CommandField ShowDeleteButton="true" />
            <asp:TemplateField HeaderText="Branch">
                <ItemTemplate>
                    <asp:HiddenField ID="hdBranchRt" runat="server" Value='<%# Eval("RoutingNumber") %>' />
                    <asp:HiddenField ID="hdCurrencyCode" runat="server" Value='<%# Eval("CurrencyCode") %>' />
                    <asp:HiddenField ID="hdTnxType" runat="server" Value='<%# Eval("GlAccountType") %>' />
                    <%# Eval("RoutingNumber") %>
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="CurrencyCodeStr" HeaderText="Currency" />
            <asp:BoundField DataField="GlAccountTypeStr" HeaderText="Type" />
            <asp:BoundField DataField="GlAccountNumber" HeaderText="Account number" />
            <asp:BoundField DataField="CompanyId" HeaderText="Company id" />
        </Columns>
    </asp:GridView>
</asp:Content>
