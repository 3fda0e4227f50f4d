<%@ Page Title="Repair Batch" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Repair.aspx.cs" Inherits="EFT_Proj.Outward.Repair" %>
<asp:Content ID="MainBody" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
    <h2>Repair outward batch</h2>
    <div class="box">
        Batch id <asp:TextBox ID="TextBatchIdFind" runat="server" />
        Batch number <asp:TextBox ID="TextBatchNoFind" runat="server" />
        <asp:Button ID="ButtonFind" runat="server" Text="Find" OnClick="ButtonFind_Click" />
    </div>
    <table class="box">
        <tr><td>Batch id</td><td><asp:Label ID="LabelBatchId" runat="server" /></td><td></td></tr>
        <tr><td>Batch number</td><td><asp:Label ID="LabelBatchNo" runat="server" /></td><td></td></tr>
        <tr><td>Items</td><td><asp:Label ID="LabelCount" runat="server" /></td><td></td></tr>
        <tr><td>Status</td><td><asp:Label ID="LabelStatus" runat="server" /></td>
            <td><asp:DropDownList ID="ddlStatus" runat="server" /> <asp:Button ID="ButtonChangeStatus" runat="server" Text="Change status" OnClick="ButtonChangeStatus_Click" /></td></tr>
        <tr><td>Locked</td><td><asp:Label ID="LabelLocked" runat="server" /></td>
            <td><asp:Button ID="ButtonUnlock" runat="server" Text="Unlock" OnClick="ButtonUnlock_Click" /></td></tr>
        <tr><td>Effective entry date</td><td><asp:Label ID="LabelEffectiveDate" runat="server" /></td>
            <td><asp:TextBox ID="TextEffDate" runat="server" /> <asp:Image ID="Image1" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="TextEffDate" Format="dd/MM/yyyy" />
                <asp:Button ID="ButtonEffDate" runat="server" Text="Change effective date" OnClick="ButtonEffDate_Click" /></td></tr>
        <tr><td>Settlement date</td><td><asp:Label ID="LabelSettDate" runat="server" /></td>
            <td><asp:TextBox ID="TextSettDate" runat="server" /> <asp:Image ID="Image2" runat="server" Visible="false" />
                <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="TextSettDate" Format="dd/MM/yyyy" />
                <asp:Button ID="ButtonSettDate" runat="server" Text="Change settlement date" OnClick="ButtonSettDate_Click" /></td></tr>
        <tr><td>File name</td><td><asp:Label ID="LabelFileName" runat="server" /></td>
            <td><asp:Button ID="ButtonSettDate0" runat="server" Text="Remove file name" OnClick="ButtonRemoveFileName_Click" /></td></tr>
        <tr><td></td><td></td><td><asp:Button ID="ButtonDelete" runat="server" Text="Delete batch" OnClick="ButtonDelete_Click" /></td></tr>
    </table>
    <h3>Locked batches</h3>
    <asp:GridView ID="gridviewOpenBatches" runat="server" CssClass="grid" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="Unlock"><ItemTemplate><asp:HiddenField ID="hdBatchID" runat="server" Value='<%# Eval("BatchOutId") %>' /><asp:LinkButton ID="LinkButtonUnlock" runat="server" Text="Unlock" OnClick="UnlockBatch" /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="BatchOutId" HeaderText="Batch id" />
            <asp:BoundField DataField="BatchNumberOut" HeaderText="Batch number" />
            <asp:BoundField DataField="BranchName" HeaderText="Branch" />
            <asp:BoundField DataField="CompanyName" HeaderText="Company" />
            <asp:BoundField DataField="UserName" HeaderText="Locked by" />
            <asp:BoundField DataField="StatusStr" HeaderText="Status" />
            <asp:BoundField DataField="EffectiveEntryDate" HeaderText="Effective date" DataFormatString="{0:dd/MM/yyyy}" />
        </Columns>
    </asp:GridView>
    <asp:Panel ID="PanelError" runat="server" CssClass="error"><asp:Label ID="labelError" runat="server" /></asp:Panel>
</asp:Content>
