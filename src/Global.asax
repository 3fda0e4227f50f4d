<%@ Application Codebehind="Global.asax.cs" Inherits="EFT_Proj.Global" Language="C#" %>
