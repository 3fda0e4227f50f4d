<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CheckIRItemProcess170.aspx.cs" Inherits="EFT_Proj.Inward.CheckIRItemProcess170" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Inward return item</title>
    <link href="/Content/site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <div class="main">
            <asp:UpdatePanel ID="UPCheckItem" runat="server">
                <ContentTemplate>
                    <input type="hidden" id="cheque_id" runat="server" />
                    <p><asp:Label ID="batchno" runat="server" /> <asp:Label ID="chequecount" runat="server" /></p>
                    <h2><asp:Label ID="LabelItemType" runat="server" /></h2>
                    <p><asp:Label ID="Label3" runat="server" Text="Trace number: " /><asp:Label ID="LabelTraceNumber" runat="server" /><br />
                        <asp:Label ID="Label4" runat="server" Text="Original trace number: " /><asp:Label ID="LabelOriginalTraceNumber" runat="server" /><br />
                        <asp:Label ID="Label5" runat="server" Text="CBS transaction id: " /><asp:Label ID="LabelT24TxID" runat="server" /></p>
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
                    <table class="box">
                        <tr><td>Advice no</td><td><asp:TextBox ID="tbAdviceNo" runat="server" /></td></tr>
                    </table>
                    <div id="ReturnReasonDD" runat="server" class="box">
                        <asp:Label ID="Label1" runat="server" Text="Dishonour reason " />
                        <asp:DropDownList ID="comboRejectReasons" runat="server" DataTextField="Message" DataValueField="Code" AutoPostBack="true" OnSelectedIndexChanged="comboRejectReasons_OnSelectedIndexChanged" />
                        <div id="FieldErrors" runat="server" Visible="false">
                            Field errors:
                            <asp:CheckBox ID="CheckBox1" runat="server" Text="01 Incorrect DFI account number" />
                            <asp:CheckBox ID="CheckBox2" runat="server" Text="02 Incorrect original entry trace number" />
                            <asp:CheckBox ID="CheckBox3" runat="server" Text="03 Incorrect amount" />
                            <asp:CheckBox ID="CheckBox4" runat="server" Text="04 Incorrect individual identification number" />
                            <asp:CheckBox ID="CheckBox5" runat="server" Text="05 Incorrect transaction code" />
                            <asp:CheckBox ID="CheckBox6" runat="server" Text="06 Incorrect company identification number" />
                            <asp:CheckBox ID="CheckBox7" runat="server" Text="07" />
                        </div>
                    </div>
                    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
                    <p>
                        <asp:Button ID="ProcessCBS" runat="server" Text="Refund sender in CBS" Visible="false" OnClick="ProcessCBS_Click" />
                        <asp:Button ID="Return" runat="server" Text="Dishonour return" OnClick="ProcessEdrItem" />
                    </p>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </form>
</body>
</html>
