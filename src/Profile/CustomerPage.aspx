<%@ Page Title="Customer Profiles" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="CustomerPage.aspx.cs" Inherits="EFT_Proj.Profile.CustomerPage" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Customer profiles</h2>
    <div class="box">
        Branch <asp:DropDownList ID="DropDownListBranch" runat="server" AppendDataBoundItems="true" />
        Id <asp:TextBox ID="TextBoxFindID" runat="server" />
        Name <asp:TextBox ID="TextBoxFindName" runat="server" />
        <asp:Button ID="ButtonGetUser" runat="server" Text="Find" OnClick="ButtonGetUser_Click" />
    </div>
    <table class="box">
        <tr><td>Id</td><td><asp:Label ID="LabelID" runat="server" /></td></tr>
        <tr><td>Name</td><td><asp:TextBox ID="TextBoxName" runat="server" /></td></tr>
        <tr><td>Send limit</td><td><asp:TextBox ID="TextBoxLimit" runat="server" /></td></tr>
        <tr><td>Contact</td><td><asp:TextBox ID="TextBoxContact" runat="server" /></td></tr>
        <tr><td>Address</td><td><asp:TextBox ID="TextBoxAddress" runat="server" /></td></tr>
    </table>
    <p>
        <asp:Button ID="btnAddUser" runat="server" Text="Save" OnClick="btnAddUser_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </p>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
    <asp:GridView ID="gridviewActive" runat="server" CssClass="grid" AutoGenerateColumns="false" OnSelectedIndexChanging="gridviewActive_SelectedIndexChanging">
        <Columns>
            <asp:CommandField ShowSelectButton="true" />
            <asp:TemplateField HeaderText="Id"><ItemTemplate><asp:HiddenField ID="hdCustomerId" runat="server" Value='<%# Eval("Customer_Id") %>' /><%# Eval("Customer_Id") %></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="Name" HeaderText="Name" />
            <asp:BoundField DataField="Limit_Send" HeaderText="Send limit" />
            <asp:BoundField DataField="Contact" HeaderText="Contact" />
            <asp:BoundField DataField="Address" HeaderText="Address" />
        </Columns>
    </asp:GridView>
</asp:Content>
