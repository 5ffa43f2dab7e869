<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_surfacenotes" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<asp:Repeater ID="rptNotes" runat="server">
    <ItemTemplate>
        <div class="panel panel-success">
            <div class="panel-heading"><%# Server.HtmlEncode(Convert.ToString(Eval("title"))) %></div>
            <%-- The caption is the editor's HTML, shown without what could run script. --%>
            <div class="panel-body"><%# new Ganss.Xss.HtmlSanitizer().Sanitize(Convert.ToString(Eval("caption"))) %></div>
        </div>
    </ItemTemplate>
</asp:Repeater>
<asp:Label ID="lblNoNotes" runat="server" CssClass="text-muted" Text="No notes yet." />
<div class="form-group">
    <label>New note</label>
    <telerik:RadEditor ID="radNote" runat="server" CssClass="form-control" Height="200px" />
</div>
<asp:Button ID="btnSaveNote" runat="server" CssClass="btn btn-primary" Text="Save note" OnClick="btnSaveNote_Click" />
