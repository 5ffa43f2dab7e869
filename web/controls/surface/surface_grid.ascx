<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_surface_grid" %>
<%@ Register Src="~/controls/module/userLink.ascx" TagPrefix="uc" TagName="userLink" %>
<%@ Register Src="~/controls/module/surfacenotes.ascx" TagPrefix="uc" TagName="surfacenotes" %>
<%@ Register Src="~/controls/admin/attachments.ascx" TagPrefix="uc" TagName="attachments" %>

<div class="panel panel-default">
    <div class="panel-heading clearfix">
        <asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <div class="btn-group pull-right">
                    <asp:LinkButton ID="btnNew" runat="server" CssClass="btn btn-primary btn-sm" OnClick="btnNew_Click">New</asp:LinkButton>
                    <asp:LinkButton ID="btnEdit" runat="server" CssClass="btn btn-default btn-sm noShowSurfaceAdd" OnClick="btnViewEdit_Click">Edit</asp:LinkButton>
                    <asp:LinkButton ID="btnBulkUpdate" runat="server" CssClass="btn btn-default btn-sm" OnClick="btnBulkUpdate_Click">Bulk update</asp:LinkButton>
                    <asp:LinkButton ID="lnkCompareView" runat="server" CssClass="btn btn-default btn-sm" Visible="false" OnClick="lnkCompareView_Click">Compare</asp:LinkButton>
                    <asp:LinkButton ID="lnkGridView" runat="server" CssClass="btn btn-default btn-sm" Visible="false" OnClick="lnkGridView_Click">Grid</asp:LinkButton>
                    <asp:LinkButton ID="btnClose" runat="server" CssClass="btn btn-default btn-sm" OnClick="btnClose_Click">Close</asp:LinkButton>
                </div>
                <h3 class="panel-title"><%= SurfaceTitle %></h3>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
    <div class="panel-body">
        <%-- The heading and bulk-update buttons change the panels below, so they refresh it too. --%>
        <asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
            <Triggers>
                <asp:AsyncPostBackTrigger ControlID="lnkCompareView" />
                <asp:AsyncPostBackTrigger ControlID="lnkGridView" />
                <asp:AsyncPostBackTrigger ControlID="btnBulkUpdate" />
                <asp:AsyncPostBackTrigger ControlID="btnSaveBulkUpdate" />
            </Triggers>
            <ContentTemplate>
                <%-- Enter in the search or page box runs the search, which binds the page typed in the box. --%>
                <asp:Panel ID="pnlSurfaceGrid" runat="server" DefaultButton="btnSearch">
                    <div id="divFilterColumns" runat="server" class="well well-sm">
                        <div class="row">
                            <asp:PlaceHolder ID="plcFilterColumns" runat="server" />
                        </div>
                        <asp:LinkButton ID="lnkFilterSurfaceGrid" runat="server" CssClass="btn btn-primary btn-sm" OnClick="lnkFilterSurfaceGrid_Click">Filter</asp:LinkButton>
                        <asp:LinkButton ID="lnkRefreshFilterSurfaceGrid" runat="server" CssClass="btn btn-default btn-sm" OnClick="lnkRefreshFilterSurfaceGrid_Click">Refresh filters</asp:LinkButton>
                        <asp:LinkButton ID="lnkRemoveFilterSurfaceGrid" runat="server" CssClass="btn btn-default btn-sm" OnClick="lnkRemoveFilterSurfaceGrid_Click">Clear filters</asp:LinkButton>
                    </div>
                    <div class="row">
                        <div class="col-sm-6 form-inline">
                            <asp:DropDownList ID="ddSurfaceEntries" runat="server" CssClass="form-control input-sm" AutoPostBack="true" OnSelectedIndexChanged="ddSurfaceEntries_SelectedIndexChanged">
                                <asp:ListItem>10</asp:ListItem>
                                <asp:ListItem>25</asp:ListItem>
                                <asp:ListItem Selected="True">50</asp:ListItem>
                                <asp:ListItem>100</asp:ListItem>
                            </asp:DropDownList>
                            rows per page
                        </div>
                        <div class="col-sm-6 form-inline text-right">
                            <input type="text" id="txbSearchSurface" runat="server" class="form-control input-sm" placeholder="Search" />
                            <asp:Button ID="btnSearch" runat="server" CssClass="btn btn-default btn-sm" Text="Search" OnClick="btnSearch_Click" />
                        </div>
                    </div>
                    <%-- The grid's code binds each Repeater directly inside pnlSurfaceGrid. The ID is
                         "rpt" + tab field id as KeepSelectedGridTab parses it; 0 is no tab. --%>
                    <asp:Repeater ID="rpt0" runat="server" OnItemCreated="rptSurfaceGrid_ItemCreatedCells" OnItemDataBound="rptSurfaceGrid_ItemDataBound" OnPreRender="rptSurfaceGrid_PreRenderColumns">
                        <HeaderTemplate>
                            <div class="table-responsive">
                            <table class="table table-striped table-hover table-condensed">
                                <thead>
                                    <tr>
                                        <th id="thStatus" runat="server">Status</th>
                                        <th><asp:CheckBox ID="chkBulkUpdateAll" runat="server" AutoPostBack="true" OnCheckedChanged="chkBulkUpdateAll_OnCheckedChanged" /></th>
                                        <asp:PlaceHolder ID="plcCells" runat="server" />
                                        <th id="thUserLink" runat="server">User</th>
                                        <th id="thView" runat="server"></th>
                                        <th id="thEdit" runat="server"></th>
                                        <th id="thClone" runat="server"></th>
                                        <th id="thRemove" runat="server"></th>
                                    </tr>
                                </thead>
                                <tbody>
                        </HeaderTemplate>
                        <ItemTemplate>
                                    <tr>
                                        <td id="tdStatus" runat="server" Visible='<%# CellVisible("thStatus") %>'><%# RowStatus(Container.DataItem) %></td>
                                        <td><asp:CheckBox ID="chkBulkUpdate" runat="server" /></td>
                                        <asp:PlaceHolder ID="plcCells" runat="server" />
                                        <%-- The row handlers take the item from CommandArgument and, for edit, clone
                                             and user link, the row from Parent.Parent: keep these buttons directly
                                             in their cells. --%>
                                        <td id="tdUserLink" runat="server" Visible='<%# CellVisible("thUserLink") %>'>
                                            <asp:LinkButton ID="lnkUserLink" runat="server" CssClass="fa fa-users" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkUserLink_Click">User</asp:LinkButton>
                                        </td>
                                        <td id="tdView" runat="server" class="nowrap" Visible='<%# CellVisible("thView") %>'>
                                            <asp:LinkButton ID="lnkView" runat="server" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkView_Click">View</asp:LinkButton>
                                            <%-- btnNotes_Click reads a field id after "lnkNote_"; none means all the record's notes. --%>
                                            <asp:LinkButton ID="lnkNote_" runat="server" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="btnNotes_Click">Notes</asp:LinkButton>
                                        </td>
                                        <td id="tdEdit" runat="server" class="nowrap" Visible='<%# CellVisible("thEdit") %>'>
                                            <asp:LinkButton ID="lnkEdit" runat="server" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkEdit_Click">Edit</asp:LinkButton>
                                            <asp:LinkButton ID="lnkSaveRow" runat="server" CssClass="btn btn-primary btn-xs noShow" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkSaveRow_Click">Save</asp:LinkButton>
                                            <asp:LinkButton ID="lnkCancel" runat="server" CssClass="btn btn-default btn-xs noShow" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkCancel_Click">Cancel</asp:LinkButton>
                                        </td>
                                        <td id="tdClone" runat="server" Visible='<%# CellVisible("thClone") %>'>
                                            <asp:LinkButton ID="lnkClone" runat="server" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkClone_Click">Clone</asp:LinkButton>
                                        </td>
                                        <td id="tdRemove" runat="server" Visible='<%# CellVisible("thRemove") %>'>
                                            <asp:LinkButton ID="lnkRemove" runat="server" CssClass="btn btn-danger btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkRemove_Click" OnClientClick="return confirm('Remove this record?');">Remove</asp:LinkButton>
                                        </td>
                                    </tr>
                        </ItemTemplate>
                        <FooterTemplate>
                                </tbody>
                                <tfoot>
                                    <tr>
                                        <td id="tfStatus" runat="server"></td>
                                        <td></td>
                                        <asp:PlaceHolder ID="plcCells" runat="server" />
                                        <td id="tfUserLink" runat="server"></td>
                                        <td id="tfView" runat="server"></td>
                                        <td id="tfEdit" runat="server"></td>
                                        <td id="tfClone" runat="server"></td>
                                        <td id="tfRemove" runat="server"></td>
                                    </tr>
                                </tfoot>
                            </table>
                            </div>
                        </FooterTemplate>
                    </asp:Repeater>
                    <div class="row">
                        <div class="col-sm-6">
                            <asp:Label ID="lblCount" runat="server" Text="0" /> records
                        </div>
                        <div class="col-sm-6 form-inline text-right">
                            <asp:Button ID="btnPageBack" runat="server" CssClass="btn btn-default btn-sm" Text="Back" OnClick="btnPageBack_Click" />
                            Page <input type="text" id="txbPageNumber" runat="server" class="form-control input-sm" size="3" value="1" />
                            of <asp:Label ID="lblPageCount" runat="server" Text="1" />
                            <asp:Button ID="btnPageNext" runat="server" CssClass="btn btn-default btn-sm" Text="Next" OnClick="btnPageNext_Click" />
                        </div>
                    </div>
                </asp:Panel>
                <asp:Panel ID="pnlSurfaceCompare" runat="server" CssClass="row" Visible="false"></asp:Panel>
                <%-- The compare code finds the lblC_ labels through pnlSurfaceView; a panel is not a
                     naming container, so this empty one finds them in pnlSurfaceCompare. --%>
                <asp:Panel ID="pnlSurfaceView" runat="server" Visible="false"></asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div>
</div>

<%-- The bulk-update code reshows #modBulkUpdate after replacing it, so the modal itself is in the panel. --%>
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
                        <asp:Panel ID="pnlBulkUpdateResult" runat="server" CssClass="alert alert-info" Visible="false">
                            <asp:Label ID="lblBulkUpdateResult" runat="server" />
                        </asp:Panel>
                        <p>These values are written to every ticked row.</p>
                        <asp:Panel ID="pnlBulkUpdate" runat="server"></asp:Panel>
                    </div>
                    <div class="modal-footer">
                        <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
                        <asp:Button ID="btnSaveBulkUpdate" runat="server" CssClass="btn btn-primary" Text="Update ticked rows" OnClick="btnSaveBulkUpdate_Click" />
                    </div>
                </div>
            </div>
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<%-- Companion controls the row buttons reload by ID before opening their modal. --%>
<div class="modal fade" id="modUserLinks<%= SurfaceName %>" tabindex="-1" role="dialog">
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
<div class="modal fade" id="modNotes<%= SurfaceName %>" tabindex="-1" role="dialog">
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
<div class="modal fade" id="modFiles<%= SurfaceName %>" tabindex="-1" role="dialog">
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
<%-- A grid button field named Mediswitch opens this; the switching itself is done outside this site. --%>
<div class="modal fade" id="modMediSwitchMSV<%= SurfaceName %>" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <div class="modal-header">
                <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                <h4 class="modal-title">Mediswitch</h4>
            </div>
            <div class="modal-body"><p>Medical aid switching is done in the practice's own system.</p></div>
        </div>
    </div>
</div>
