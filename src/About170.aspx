<%@ Page Title="Home" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="About170.aspx.cs" Inherits="EFT_Proj.About170" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <h2><asp:Label ID="lblHeader" runat="server" /></h2>
    <asp:RadioButtonList ID="radioDate" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="RadioDate_SelectedIndexChanged">
        <asp:ListItem Value="1" Selected="True">Today</asp:ListItem>
        <asp:ListItem Value="0">Last working day</asp:ListItem>
    </asp:RadioButtonList>
    <p>Messages in the last 7 days: <a href="/Message/ViewMessage.aspx"><asp:Label ID="lbMessage" runat="server" /></a></p>
    <asp:PlaceHolder ID="phAdminSummary" runat="server">
        <table class="grid box">
            <tr><th colspan="2"><asp:Label ID="Label1" runat="server" Text="Pending work (all branches)" /></th></tr>
            <tr><td>Pending DDI items</td><td><asp:Label ID="labelPendingDDI" runat="server" /></td></tr>
            <tr><td>Batches waiting for XML</td><td><asp:Label ID="labelPendingXml" runat="server" /></td></tr>
            <tr><td>Returns waiting to be sent</td><td><asp:Label ID="labelPendingReturn" runat="server" /></td></tr>
            <tr><td>Parsing errors</td><td><asp:Label ID="labelParsingError" runat="server" /></td></tr>
            <tr><td>Repairs</td><td><asp:Label ID="labelRepair" runat="server" /></td></tr>
        </table>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="phBranchSummary" runat="server">
        <table class="grid box">
            <tr><th colspan="2"><asp:Label ID="Label2" runat="server" Text="Pending work (branch)" /></th></tr>
            <tr><td>Outward items not sent</td><td><asp:Label ID="labelOutNotSent" runat="server" /></td></tr>
            <tr><td>Outward returns not sent</td><td><asp:Label ID="labelOutRetNotSent" runat="server" /></td></tr>
        </table>
    </asp:PlaceHolder>
    <table>
        <tr>
            <td id="Bdt1Summary" runat="server" class="summary">
                <b><asp:Label ID="LabelNetDateBdt" runat="server" /></b> &nbsp; Net: <asp:Label ID="LabelNetAmountBdt" runat="server" />
                <asp:GridView ID="gridviewItemsBdt" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="Type" HeaderText="Type" />
                        <asp:BoundField DataField="CrCount" HeaderText="Cr Items" />
                        <asp:BoundField DataField="CrAmount" HeaderText="Cr Amount" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="DrCount" HeaderText="Dr Items" />
                        <asp:BoundField DataField="DrAmount" HeaderText="Dr Amount" DataFormatString="{0:N2}" />
                    </Columns>
                </asp:GridView>
            </td>
            <td id="Bdt2Summary" runat="server" class="summary">
                <b><asp:Label ID="LabelNetDateBdt2" runat="server" /></b> &nbsp; Net: <asp:Label ID="LabelNetAmountBdt2" runat="server" />
                <asp:GridView ID="gridviewItemsBdt2" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="Type" HeaderText="Type" />
                        <asp:BoundField DataField="CrCount" HeaderText="Cr Items" />
                        <asp:BoundField DataField="CrAmount" HeaderText="Cr Amount" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="DrCount" HeaderText="Dr Items" />
                        <asp:BoundField DataField="DrAmount" HeaderText="Dr Amount" DataFormatString="{0:N2}" />
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
        <tr>
            <td id="UsdSummary" runat="server" class="summary">
                <b><asp:Label ID="LabelNetDateUsd" runat="server" /></b> &nbsp; Net: <asp:Label ID="LabelNetAmountUsd" runat="server" />
                <asp:GridView ID="gridviewItemsUsd" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="Type" HeaderText="Type" />
                        <asp:BoundField DataField="CrCount" HeaderText="Cr Items" />
                        <asp:BoundField DataField="CrAmount" HeaderText="Cr Amount" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="DrCount" HeaderText="Dr Items" />
                        <asp:BoundField DataField="DrAmount" HeaderText="Dr Amount" DataFormatString="{0:N2}" />
                    </Columns>
                </asp:GridView>
            </td>
            <td id="GbpSummary" runat="server" class="summary">
                <b><asp:Label ID="dateGbp" runat="server" /></b> &nbsp; Net: <asp:Label ID="netGbp" runat="server" />
                <asp:GridView ID="gridviewgbp" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="Type" HeaderText="Type" />
                        <asp:BoundField DataField="CrCount" HeaderText="Cr Items" />
                        <asp:BoundField DataField="CrAmount" HeaderText="Cr Amount" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="DrCount" HeaderText="Dr Items" />
                        <asp:BoundField DataField="DrAmount" HeaderText="Dr Amount" DataFormatString="{0:N2}" />
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
        <tr>
            <td id="EurSummary" runat="server" class="summary">
                <b><asp:Label ID="dateEur" runat="server" /></b> &nbsp; Net: <asp:Label ID="netEur" runat="server" />
                <asp:GridView ID="gridviewEur" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="Type" HeaderText="Type" />
                        <asp:BoundField DataField="CrCount" HeaderText="Cr Items" />
                        <asp:BoundField DataField="CrAmount" HeaderText="Cr Amount" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="DrCount" HeaderText="Dr Items" />
                        <asp:BoundField DataField="DrAmount" HeaderText="Dr Amount" DataFormatString="{0:N2}" />
                    </Columns>
                </asp:GridView>
            </td>
            <td id="JpySummary" runat="server" class="summary">
                <b><asp:Label ID="dateJpy" runat="server" /></b> &nbsp; Net: <asp:Label ID="netJpy" runat="server" />
                <asp:GridView ID="gridviewJpy" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="Type" HeaderText="Type" />
                        <asp:BoundField DataField="CrCount" HeaderText="Cr Items" />
                        <asp:BoundField DataField="CrAmount" HeaderText="Cr Amount" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="DrCount" HeaderText="Dr Items" />
                        <asp:BoundField DataField="DrAmount" HeaderText="Dr Amount" DataFormatString="{0:N2}" />
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
        <tr>
            <td id="CadSummary" runat="server" class="summary">
                <b><asp:Label ID="dateCad" runat="server" /></b> &nbsp; Net: <asp:Label ID="netCad" runat="server" />
                <asp:GridView ID="gridviewCad" runat="server" CssClass="grid" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="Type" HeaderText="Type" />
                        <asp:BoundField DataField="CrCount" HeaderText="Cr Items" />
                        <asp:BoundField DataField="CrAmount" HeaderText="Cr Amount" DataFormatString="{0:N2}" />
                        <asp:BoundField DataField="DrCount" HeaderText="Dr Items" />
                        <asp:BoundField DataField="DrAmount" HeaderText="Dr Amount" DataFormatString="{0:N2}" />
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
    </table>
</asp:Content>
