<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceGrids" %>
<div class="row">
    <div class="col-sm-6">
        <div class="checkbox"><asp:CheckBox ID="chkAllowView" runat="server" Text="Allow view" /></div>
        <div class="checkbox"><asp:CheckBox ID="chkAllowEdit" runat="server" Text="Allow edit" /></div>
        <div class="checkbox"><asp:CheckBox ID="chkAllowClone" runat="server" Text="Allow clone" /></div>
        <div class="checkbox"><asp:CheckBox ID="chkAllowRemove" runat="server" Text="Allow remove" /></div>
        <div class="checkbox"><asp:CheckBox ID="chkAllowFilter" runat="server" Text="Allow filter" /></div>
        <div class="checkbox"><asp:CheckBox ID="chkShowWizardStatus" runat="server" Text="Show wizard status" /></div>
        <div class="checkbox"><asp:CheckBox ID="chkShowAggregate" runat="server" Text="Show totals" /></div>
        <div class="checkbox"><asp:CheckBox ID="chkIsTabbed" runat="server" Text="Tabbed grid" /></div>
    </div>
    <div class="col-sm-6">
        <p class="help-block">Lowest user type allowed:</p>
        <div class="form-group">
            <asp:Label ID="lblAddAccessType" runat="server" AssociatedControlID="txtAddAccessType" Text="Add" />
            <asp:TextBox ID="txtAddAccessType" runat="server" CssClass="form-control input-sm" />
        </div>
        <div class="form-group">
            <asp:Label ID="lblViewAccessType" runat="server" AssociatedControlID="txtViewAccessType" Text="View" />
            <asp:TextBox ID="txtViewAccessType" runat="server" CssClass="form-control input-sm" />
        </div>
        <div class="form-group">
            <asp:Label ID="lblEditAccessType" runat="server" AssociatedControlID="txtEditAccessType" Text="Edit" />
            <asp:TextBox ID="txtEditAccessType" runat="server" CssClass="form-control input-sm" />
        </div>
        <div class="form-group">
            <asp:Label ID="lblCloneAccessType" runat="server" AssociatedControlID="txtCloneAccessType" Text="Clone" />
            <asp:TextBox ID="txtCloneAccessType" runat="server" CssClass="form-control input-sm" />
        </div>
        <div class="form-group">
            <asp:Label ID="lblRemoveAccessType" runat="server" AssociatedControlID="txtRemoveAccessType" Text="Remove" />
            <asp:TextBox ID="txtRemoveAccessType" runat="server" CssClass="form-control input-sm" />
        </div>
    </div>
</div>
<div class="form-group">
    <asp:Label ID="lblGridEditType" runat="server" AssociatedControlID="ddGridEditType" Text="Edit type" />
    <asp:DropDownList ID="ddGridEditType" runat="server" CssClass="form-control" />
</div>
<div class="form-group">
    <asp:Label ID="lblPagingCount" runat="server" AssociatedControlID="txtPagingCount" Text="Rows per page (0 = 50)" />
    <asp:TextBox ID="txtPagingCount" runat="server" CssClass="form-control" />
</div>
<div class="form-group">
    <asp:Label ID="lblDefaultSort" runat="server" AssociatedControlID="txtDefaultSort" Text="Default sort (field name, optionally DESC)" />
    <asp:TextBox ID="txtDefaultSort" runat="server" CssClass="form-control" />
</div>
<div class="form-group">
    <label>Totals</label>
    <asp:CheckBoxList ID="cblAggregates" runat="server" RepeatLayout="Flow" CssClass="checkbox" />
</div>
<asp:Button ID="btnSaveGridOptions" runat="server" CssClass="btn btn-primary" Text="Save grid options" CausesValidation="false" OnClick="btnSaveGridOptions_Click" />
<asp:Label ID="lblGridOptionsResult" runat="server" CssClass="text-success" />
