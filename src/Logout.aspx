<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Logout.aspx.cs" Inherits="EFT_Proj.Logout" %>
<!DOCTYPE html>
<html>
<head><title>Logout</title></head>
<body>
    <form id="form1" runat="server"><a href="/Login.aspx">Sign in</a></form>
</body>
</html>
