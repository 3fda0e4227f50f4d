<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ViewNOCProcess.aspx.cs" Inherits="EFT_Proj.Outward.ViewNOCProcess" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>NOC details</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <div class="main">
            <asp:UpdatePanel ID="UPCheckItem" runat="server">
                <ContentTemplate>
                    <input type="hidden" id="cheque_id" runat="server" />
                    <h2><asp:Label ID="LabelItemType" runat="server" /></h2>
                    <p><asp:Label ID="Label3" runat="server" Text="Trace number: " /><asp:Label ID="LabelTraceNumber" runat="server" /><br />
                        <asp:Label ID="Label4" runat="server" Text="Original trace number: " /><asp:Label ID="LabelOriginalTraceNumber" runat="server" /></p>
                    <table>
                        <tr>
                            <td class="summary"><b>Receiver</b>
                                <asp:GridView ID="gridviewReceiver" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowHeader="false">
                                    <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="Value" /></Columns>
                                </asp:GridView></td>
                            <td class="summary"><b>Originator</b>
                                <asp:GridView ID="gridviewOriginator" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowHeader="false">
                                    <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="Value" /></Columns>
                                </asp:GridView></td>
                        </tr>
                    </table>
                    <table id="tableNOC" runat="server">
                        <tr><td class="summary"><b>Notification of change</b>
                            <asp:GridView ID="gridviewNOCGenerated" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowHeader="false">
                                <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="Value" /></Columns>
                            </asp:GridView></td></tr>
                    </table>
                    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </form>
</body>
</html>
