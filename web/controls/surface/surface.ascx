<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_surface" %>
<%@ Register Src="~/controls/module/userLink.ascx" TagPrefix="uc" TagName="userLink" %>
<%@ Register Src="~/controls/admin/attachments.ascx" TagPrefix="uc" TagName="attachments" %>
<%@ Register Src="~/controls/module/surfacenotes.ascx" TagPrefix="uc" TagName="surfacenotes" %>
<%@ Register Src="~/controls/admin/imageUpload.ascx" TagPrefix="uc" TagName="imageUpload" %>
<%@ Register Src="~/controls/admin/surfaceLookups.ascx" TagPrefix="uc" TagName="surfaceLookups" %>
<%@ Register Src="~/controls/admin/surfaceGrids.ascx" TagPrefix="uc" TagName="surfaceGrids" %>
<%@ Register Src="~/controls/admin/surfaceLookupCategories.ascx" TagPrefix="uc" TagName="surfaceLookupCategories" %>
<%@ Register Assembly="Telerik.Web.UI" Namespace="Telerik.Web.UI" TagPrefix="telerik" %>
<%--
    Module 10's template. surfaceHandler.BuildSurfaceAppTemplate copies it to
    ~/controls/surface/<surface name>.ascx, puts the surface's name where #NAME stands, and fills
    each #marker with the controls its fields need. The code finds most controls by IDs made from
    field names through pnlSurfaceForm/pnlSurfaceView.FindControl; those panels are not naming
    containers, so a control is found wherever it sits in this control, except inside a repeater.
--%>
<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <Triggers>
        <%-- Files in upload fields travel only with a full postback. --%>
        <asp:PostBackTrigger ControlID="btnNext" />
        <asp:PostBackTrigger ControlID="btnFinish" />
        <asp:PostBackTrigger ControlID="btnSave" />
        <asp:PostBackTrigger ControlID="btnSaveAndNew" />
        <asp:PostBackTrigger ControlID="btnSaveBack" />
        <asp:PostBackTrigger ControlID="btnSaveSingle" />
        <asp:PostBackTrigger ControlID="lnkSave" />
    </Triggers>
    <ContentTemplate>
        <div class="panel panel-default">
            <div class="panel-heading clearfix">
                <div class="btn-group pull-right">
                    <asp:LinkButton ID="btnNew" runat="server" CausesValidation="false" CssClass="btn btn-primary btn-sm" OnClick="btnNew_Click">New</asp:LinkButton>
                    <asp:LinkButton ID="btnBulkUpdate" runat="server" CausesValidation="false" CssClass="btn btn-default btn-sm" OnClick="btnBulkUpdate_Click">Bulk update</asp:LinkButton>
                    <%-- Shown by the generator when the surface has compare columns. --%>
                    <asp:LinkButton ID="lnkCompareView" runat="server" CausesValidation="false" CssClass="btn btn-default btn-sm" Visible="false" OnClick="lnkCompareView_Click">Compare</asp:LinkButton>
                    <asp:LinkButton ID="lnkGridView" runat="server" CausesValidation="false" CssClass="btn btn-default btn-sm" Visible="false" OnClick="lnkGridView_Click">Grid</asp:LinkButton>
                    <asp:LinkButton ID="btnMediswitch" runat="server" CausesValidation="false" CssClass="btn btn-default btn-sm" Visible="false" OnClick="btnMediswitch_Click">Mediswitch</asp:LinkButton>
                    <asp:LinkButton ID="btnClose" runat="server" CausesValidation="false" CssClass="btn btn-default btn-sm" OnClick="btnClose_Click">Close</asp:LinkButton>
                </div>
                <h3 class="panel-title"><asp:Label ID="lblPanelHeading" runat="server"><%--#TITLE--%></asp:Label></h3>
            </div>
            <div class="panel-body">
                <%-- Designer toolbar: shown to users above SuperUser; the inline buttons follow chkToggleLayout. --%>
                <asp:Panel ID="pnlParentSurfaceOptions" runat="server" CssClass="well well-sm form-inline">
                    <%-- CheckBox_FixAutoPostBack_OnPreRender makes a click on this panel post the box back. --%>
                    <asp:Panel ID="pnlToggleLayout" runat="server" CssClass="checkbox">
                        <asp:CheckBox ID="chkToggleLayout" runat="server" Text="Edit layout" Visible="false" OnCheckedChanged="chkToggleLayout_CheckedChanged" OnPreRender="CheckBox_FixAutoPostBack_OnPreRender" />
                    </asp:Panel>
                    <asp:Button ID="btnNewField" runat="server" CssClass="btn btn-default btn-sm" Text="New field" Visible="false" CausesValidation="false" OnClick="btnNewField_Click" />
                    <asp:Label ID="lblPipe1" runat="server" Visible="false"> | </asp:Label>
                    <asp:Button ID="btnManagePicklists" runat="server" CssClass="btn btn-default btn-sm" Text="Picklists" Visible="false" CausesValidation="false" OnClick="btnManagePicklists_Click" />
                    <asp:Label ID="lblPipe2" runat="server" Visible="false"> | </asp:Label>
                    <asp:Button ID="btnLookCat" runat="server" CssClass="btn btn-default btn-sm" Text="Picklist categories" Visible="false" CausesValidation="false" OnClick="btnLookCat_Click" />
                    <asp:Button ID="btnGrid" runat="server" CssClass="btn btn-default btn-sm" Text="Grid options" Visible="false" CausesValidation="false" OnClick="btnGrid_Click" />
                    <asp:Button ID="btnSavePositions" runat="server" CssClass="btn btn-default btn-sm" Text="Save layout" CausesValidation="false" OnClick="btnSavePositions_Click" />
                </asp:Panel>
                <%-- The save and the duplicate check write lblResult; an empty label shows nothing. --%>
                <asp:Panel ID="pnlResult" runat="server">
                    <asp:Label ID="lblResult" runat="server" CssClass="help-block text-info" />
                </asp:Panel>

                <%-- GRID: the code binds every Repeater placed directly in pnlSurfaceGrid. Enter in the search
                     or page box runs the search, which binds the page typed in the box. --%>
                <asp:Panel ID="pnlSurfaceGrid" runat="server" DefaultButton="btnSearch">
                    <asp:Panel ID="pnlSurfaceGridFilter" runat="server">
                        <div id="divFilterColumns" runat="server" class="well well-sm">
                            <div class="row"><%--#FILTERS--%></div>
                            <asp:LinkButton ID="lnkFilterSurfaceGrid" runat="server" CausesValidation="false" CssClass="btn btn-primary btn-sm" OnClick="lnkFilterSurfaceGrid_Click">Filter</asp:LinkButton>
                            <asp:LinkButton ID="lnkRefreshFilterSurfaceGrid" runat="server" CausesValidation="false" CssClass="btn btn-default btn-sm" OnClick="lnkRefreshFilterSurfaceGrid_Click">Refresh filters</asp:LinkButton>
                            <asp:LinkButton ID="lnkRemoveFilterSurfaceGrid" runat="server" CausesValidation="false" CssClass="btn btn-default btn-sm" OnClick="lnkRemoveFilterSurfaceGrid_Click">Clear filters</asp:LinkButton>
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
                                <asp:Button ID="btnSearch" runat="server" CssClass="btn btn-default btn-sm" Text="Search" CausesValidation="false" OnClick="btnSearch_Click" />
                            </div>
                        </div>
                    </asp:Panel>
                    <asp:Repeater ID="rptSurfaceGrid" runat="server">
                        <HeaderTemplate>
                            <div class="table-responsive">
                            <table class="table table-striped table-hover table-condensed">
                                <thead>
                                    <tr>
                                        <th></th>
                                        <th></th>
                                        <%--#GRIDHEAD--%>
                                    </tr>
                                </thead>
                                <tbody>
                        </HeaderTemplate>
                        <ItemTemplate>
                                    <tr>
                                        <td><asp:CheckBox ID="chkBulkUpdate" runat="server" /></td>
                                        <%-- lnkEdit, lnkClone and lnkUserLink take their row from Parent.Parent. --%>
                                        <td runat="server" class="nowrap">
                                            <asp:LinkButton ID="lnkEdit" runat="server" CausesValidation="false" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkEdit_Click">Edit</asp:LinkButton>
                                            <asp:LinkButton ID="lnkClone" runat="server" CausesValidation="false" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkClone_Click">Clone</asp:LinkButton>
                                            <asp:LinkButton ID="lnkUserLink" runat="server" CausesValidation="false" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="lnkUserLink_Click"><span class="fa fa-users"></span> User</asp:LinkButton>
                                            <%-- Tenant-specific buttons (account enquiry, sales); no field type asks for them. --%>
                                            <asp:LinkButton ID="btnDebtors" runat="server" CausesValidation="false" CssClass="btn btn-default btn-xs" Visible="false" CommandArgument='<%# Eval("itemID") %>' OnClick="btnDebtors_Click">Account</asp:LinkButton>
                                            <asp:LinkButton ID="btnSales" runat="server" CausesValidation="false" CssClass="btn btn-default btn-xs" Visible="false" CommandArgument='<%# Eval("itemID") %>' OnClick="btnSales_Click">Sales</asp:LinkButton>
                                        </td>
                                        <%--#GRIDROW--%>
                                    </tr>
                        </ItemTemplate>
                        <FooterTemplate>
                                </tbody>
                                <tfoot>
                                    <tr>
                                        <td></td>
                                        <td></td>
                                        <%--#GRIDFOOT--%>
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
                            <asp:Button ID="btnPageBack" runat="server" CssClass="btn btn-default btn-sm" Text="Back" CausesValidation="false" OnClick="btnPageBack_Click" />
                            Page <input type="text" id="txbPageNumber" runat="server" class="form-control input-sm" size="3" value="1" />
                            of <asp:Label ID="lblPageCount" runat="server" Text="1" />
                            <asp:Button ID="btnPageNext" runat="server" CssClass="btn btn-default btn-sm" Text="Next" CausesValidation="false" OnClick="btnPageNext_Click" />
                        </div>
                    </div>
                </asp:Panel>

                <%-- COMPARE: one drop-down per column (ddlCompare_<column>__<surfaceId>) over the labels lblC_<column><field>. --%>
                <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false">
                    <div class="row"><%--#COMPARE--%></div>
                </asp:Panel>

                <%-- FORM: tabs li_f<tab> / lbl_f<tab>, groups divf<group> in up<group>, field wrappers srt<field>.
                     The tab shown is kept in the cookie data-cookie names (as the wizard keeps it), so a postback shows it again. --%>
                <%--#FORMOPEN--%>
                <asp:Panel ID="pnlSurfaceForm" runat="server" Visible="false">
                    <ul id="fsurfaceTabs" class="nav nav-tabs" data-cookie="fsurfaceTabs<%--#NAME--%>"><%--#FORMTABS--%></ul>
                    <div class="tab-content"><%--#FORM--%></div>
                    <asp:Panel ID="pnlWizzardButtons" runat="server" CssClass="form-group" Visible="false">
                        <asp:Button ID="btnPrevious" runat="server" CssClass="btn btn-default" Text="Previous" CausesValidation="false" Visible="false" OnClick="btnPrevious_Click" />
                        <asp:Button ID="btnCancelWizzard" runat="server" CssClass="btn btn-default" Text="Cancel" CausesValidation="false" OnClick="btnCancelWizzard_Click" />
                        <asp:Button ID="btnNext" runat="server" CssClass="btn btn-primary" Text="Next" OnClick="btnNext_Click" />
                        <asp:Button ID="btnFinish" runat="server" CssClass="btn btn-success" Text="Finish" Visible="false" OnClick="btnFinish_Click" />
                    </asp:Panel>
                    <asp:Panel ID="pnlFormButtons" runat="server" CssClass="form-group">
                        <asp:Button ID="btnSave" runat="server" CssClass="btn btn-primary" Text="Save" OnClick="btnSave_Click" />
                        <asp:Button ID="btnSaveAndNew" runat="server" CssClass="btn btn-default" Text="Save and new" OnClick="btnSaveAndNew_Click" />
                        <asp:Button ID="btnSaveBack" runat="server" CssClass="btn btn-default" Text="Save and back" OnClick="btnSaveBack_Click" />
                        <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Cancel" CausesValidation="false" OnClick="btnCancelWizzard_Click" />
                    </asp:Panel>
                    <asp:Panel ID="pnlFormButtonsSingleItem" runat="server" CssClass="form-group" Visible="false">
                        <asp:Button ID="btnSaveSingle" runat="server" CssClass="btn btn-primary" Text="Save" OnClick="btnSave_Click" />
                    </asp:Panel>
                    <div class="btn-group">
                        <asp:LinkButton ID="lnkSave" runat="server" CssClass="btn btn-link" OnClick="btnSave_Click">Save</asp:LinkButton>
                        <asp:LinkButton ID="lnkRefresh" runat="server" CssClass="btn btn-link" CausesValidation="false" OnClick="lnkRefresh_Click">Reload</asp:LinkButton>
                        <asp:LinkButton ID="lnkBack" runat="server" CssClass="btn btn-link" CausesValidation="false" OnClick="btnCancelWizzard_Click">Back</asp:LinkButton>
                    </div>
                </asp:Panel>
                <%--#FORMCLOSE--%>

                <%-- VIEW: tabs li_v<tab>, labels lblv<field>, groups divv<group> in upv<group>. --%>
                <asp:Panel ID="pnlSurfaceView" runat="server" Visible="false">
                    <div class="clearfix">
                        <div class="btn-group pull-right">
                            <asp:LinkButton ID="btnEdit" runat="server" CssClass="btn btn-primary btn-sm" CausesValidation="false" OnClick="btnViewEdit_Click">Edit</asp:LinkButton>
                            <asp:Button ID="btnCancelView" runat="server" CssClass="btn btn-default btn-sm" Text="Cancel" CausesValidation="false" OnClick="btnCancelWizzard_Click" />
                        </div>
                    </div>
                    <ul id="vsurfaceTabs" class="nav nav-tabs"><%--#VIEWTABS--%></ul>
                    <div class="tab-content"><%--#VIEW--%></div>
                </asp:Panel>
            </div>
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<%-- Designer modals; a surface shown as a child hides them with this panel. --%>
<asp:Panel ID="pnlSurfaceFieldModal" runat="server">
    <div class="modal fade" id="modField<%--#NAME--%>" tabindex="-1" role="dialog">
        <div class="modal-dialog modal-lg" role="document">
            <div class="modal-content">
                <asp:UpdatePanel ID="upSurfaceFields" runat="server" UpdateMode="Conditional">
                    <ContentTemplate>
                        <div class="modal-header">
                            <h4 class="modal-title">Field</h4>
                        </div>
                        <div class="modal-body">
                            <asp:Panel ID="pnlResultSurfaceField" runat="server" CssClass="alert alert-info" Visible="false">
                                <asp:Label ID="lblResultSurfaceField" runat="server" />
                            </asp:Panel>
                            <div class="row">
                                <div class="col-sm-6">
                                    <div class="form-group">
                                        <label>Field type</label>
                                        <asp:DropDownList ID="ddFieldTypes" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddFieldTypes_SelectedIndexChanged" />
                                    </div>
                                    <div class="form-group">
                                        <label>Display</label>
                                        <input type="text" id="txtDisplay" runat="server" class="form-control" />
                                    </div>
                                    <div id="parentGroup" runat="server" class="form-group">
                                        <label>Parent</label>
                                        <asp:DropDownList ID="ddParentFields" runat="server" CssClass="form-control" OnSelectedIndexChanged="ddParentFields_SelectedIndexChanged" />
                                    </div>
                                    <div class="form-group">
                                        <label>Sequence</label>
                                        <asp:DropDownList ID="ddSequence" runat="server" CssClass="form-control" />
                                    </div>
                                    <div id="lookupGroup" runat="server" class="form-group" visible="false">
                                        <asp:Label ID="lblLookupCat" runat="server" AssociatedControlID="ddLookupCategory" Text="Picklist Category" />
                                        <asp:DropDownList ID="ddLookupCategory" runat="server" CssClass="form-control" />
                                    </div>
                                    <div id="moduleLookupGroup" runat="server" class="form-group" visible="false">
                                        <label>Module picklist</label>
                                        <asp:DropDownList ID="ddModuleLookup" runat="server" CssClass="form-control" />
                                    </div>
                                    <div id="lengthGroup" runat="server" class="form-group">
                                        <label>Length</label>
                                        <input type="text" id="txtLength" runat="server" class="form-control" />
                                    </div>
                                    <div id="placeholderGroup" runat="server" class="form-group" visible="false">
                                        <label>Placeholder</label>
                                        <input type="text" id="txtPlaceholder" runat="server" class="form-control" />
                                    </div>
                                    <div id="surfaceApp" runat="server" class="form-group" visible="false">
                                        <label>Surface</label>
                                        <asp:DropDownList ID="ddSurfaceApps" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddSurfaceApps_SelectedIndexChanged" />
                                    </div>
                                    <div id="surfaceAppFields" runat="server" class="form-group" visible="false">
                                        <label>Surface field</label>
                                        <asp:DropDownList ID="ddSurfaceAppFields" runat="server" CssClass="form-control" />
                                    </div>
                                    <div id="content" runat="server" class="form-group" visible="false">
                                        <label>Content</label>
                                        <asp:DropDownList ID="ddContent" runat="server" CssClass="form-control" />
                                    </div>
                                    <div id="compositeGroup" runat="server" class="form-group" visible="false">
                                        <label>Composite</label>
                                        <asp:DropDownList ID="ddComposite" runat="server" CssClass="form-control" />
                                    </div>
                                    <div id="controlText" runat="server" class="form-group" visible="false">
                                        <label>Control text</label>
                                        <input type="text" id="txtControlText" runat="server" class="form-control" />
                                    </div>
                                </div>
                                <div class="col-sm-6">
                                    <div class="checkbox"><asp:CheckBox ID="chkActiveField" runat="server" Text="Active" /></div>
                                    <div class="checkbox"><asp:CheckBox ID="chkGridActive" runat="server" Text="Show in grid" /></div>
                                    <div class="checkbox"><asp:CheckBox ID="chkFilter" runat="server" Text="Grid filter" /></div>
                                    <div class="checkbox"><asp:CheckBox ID="chkHiddenField" runat="server" Text="Hidden" /></div>
                                    <div class="checkbox"><asp:CheckBox ID="chkHiddenWizzard" runat="server" Text="Hidden from wizard" Visible="false" /></div>
                                    <div class="checkbox"><asp:CheckBox ID="chkReadOnlyField" runat="server" Text="Read only" /></div>
                                    <div id="validationGroup" runat="server">
                                        <div class="checkbox"><asp:CheckBox ID="chkRequired" runat="server" Text="Required" /></div>
                                        <div class="checkbox"><asp:CheckBox ID="chkUnique" runat="server" Text="Unique" Visible="false" /></div>
                                    </div>
                                    <div id="isAutoPostback" runat="server" class="checkbox" visible="false">
                                        <asp:CheckBox ID="chkIsAutoPostback" runat="server" Text="Post back on change" />
                                    </div>
                                    <div id="defaultDateCurrent" runat="server" class="checkbox" visible="false">
                                        <asp:CheckBox ID="chkDefaultCurrent" runat="server" Text="Default to today" />
                                    </div>
                                    <div id="isControlled" runat="server" class="checkbox" visible="false">
                                        <asp:CheckBox ID="chkIsControlled" runat="server" Text="Controlled" AutoPostBack="true" OnCheckedChanged="chkIsControlled_CheckedChanged" />
                                    </div>
                                    <div id="controlledValue" runat="server" class="form-group" visible="false">
                                        <label>Controlled value</label>
                                        <input type="text" id="txtControlledValue" runat="server" class="form-control" />
                                    </div>
                                    <div id="actionTypeGroup" runat="server" class="form-group">
                                        <label>Action type</label>
                                        <asp:DropDownList ID="ddActionTypes" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddActionTypes_SelectedIndexChanged" />
                                    </div>
                                    <div id="actionGroup" runat="server" class="form-group" visible="false">
                                        <label>Action</label>
                                        <asp:DropDownList ID="ddActions" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddActions_SelectedIndexChanged" />
                                    </div>
                                    <div id="actionSourceGroup" runat="server" class="form-group" visible="false">
                                        <label>Action source</label>
                                        <asp:DropDownList ID="ddActionSource" runat="server" CssClass="form-control" />
                                    </div>
                                </div>
                            </div>
                        </div>
                        <div class="modal-footer">
                            <asp:Button ID="btnCloseField" runat="server" CssClass="btn btn-default" Text="Close" CausesValidation="false" OnClick="btnCloseField_Click" />
                            <asp:Button ID="btnSaveSurfaceField" runat="server" CssClass="btn btn-primary" Text="Save field" CausesValidation="false" OnClick="btnSaveSurfaceField_Click" />
                        </div>
                    </ContentTemplate>
                </asp:UpdatePanel>
            </div>
        </div>
    </div>
    <div class="modal fade" id="modLoookups<%--#NAME--%>" tabindex="-1" role="dialog">
        <div class="modal-dialog modal-lg" role="document">
            <div class="modal-content">
                <asp:UpdatePanel ID="upLookups" runat="server">
                    <ContentTemplate>
                        <div class="modal-header"><h4 class="modal-title">Picklists</h4></div>
                        <div class="modal-body"><uc:surfaceLookups ID="surfaceLookups1" runat="server" /></div>
                        <div class="modal-footer">
                            <asp:Button ID="btnClosePicklist" runat="server" CssClass="btn btn-default" Text="Close" CausesValidation="false" OnClick="btnClosePicklist_Click" />
                        </div>
                    </ContentTemplate>
                </asp:UpdatePanel>
            </div>
        </div>
    </div>
    <div class="modal fade" id="modLookupCategories<%--#NAME--%>" tabindex="-1" role="dialog">
        <div class="modal-dialog" role="document">
            <div class="modal-content">
                <asp:UpdatePanel ID="upLookupCategories" runat="server">
                    <ContentTemplate>
                        <div class="modal-header"><h4 class="modal-title">Picklist categories</h4></div>
                        <div class="modal-body"><uc:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" /></div>
                    </ContentTemplate>
                </asp:UpdatePanel>
                <div class="modal-footer">
                    <asp:Button ID="btnCloseCategory" runat="server" CssClass="btn btn-default" Text="Back to picklists" CausesValidation="false" OnClick="btnCloseCategory_Click" />
                </div>
            </div>
        </div>
    </div>
    <div class="modal fade" id="modGridOptions<%--#NAME--%>" tabindex="-1" role="dialog">
        <div class="modal-dialog modal-lg" role="document">
            <div class="modal-content">
                <asp:UpdatePanel ID="upGridOptions" runat="server">
                    <ContentTemplate>
                        <div class="modal-header"><h4 class="modal-title">Grid options</h4></div>
                        <div class="modal-body"><uc:surfaceGrids ID="surfaceGrids1" runat="server" /></div>
                        <div class="modal-footer">
                            <asp:Button ID="btnCloseGridOptions" runat="server" CssClass="btn btn-default" Text="Close" CausesValidation="false" OnClick="btnCloseGridOptions_Click" />
                        </div>
                    </ContentTemplate>
                </asp:UpdatePanel>
            </div>
        </div>
    </div>
</asp:Panel>

<%-- The bulk-update code reshows #modBulkUpdate after refreshing it, so the modal is inside its panel. --%>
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
                        <%-- Empty when no field allows bulk update, which the save reports. --%>
                        <asp:Panel ID="pnlBulkUpdate" runat="server"><%--#BULK--%></asp:Panel>
                    </div>
                    <div class="modal-footer">
                        <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
                        <asp:Button ID="btnSaveBulkUpdate" runat="server" CssClass="btn btn-primary" Text="Update ticked rows" CausesValidation="false" OnClick="btnSaveBulkUpdate_Click" />
                    </div>
                </div>
            </div>
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<div class="modal fade" id="modAddFile<%--#NAME--%>" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional">
                <Triggers>
                    <asp:PostBackTrigger ControlID="btnCloseFileModal" />
                </Triggers>
                <ContentTemplate>
                    <div class="modal-header"><h4 class="modal-title">Add files</h4></div>
                    <div class="modal-body">
                        <asp:HiddenField ID="hfFieldNameFile" runat="server" />
                        <telerik:RadAsyncUpload ID="radUpload" runat="server" OnFileUploaded="radUpload_FileUploaded" />
                    </div>
                    <div class="modal-footer">
                        <asp:Button ID="btnCloseFileModal" runat="server" CssClass="btn btn-primary" Text="Upload and close" CausesValidation="false" OnClick="btnCloseFileModal_Click" />
                    </div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<div class="modal fade" id="modAddNote<%--#NAME--%>" tabindex="-1" role="dialog">
    <div class="modal-dialog modal-lg" role="document">
        <div class="modal-content">
            <asp:UpdatePanel ID="upAddNote" runat="server" UpdateMode="Conditional">
                <Triggers>
                    <asp:PostBackTrigger ControlID="btnSaveNote" />
                </Triggers>
                <ContentTemplate>
                    <div class="modal-header"><h4 class="modal-title">Add note</h4></div>
                    <div class="modal-body">
                        <asp:HiddenField ID="hfFieldNameNote" runat="server" />
                        <div id="divNoteCustom" runat="server" class="form-group" visible="false">
                            <asp:Label ID="lblNoteTypeCustom" runat="server" AssociatedControlID="ddNoteCustom" />
                            <asp:DropDownList ID="ddNoteCustom" runat="server" CssClass="form-control" />
                        </div>
                        <div class="form-group">
                            <telerik:RadEditor ID="radNewNote" runat="server" CssClass="form-control" Height="200px" />
                        </div>
                        <div class="form-group">
                            <label>Files</label>
                            <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
                        </div>
                    </div>
                    <div class="modal-footer">
                        <asp:Button ID="btnCancelNote" runat="server" CssClass="btn btn-default" Text="Cancel" CausesValidation="false" data-dismiss="modal" OnClick="btnCancelNote_Click" />
                        <asp:Button ID="btnSaveNote" runat="server" CssClass="btn btn-primary" Text="Save note" CausesValidation="false" OnClick="btnSaveNote_Click" />
                    </div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>

<%-- Companion controls: the code reloads each by ID before opening its modal. --%>
<div class="modal fade" id="modUserLinks<%--#NAME--%>" tabindex="-1" role="dialog">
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
<div class="modal fade" id="modNotes<%--#NAME--%>" tabindex="-1" role="dialog">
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
<div class="modal fade" id="modFiles<%--#NAME--%>" tabindex="-1" role="dialog">
    <div class="modal-dialog modal-lg" role="document">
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

<%-- NewItem fills lblModCleanTitle / litModCleanBody (found by ID) before opening #modClean<name>. --%>
<div class="modal fade" id="modClean<%--#NAME--%>" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <asp:UpdatePanel ID="upModClean" runat="server">
                <ContentTemplate>
                    <div class="modal-header">
                        <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                        <h4 class="modal-title"><asp:Label ID="lblModCleanTitle" runat="server" /></h4>
                    </div>
                    <div class="modal-body"><asp:Literal ID="litModCleanBody" runat="server" /></div>
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </div>
</div>
<div class="modal fade" id="modMediSwitchMSV<%--#NAME--%>" tabindex="-1" role="dialog">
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
<div class="modal fade" id="modCompleteReg" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <div class="modal-header"><h4 class="modal-title">Registration complete</h4></div>
            <div class="modal-body"><p>Thank you. Your details were saved; please sign in again to continue.</p></div>
            <div class="modal-footer"><a class="btn btn-primary" href="/home">Sign in</a></div>
        </div>
    </div>
</div>
<%-- Image attachments (.palette-preview links) open here; the page script fills it from the link. --%>
<div class="modal fade" id="image-preview" tabindex="-1" role="dialog">
    <div class="modal-dialog modal-lg" role="document">
        <div class="modal-content">
            <div class="modal-header">
                <button type="button" class="close" data-dismiss="modal" aria-label="Close"><span aria-hidden="true">&times;</span></button>
                <h4 class="modal-title"></h4>
            </div>
            <div class="modal-body">
                <img class="img-responsive" src="" alt="" />
                <p class="image-caption"></p>
            </div>
        </div>
    </div>
</div>
