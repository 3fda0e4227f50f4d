<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="secret.aspx.cs" Inherits="EFT_Proj.Admin.secret" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Login Stop</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="login">
            <h2>Login Stop</h2>
            <div class="box">
                Message shown on the login page<br />
                <asp:TextBox ID="TextBoxMesage" runat="server" TextMode="MultiLine" Rows="3" Columns="40" /><br />
                <asp:Button ID="btnStartStop" runat="server" OnClick="btnStartStop_Click" />
            </div>
            <div class="box">
                <asp:TextBox ID="TextBox2" runat="server" />
                <asp:LinkButton ID="LinkButton1" runat="server" Text="Run" OnClick="LinkButton1_Click" />
            </div>
            <p><a href="/About170.aspx">Home</a></p>
        </div>
    </form>
</body>
</html>
