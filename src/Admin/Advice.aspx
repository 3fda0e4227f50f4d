<%@ Page Title="Branch Advice" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Advice.aspx.cs" Inherits="EFT_Proj.Admin.Advice" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Branch advice</h2>
    <div class="box">
        Date (dd/MM/yyyy) <asp:TextBox ID="tbFromDate" runat="server" />
        <asp:Button ID="btnGenReport" runat="server" Text="Advice PDF" OnClick="btnGenReport_Click" />
    </div>
    <asp:Label ID="label" runat="server" CssClass="error" />
    <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="gridviewItems_RowDataBound">
        <Columns>
            <asp:BoundField DataField="NameStr" HeaderText="Branch" />
            <asp:BoundField DataField="Code" HeaderText="Code" />
            <asp:BoundField DataField="NetAmount" HeaderText="Net amount" DataFormatString="{0:N2}" />
        </Columns>
    </asp:GridView>
</asp:Content>
