<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ProcessFinalizedBatch.aspx.cs" Inherits="EFT_Proj.Outward.ProcessFinalizedBatch" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Batch acknowledgement</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <div class="main">
            <asp:UpdatePanel ID="UPCheckItem" runat="server">
                <ContentTemplate>
                    <asp:HiddenField ID="hfBatchId" runat="server" />
                    <h2><asp:Label ID="batchno" runat="server" Text="Batch " /><asp:Label ID="labelBatchNo" runat="server" /></h2>
                    <table class="box">
                        <tr><td>File</td><td><asp:Label ID="labelFilename" runat="server" /></td></tr>
                        <tr><td>Type</td><td><asp:Label ID="labelSecc" runat="server" /></td></tr>
                        <tr><td>Operation date</td><td><asp:Label ID="labelOperationDate" runat="server" /></td></tr>
                        <tr><td>User</td><td><asp:Label ID="labelUsername" runat="server" /></td></tr>
                        <tr><td>Date (dd/MM/yyyy)</td><td><asp:TextBox ID="tbsettDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                            <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="tbsettDate" Format="dd/MM/yyyy" /></td></tr>
                    </table>
                    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
                    <h3>Acknowledgement</h3>
                    <p><asp:Label ID="ack" runat="server" /></p>
                    <p><asp:Button ID="buttonRemake" runat="server" Text="Send batch to remake" OnClick="buttonRemake_Click" /></p>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </form>
</body>
</html>
