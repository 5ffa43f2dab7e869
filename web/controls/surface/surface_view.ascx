<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_surface_view" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<%@ Register Src="~/controls/module/userLink.ascx" TagPrefix="uc" TagName="userLink" %>
<%@ Register Src="~/controls/module/surfacenotes.ascx" TagPrefix="uc" TagName="surfacenotes" %>
<%@ Register Src="~/controls/admin/attachments.ascx" TagPrefix="uc" TagName="attachments" %>
<%@ Register Src="~/controls/admin/imageUpload.ascx" TagPrefix="uc" TagName="imageUpload" %>
<%-- The controls here are the fields src/surface_view.ascx.cs declares. The view's code has no event
     handlers; Back and Close return to the grid in the browser. --%>
<div class="panel panel-default">
    <div class="panel-heading clearfix">
        <asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <div class="btn-group pull-right">
                    <asp:LinkButton ID="btnNew" runat="server" CssClass="btn btn-primary btn-sm" Visible="false">New</asp:LinkButton>
                    <asp:LinkButton ID="btnEdit" runat="server" CssClass="btn btn-default btn-sm" Visible="false">Edit</asp:LinkButton>
                    <asp:LinkButton ID="lnkCompareView" runat="server" CssClass="btn btn-default btn-sm" Visible="false">Compare</asp:LinkButton>
                    <asp:LinkButton ID="lnkGridView" runat="server" CssClass="btn btn-default btn-sm" Visible="false">Grid</asp:LinkButton>
                    <asp:LinkButton ID="lnkRefresh" runat="server" CssClass="btn btn-default btn-sm" Visible="false">Refresh</asp:LinkButton>
                    <asp:LinkButton ID="lnkBack" runat="server" CssClass="btn btn-default btn-sm" OnClientClick="window.location.href = window.location.pathname; return false;">Back</asp:LinkButton>
                </div>
                <h3 class="panel-title">
                    <asp:Label ID="lblPanelHeading" runat="server" />
                    <small><asp:Label ID="lblSurfaceName" runat="server" /></small>
                </h3>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
    <div class="panel-body">
        <asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:Panel ID="pnlSurfaceView" runat="server"></asp:Panel>
                <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false"></asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
    <div class="panel-footer text-right">
        <asp:Button ID="btnCancelView" runat="server" CssClass="btn btn-default" Text="Close" CausesValidation="false" OnClientClick="window.location.href = window.location.pathname; return false;" />
    </div>
</div>

<div class="modal fade" id="modAddFile<%= SurfaceApp == null ? "" : SurfaceApp.name %>" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <div class="modal-header">
                        <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                        <h4 class="modal-title">Add files</h4>
                    </div>
                    <div class="modal-body">
                        <asp:HiddenField ID="hfFieldNameFile" runat="server" />
                        <asp:Panel ID="pnlFiles" runat="server">
                            <telerik:RadAsyncUpload ID="radUpload" runat="server" />
                            <telerik:RadProgressManager ID="radProgress" runat="server" />
                        </asp:Panel>
                    </div>
                    <div class="modal-footer">
                        <asp:Button ID="btnCloseFileModal" runat="server" CssClass="btn btn-default" Text="Close" CausesValidation="false" />
                    </div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<div class="modal fade" id="modAddNote<%= SurfaceApp == null ? "" : SurfaceApp.name %>" tabindex="-1" role="dialog">
    <div class="modal-dialog modal-lg" role="document">
        <div class="modal-content">
            <asp:UpdatePanel ID="upAddNote" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <div class="modal-header">
                        <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                        <h4 class="modal-title">Add a note</h4>
                    </div>
                    <div class="modal-body">
                        <asp:HiddenField ID="hfFieldNameNote" runat="server" />
                        <asp:Panel ID="pnlNotes" runat="server">
                            <div id="divNoteCustom" runat="server" class="form-group" visible="false">
                                <asp:Label ID="lblNoteTypeCustom" runat="server" AssociatedControlID="ddNoteCustom" />
                                <asp:DropDownList ID="ddNoteCustom" runat="server" CssClass="form-control" />
                            </div>
                            <div class="form-group">
                                <telerik:RadEditor ID="radNewNote" runat="server" />
                            </div>
                            <div class="form-group">
                                <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" />
                                <telerik:RadProgressManager ID="radProgressNotes" runat="server" />
                            </div>
                        </asp:Panel>
                    </div>
                    <div class="modal-footer">
                        <asp:Button ID="btnCancelNote" runat="server" CssClass="btn btn-default" Text="Cancel" CausesValidation="false" />
                        <asp:Button ID="btnSaveNote" runat="server" CssClass="btn btn-primary" Text="Save note" />
                    </div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<div class="modal fade" id="modUserLinks<%= SurfaceApp == null ? "" : SurfaceApp.name %>" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <div class="modal-header">
                <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                <h4 class="modal-title">Linked user</h4>
            </div>
            <asp:UpdatePanel ID="upUserLink" runat="server">
                <ContentTemplate>
                    <div class="modal-body"><uc:userLink ID="userLink" runat="server" /></div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<div class="modal fade" id="modNotes<%= SurfaceApp == null ? "" : SurfaceApp.name %>" tabindex="-1" role="dialog">
    <div class="modal-dialog modal-lg" role="document">
        <div class="modal-content">
            <div class="modal-header">
                <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                <h4 class="modal-title">Notes</h4>
            </div>
            <asp:UpdatePanel ID="upNotes" runat="server">
                <ContentTemplate>
                    <div class="modal-body"><uc:surfacenotes ID="notes" runat="server" /></div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<div class="modal fade" id="modFiles<%= SurfaceApp == null ? "" : SurfaceApp.name %>" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <div class="modal-header">
                <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                <h4 class="modal-title">Files</h4>
            </div>
            <asp:UpdatePanel ID="upFiles" runat="server">
                <ContentTemplate>
                    <div class="modal-body"><uc:attachments ID="files" runat="server" /></div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<div class="modal fade" id="modImageUpload" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <div class="modal-header">
                <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                <h4 class="modal-title">Image</h4>
            </div>
            <asp:UpdatePanel ID="upImageUpload" runat="server">
                <ContentTemplate>
                    <div class="modal-body"><uc:imageUpload ID="imageUpload" runat="server" /></div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <div class="modal fade" id="modBulkUpdate" tabindex="-1" role="dialog">
            <div class="modal-dialog" role="document">
                <div class="modal-content">
                    <div class="modal-header">
                        <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                        <h4 class="modal-title">Bulk update</h4>
                    </div>
                    <div class="modal-body">
                        <asp:ValidationSummary ID="sumBulkUpdate" runat="server" CssClass="alert alert-danger" />
                        <asp:Panel ID="pnlBulkUpdateResult" runat="server" CssClass="alert alert-info" Visible="false">
                            <asp:Label ID="lblBulkUpdateResult" runat="server" />
                        </asp:Panel>
                        <asp:Panel ID="pnlBulkUpdate" runat="server"></asp:Panel>
                    </div>
                    <div class="modal-footer">
                        <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
                        <asp:Button ID="btnSaveBulkUpdate" runat="server" CssClass="btn btn-primary" Text="Update ticked rows" />
                    </div>
                </div>
            </div>
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<div class="modal fade" id="modClean<%= SurfaceApp == null ? "" : SurfaceApp.name %>" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <div class="modal-header">
                <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                <h4 class="modal-title"><asp:Label ID="lblModCleanTitle" runat="server" /></h4>
            </div>
            <div class="modal-body"><asp:Literal ID="litModCleanBody" runat="server" /></div>
        </div>
    </div>
</div>
