<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="EFT_Proj.Login" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>BEFTN EFT - Sign in</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="login">
            <h1><asp:Label ID="labelBankName" runat="server" /></h1>
            <p>BEFTN Electronic Funds Transfer</p>
            <div class="box">
                <asp:Login ID="LoginUser" runat="server" OnAuthenticate="LoginUser_Authenticate" TitleText="Sign in" DisplayRememberMe="false" FailureTextStyle-CssClass="error" />
                <asp:Label ID="LabelMessage" runat="server" CssClass="error" />
            </div>
            <div class="box">
                <asp:Panel ID="NotHead" runat="server"><b>Notice</b><br /></asp:Panel>
                <asp:Label ID="Notice" runat="server" />
            </div>
        </div>
    </form>
</body>
</html>
