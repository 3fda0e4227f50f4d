<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CheckItemProcess170.aspx.cs" Inherits="EFT_Proj.Inward.CheckItemProcess170" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Inward item (maker)</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <div class="main">
            <asp:UpdatePanel ID="UPCheckItem" runat="server">
                <ContentTemplate>
                    <input type="hidden" id="cheque_id" runat="server" />
                    <input type="hidden" id="role_type" runat="server" />
                    <input type="hidden" id="bank_code" runat="server" />
                    <h2><asp:Label ID="LabelItemType" runat="server" /></h2>
                    <p><asp:Label ID="batchno" runat="server" /> <asp:Label ID="chequecount" runat="server" /><br />
                        <asp:Label ID="Label3" runat="server" Text="Trace number: " /><asp:Label ID="LabelTraceNumber" runat="server" /><br />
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
                    <table id="tableReturnEntry" runat="server" visible="false">
                        <tr><td class="summary"><b>Generated return</b>
                            <asp:GridView ID="gridviewReturnGenerated" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowHeader="false">
                                <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="Value" /></Columns>
                            </asp:GridView></td></tr>
                    </table>
                    <asp:GridView ID="gridviewMakerReturn" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowHeader="false">
                        <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="Value" /></Columns>
                    </asp:GridView>
                    <table id="tableNOC" runat="server" visible="false">
                        <tr><td class="summary"><b>Notification of change</b>
                            <asp:GridView ID="gridviewNOCGenerated" runat="server" CssClass="grid" AutoGenerateColumns="false" ShowHeader="false">
                                <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="Value" /></Columns>
                            </asp:GridView></td></tr>
                    </table>
                    <table class="box">
                        <tr><td><asp:Label ID="Label1" runat="server" Text="Return reason" /></td>
                            <td><asp:DropDownList ID="comboRejectReasons" runat="server" DataTextField="Message" DataValueField="Code" AutoPostBack="true" OnSelectedIndexChanged="ddlRejectChanged" /></td></tr>
                    </table>
                    <asp:Panel ID="PanelDod" runat="server" Visible="false" CssClass="box">
                        Date of death (dd/MM/yyyy) <asp:TextBox ID="txtDod" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDod" Format="dd/MM/yyyy" />
                    </asp:Panel>
                    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
                    <p>
                        <asp:Button ID="Accept" runat="server" Text="Accept" OnClick="ProcessEdrItem" />
                        <asp:Button ID="Return" runat="server" Text="Return" OnClick="ProcessEdrItem" />
                        <asp:Button ID="ButtonSendNOC" runat="server" Text="Send NOC" OnClientClick="window.open('/Inward/NoCProcess170.aspx?roleType=0&amp;edrId=' + document.getElementById('cheque_id').value); return false;" />
                    </p>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </form>
</body>
</html>
