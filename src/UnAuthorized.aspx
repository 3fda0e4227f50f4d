<%@ Page Title="Unauthorized" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="UnAuthorized.aspx.cs" Inherits="EFT_Proj.UnAuthorized" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Access denied</h2>
    <p class="error"><asp:Label ID="message" runat="server" /></p>
    <p><a href="/About170.aspx">Home</a></p>
</asp:Content>
