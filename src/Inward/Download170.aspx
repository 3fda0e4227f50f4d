<%@ Page Title="Download Inward" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Download170.aspx.cs" Inherits="EFT_Proj.Inward.Download170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Download inward</h2>
    <asp:UpdatePanel ID="downloadICE" runat="server">
        <ContentTemplate>
            <table class="box">
                <tr><td>Files to show</td><td><asp:TextBox ID="TextBoxFileCount" runat="server" Text="10" /></td></tr>
                <tr><td>Block duplicate trace numbers</td><td><asp:CheckBox ID="CheckBoxBlockDuplicateTrace" runat="server" Checked="true" /></td></tr>
                <tr><td></td><td><asp:Button ID="ButtonNewFile" runat="server" Text="Show new files" OnClick="ButtonNewFile_Click" />
                    <asp:Button ID="ButtonParseFiles" runat="server" Text="Load listed files" OnClick="ButtonParseFiles_Click" /></td></tr>
            </table>
            <asp:UpdateProgress ID="updateProgress" runat="server" AssociatedUpdatePanelID="downloadICE"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
            <p><asp:Label ID="labelFileList" runat="server" /></p>
            <asp:GridView ID="gridviewFileList" runat="server" CssClass="grid" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="Name" HeaderText="File" />
                    <asp:BoundField DataField="Length" HeaderText="Size (bytes)" />
                    <asp:BoundField DataField="LastWriteTime" HeaderText="Modified" DataFormatString="{0:dd/MM/yyyy HH:mm:ss}" />
                </Columns>
            </asp:GridView>
            <h3>Load result</h3>
            <asp:GridView ID="gvLoadResult" runat="server" CssClass="grid" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="fileName" HeaderText="File" />
                    <asp:BoundField DataField="info" HeaderText="Result" HtmlEncode="false" />
                </Columns>
            </asp:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
