<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShowLog.aspx.cs" Inherits="EFT_Proj.Outward.ShowLog" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Batch log</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="main">
            <h2><asp:Label ID="Label1" runat="server" /></h2>
            <asp:GridView ID="gridviewItems" runat="server" CssClass="grid" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="ActionTime" HeaderText="Time" DataFormatString="{0:dd/MM/yyyy HH:mm:ss}" />
                    <asp:BoundField DataField="UserName" HeaderText="User" />
                    <asp:BoundField DataField="TypeStr" HeaderText="Type" />
                    <asp:BoundField DataField="Details" HeaderText="Details" />
                </Columns>
            </asp:GridView>
        </div>
    </form>
</body>
</html>
