<%@ Page Title="View Messages" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ViewMessage.aspx.cs" Inherits="EFT_Proj.Message.ViewMessage" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Messages</h2>
    <div id="divAdminSearch" runat="server" class="box">
        From <asp:TextBox ID="tbStartDate" runat="server" /> <asp:Image ID="imStartDate" runat="server" Visible="false" />
        <ajaxToolkit:CalendarExtender ID="clStartDate" runat="server" TargetControlID="tbStartDate" Format="dd/MM/yyyy" />
        To <asp:TextBox ID="tbEndDate" runat="server" /> <asp:Image ID="imEndDate" runat="server" Visible="false" />
        <ajaxToolkit:CalendarExtender ID="clEndDate" runat="server" TargetControlID="tbEndDate" Format="dd/MM/yyyy" />
        <span id="dvBranchList" runat="server" visible="false">Branch <asp:DropDownList ID="ddlbranchlist" runat="server" /></span>
        <asp:Button ID="btShow" runat="server" Text="Show" OnClick="btShow_Click" />
    </div>
    <asp:Label ID="lbMessageInfo" runat="server" />
    <div id="divbatch" runat="server">
        <asp:GridView ID="gvbatch" runat="server" CssClass="grid" AutoGenerateColumns="false" OnRowDataBound="gvbatch_RowDataBound">
            <Columns>
                <asp:BoundField DataField="CreationDate" HeaderText="Valid until" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="Subject" HeaderText="Subject" />
                <asp:BoundField DataField="Message" HeaderText="Message" />
                <asp:TemplateField HeaderText="Save"><ItemTemplate><asp:HyperLink ID="hpSaveMessage" runat="server" Text="save" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
    <div id="divnobatch" runat="server"><asp:Label ID="bnotfound" runat="server" /></div>
</asp:Content>
