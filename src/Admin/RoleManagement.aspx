<%@ Page Title="Roles" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="RoleManagement.aspx.cs" Inherits="EFT_Proj.Admin.RoleManagement" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Roles and pages</h2>
    <table class="box">
        <tr><td>Role</td><td><asp:DropDownList ID="ddlRole" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlRole_SelectedIndexChanged" /></td></tr>
        <tr><td>Role name</td><td><asp:TextBox ID="txtRoleName" runat="server" /></td></tr>
    </table>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:TreeView ID="TreeView1" runat="server" ShowCheckBoxes="All" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <p>
        <asp:Button ID="btnAdd" runat="server" Text="Save" OnClick="btnAdd_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </p>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
</asp:Content>
