<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="GetRoutingNo.aspx.cs" Inherits="EFT_Proj.Outward.GetRoutingNo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Routing number</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <div class="main">
            <h2>Routing number</h2>
            <asp:UpdatePanel ID="UpdatePanel1" runat="server">
                <ContentTemplate>
                    <table class="box">
                        <tr><td>Bank</td><td><asp:DropDownList ID="DropDownListBank" runat="server" AppendDataBoundItems="true" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBank_SelectedIndexChanged" /></td></tr>
                        <tr><td>Branch</td><td><asp:DropDownList ID="DropDownListBranch" runat="server" DataTextField="BranchName" DataValueField="RoutingNo" AutoPostBack="true" OnSelectedIndexChanged="DropDownListBranch_SelectedIndexChanged" /></td></tr>
                        <tr><td>Routing number</td><td><%= Server.HtmlEncode(DropDownListBranch.SelectedValue) %></td></tr>
                        <tr><td>District</td><td><asp:Label ID="labelDist" runat="server" /></td></tr>
                    </table>
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
        </div>
    </form>
</body>
</html>
