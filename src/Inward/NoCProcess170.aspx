<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InwardPdf.aspx.cs" Inherits="EFT_Proj.Inward.NoCProcess170" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Notification of change</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager2" runat="server" EnablePartialRendering="false" />
        <div class="main">
            <asp:UpdatePanel ID="UPCheckItem" runat="server">
                <ContentTemplate>
                    <asp:HiddenField ID="edrInId" runat="server" />
                    <asp:HiddenField ID="roleTypeControl" runat="server" />
                    <h2>Notification of change</h2>
                    <table class="box">
                        <tr><td>Change code</td><td><asp:DropDownList ID="comboNoC" runat="server" DataTextField="Message" DataValueField="Code" /></td></tr>
                        <tr><td>Corrected data</td><td><asp:TextBox ID="textCorrectedData" runat="server" /></td></tr>
                    </table>
                    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
                    <p><asp:Button ID="SendNoC" runat="server" Text="Generate NOC" OnClick="ProcessEdrItem" /></p>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </form>
</body>
</html>
