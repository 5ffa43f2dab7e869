<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_attachments" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<asp:Repeater ID="rptFiles" runat="server">
    <HeaderTemplate><div class="list-group"></HeaderTemplate>
    <ItemTemplate>
        <a class="list-group-item" href='<%# FileUrl(Container.DataItem) %>' target="_blank">
            <%# Server.HtmlEncode(Convert.ToString(Eval("display"))) %>
            <small class="text-muted pull-right"><%# Eval("dateSaved", "{0:dd/MM/yyyy HH:mm}") %></small>
        </a>
    </ItemTemplate>
    <FooterTemplate></div></FooterTemplate>
</asp:Repeater>
<asp:Label ID="lblNoFiles" runat="server" CssClass="text-muted" Text="No files yet." />
<div class="form-group">
    <label>Add files</label>
    <telerik:RadAsyncUpload ID="radFiles" runat="server" OnFileUploaded="radFiles_FileUploaded" />
</div>
<asp:Button ID="btnUploadFiles" runat="server" CssClass="btn btn-primary" Text="Upload" />
