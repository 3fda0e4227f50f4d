<%@ Page Title="Help" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Help.aspx.cs" Inherits="EFT_Proj.Help.Help" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Help</h2>
    <div class="box">
        <p><b>Outward:</b> a maker enters items (single, Excel or one-to-many), a checker approves them, then the head office creates the XML batch for BEFTN and parses the acknowledgement.</p>
        <p><b>Inward:</b> the head office loads the inward XML files; branch makers check and post items or mark returns, checkers finalise them.</p>
        <p><b>DDI:</b> direct-debit mandates are entered, authorised and processed from the DDI menu.</p>
        <p><b>Reports:</b> settlement, item and charge reports by branch, bank and date.</p>
        <p>Use Others &gt; Change Pass to change your password. For access or problems contact the IT or Clearing department.</p>
    </div>
</asp:Content>
