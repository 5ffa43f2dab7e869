<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceLookupCategories" %>
<div class="form-group">
    <asp:Label ID="lblCategory" runat="server" AssociatedControlID="ddCategory" Text="Category" />
    <asp:DropDownList ID="ddCategory" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddCategory_SelectedIndexChanged" />
</div>
<div class="form-group form-inline">
    <asp:TextBox ID="txtCategory" runat="server" CssClass="form-control" placeholder="Category name" />
    <asp:Button ID="btnSaveCategory" runat="server" CssClass="btn btn-default" Text="Rename" CausesValidation="false" OnClick="btnSaveCategory_Click" />
    <asp:Button ID="btnAddCategory" runat="server" CssClass="btn btn-default" Text="Add category" CausesValidation="false" OnClick="btnAddCategory_Click" />
</div>
<asp:Label ID="lblCategoryResult" runat="server" CssClass="text-success" />
