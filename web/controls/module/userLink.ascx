<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_userLink" %>
<div class="form-group">
    <asp:Label ID="lblUser" runat="server" AssociatedControlID="ddUser" Text="User" />
    <asp:DropDownList ID="ddUser" runat="server" CssClass="form-control" />
</div>
<asp:Button ID="btnSaveUserLink" runat="server" CssClass="btn btn-primary" Text="Save link" OnClick="btnSaveUserLink_Click" />
<asp:Label ID="lblUserLinkResult" runat="server" CssClass="text-success" />
