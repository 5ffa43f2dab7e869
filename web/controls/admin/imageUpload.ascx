<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_imageUpload" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<p><asp:Image ID="imgCurrent" runat="server" CssClass="img-responsive img-thumbnail" Visible="false" /></p>
<div class="form-group">
    <label>Image</label>
    <telerik:RadAsyncUpload ID="radImage" runat="server" OnFileUploaded="radImage_FileUploaded" />
</div>
<asp:Button ID="btnUploadImage" runat="server" CssClass="btn btn-primary" Text="Upload image" />
<asp:Label ID="lblImageResult" runat="server" CssClass="text-info" />
