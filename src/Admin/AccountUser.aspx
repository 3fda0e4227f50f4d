<%@ Page Title="Account Names" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="AccountUser.aspx.cs" Inherits="EFT_Proj.Admin.AccountUser" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Account names</h2>
    <div class="box">
        Account numbers and names (.xls: account number, name)<br />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btParseFile" runat="server" Text="Upload" OnClick="btParseFile_Click" />
    </div>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
</asp:Content>
