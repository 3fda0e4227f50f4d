<%@ Page Title="Action Log" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ActionLogPage.aspx.cs" Inherits="EFT_Proj.Admin.ActionLogPage" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Action log</h2>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <table class="box">
                <tr><td>From (dd/MM/yyyy)</td><td><asp:TextBox ID="tbFromDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                    <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbFromDate" Format="dd/MM/yyyy" /></td></tr>
                <tr><td>To (dd/MM/yyyy)</td><td><asp:TextBox ID="tbToDate" runat="server" /> <asp:Image ID="Image2" runat="server" Visible="false" />
                    <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="tbToDate" Format="dd/MM/yyyy" /></td></tr>
                <tr><td>Branch</td><td><asp:DropDownList ID="ddlBranch" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" /></td></tr>
                <tr><td>User</td><td><asp:DropDownList ID="ddlUser" runat="server" AppendDataBoundItems="true" /></td></tr>
                <tr><td>Type</td><td><asp:DropDownList ID="ddlType" runat="server" AppendDataBoundItems="true" /></td></tr>
                <tr><td></td><td><asp:Button ID="btnGenReport" runat="server" Text="Show" OnClick="btnGenReport_Click" /></td></tr>
            </table>
            <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
            <asp:Panel ID="panel" runat="server"><asp:Label ID="label" runat="server" /></asp:Panel>
            <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="ActionTime" HeaderText="Time" DataFormatString="{0:dd/MM/yyyy HH:mm:ss}" />
                    <asp:BoundField DataField="UserName" HeaderText="User" />
                    <asp:BoundField DataField="Type" HeaderText="Type" />
                    <asp:BoundField DataField="Details" HeaderText="Details" />
                </Columns>
            </asp:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
