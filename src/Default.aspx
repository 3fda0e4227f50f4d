<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="_Default.aspx.cs" Inherits="EFT_Proj._Default" %>
<!DOCTYPE html>
<html>
<head><title>BEFTN EFT</title></head>
<body><a href="/Login.aspx">Sign in</a></body>
</html>
