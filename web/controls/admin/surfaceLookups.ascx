<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceLookups" %>
<div class="form-group">
    <asp:Label ID="lblCategory" runat="server" AssociatedControlID="ddCategory" Text="Category" />
    <asp:DropDownList ID="ddCategory" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddCategory_SelectedIndexChanged" />
</div>
<table class="table table-condensed">
    <thead>
        <tr><th>Value</th><th>Code</th><th>Active</th></tr>
    </thead>
    <tbody>
        <asp:Repeater ID="rptLookups" runat="server">
            <ItemTemplate>
                <tr>
                    <td>
                        <asp:HiddenField ID="hfLookupId" runat="server" Value='<%# Eval("recId") %>' />
                        <asp:TextBox ID="txtDisplay" runat="server" CssClass="form-control input-sm" Text='<%# Eval("display") %>' />
                    </td>
                    <td><asp:TextBox ID="txtCustomCode" runat="server" CssClass="form-control input-sm" Text='<%# Eval("customCode") %>' /></td>
                    <td><asp:CheckBox ID="chkActive" runat="server" Checked='<%# (bool)Eval("isActive") %>' /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr>
            <td><asp:TextBox ID="txtNewDisplay" runat="server" CssClass="form-control input-sm" placeholder="New value" /></td>
            <td><asp:TextBox ID="txtNewCustomCode" runat="server" CssClass="form-control input-sm" placeholder="Code" /></td>
            <td><asp:Button ID="btnAddLookup" runat="server" CssClass="btn btn-default btn-sm" Text="Add" CausesValidation="false" OnClick="btnAddLookup_Click" /></td>
        </tr>
    </tbody>
</table>
<asp:Button ID="btnSaveLookups" runat="server" CssClass="btn btn-primary" Text="Save values" CausesValidation="false" OnClick="btnSaveLookups_Click" />
<asp:Label ID="lblLookupResult" runat="server" CssClass="text-success" />
