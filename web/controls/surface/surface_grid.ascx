<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_surface_grid" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="framework_business" %>
<%@ Register Src="~/controls/module/userLink.ascx" TagPrefix="uc" TagName="userLink" %>
<%@ Register Src="~/controls/module/surfacenotes.ascx" TagPrefix="uc" TagName="surfacenotes" %>
<%@ Register Src="~/controls/admin/attachments.ascx" TagPrefix="uc" TagName="attachments" %>

<script runat="server">
    // This markup serves every surface. The grid's code finds some controls by IDs made from field
    // names (filter lists, bulk-update inputs, compare columns), so they are built here from the
    // surface's fields on every request, before view state and posted values are loaded.
    private ArrayList gridFields;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (SurfaceApp != null)
        {
            BuildFilterColumns();
            BuildBulkUpdateFields();
            BuildCompareColumns();
        }
    }

    protected string SurfaceName
    {
        get { return SurfaceApp == null ? "" : SurfaceApp.name; }
    }

    protected string SurfaceTitle
    {
        get { return SurfaceApp == null ? "" : Server.HtmlEncode(SurfaceApp.surface); }
    }

    /// <summary>divFilter_&lt;field&gt; holding the list box colFilter_&lt;field&gt;, per filter field.</summary>
    private void BuildFilterColumns()
    {
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId + ",1", "sequence", "pal_", false))
        {
            HtmlGenericControl divFilter = new HtmlGenericControl("div");
            divFilter.ID = "divFilter_" + field.surfaceFieldName;
            divFilter.Attributes["class"] = "col-sm-3 form-group";
            divFilter.Controls.Add(new LiteralControl("<label>" + Server.HtmlEncode(field.surfaceFieldDisplay) + "</label>"));
            ListBox colFilter = new framework_library.SurfaceListBox();
            colFilter.ID = "colFilter_" + field.surfaceFieldName;
            colFilter.SelectionMode = ListSelectionMode.Multiple;
            colFilter.Rows = 5;
            colFilter.CssClass = "form-control";
            divFilter.Controls.Add(colFilter);
            plcFilterColumns.Controls.Add(divFilter);
        }
    }

    /// <summary>
    /// bulk_&lt;field&gt; per bulk-update field, of the types SaveBulkUpdate reads: a text box for
    /// Integer, Decimal and TextArea, a drop-down of the category's values for Lookup. The panel
    /// stays empty when no field qualifies, which the save takes as "no fields to update".
    /// </summary>
    private void BuildBulkUpdateFields()
    {
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,enableBulkUpdate", SurfaceApp.recId + ",1,1", "sequence", "pal_", false))
        {
            WebControl input = null;
            if (field.surfaceFieldName == "ParentSurfaceItemId")
            {
                // The save never overwrites the parent link.
                continue;
            }
            if (field.surfaceFieldTypeId == (int)pNums.FieldType.Integer || field.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
            {
                input = new TextBox();
            }
            else if (field.surfaceFieldTypeId == (int)pNums.FieldType.TextArea)
            {
                TextBox textArea = new TextBox();
                textArea.TextMode = TextBoxMode.MultiLine;
                input = textArea;
            }
            else if (field.surfaceFieldTypeId == (int)pNums.FieldType.Lookup)
            {
                DropDownList lookupList = new DropDownList();
                lookupList.Items.Add(new ListItem("", ""));
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,isActive", field.lookupCategory + ",1", "display", "pal_", false))
                {
                    lookupList.Items.Add(new ListItem(lookup.display, lookup.recId.ToString()));
                }
                input = lookupList;
            }
            if (input == null)
            {
                continue;
            }
            input.ID = "bulk_" + field.surfaceFieldName;
            input.CssClass = "form-control";
            HtmlGenericControl group = new HtmlGenericControl("div");
            group.Attributes["class"] = "form-group";
            group.Controls.Add(new LiteralControl("<label>" + Server.HtmlEncode(field.surfaceFieldDisplay) + "</label>"));
            group.Controls.Add(input);
            pnlBulkUpdate.Controls.Add(group);
        }
    }

    /// <summary>
    /// Per compare column n: ddlCompare_n__&lt;surfaceId&gt; with lnkEdit_n__&lt;surfaceId&gt; and
    /// lnkClone_n__&lt;surfaceId&gt;, which the handlers pair with the drop-down by their IDs.
    /// </summary>
    private void BuildCompareColumns()
    {
        if (!SurfaceApp.isComparable || SurfaceApp.columnCount <= 0)
        {
            return;
        }
        int width = Math.Max(1, 12 / SurfaceApp.columnCount);
        for (int i = 1; i <= SurfaceApp.columnCount; i++)
        {
            string suffix = "_" + i + "__" + SurfaceApp.recId;
            HtmlGenericControl column = new HtmlGenericControl("div");
            column.Attributes["class"] = "col-sm-" + width + " form-group";

            DropDownList ddlCompare = new DropDownList();
            ddlCompare.ID = "ddlCompare" + suffix;
            ddlCompare.CssClass = "form-control";
            ddlCompare.AutoPostBack = true;
            ddlCompare.SelectedIndexChanged += ddlCompare_SelectedIndexChanged;
            column.Controls.Add(ddlCompare);

            LinkButton lnkEditCompare = new LinkButton();
            lnkEditCompare.ID = "lnkEdit" + suffix;
            lnkEditCompare.Text = "Edit";
            lnkEditCompare.CssClass = "btn btn-default btn-xs";
            lnkEditCompare.Click += lnkEditCompare_Click;
            column.Controls.Add(lnkEditCompare);

            LinkButton lnkCloneCompare = new LinkButton();
            lnkCloneCompare.ID = "lnkClone" + suffix;
            lnkCloneCompare.Text = "Clone";
            lnkCloneCompare.CssClass = "btn btn-default btn-xs";
            lnkCloneCompare.Click += lnkCloneCompare_Click;
            column.Controls.Add(lnkCloneCompare);

            pnlSurfaceCompare.Controls.Add(column);
        }
    }

    /// <summary>The surface's active grid fields, in sequence, that the bound data has as columns.</summary>
    protected ArrayList GridFields(object dataSource)
    {
        if (gridFields == null)
        {
            gridFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isGrid", SurfaceApp.recId + ",1,1", "sequence", "pal_", false);
        }
        DataTable table = dataSource as DataTable;
        ArrayList shown = new ArrayList();
        foreach (oSurfaceField field in gridFields)
        {
            if (table != null && table.Columns.Contains(field.surfaceFieldName))
            {
                shown.Add(field);
            }
        }
        return shown;
    }

    protected ArrayList GridValues(object dataItem)
    {
        DataRowView row = (DataRowView)dataItem;
        ArrayList values = new ArrayList();
        foreach (oSurfaceField field in GridFields(row.Row.Table))
        {
            values.Add(row[field.surfaceFieldName].ToString());
        }
        return values;
    }

    /// <summary>
    /// Row cells follow their header cell, which rptSurfaceGrid_ItemDataBound shows or hides by the
    /// user's rights before the rows are bound, so the columns stay aligned.
    /// </summary>
    protected bool CellVisible(string headerCellId)
    {
        Control headerCell = rpt0.Controls[0].FindControl(headerCellId);
        return headerCell == null || headerCell.Visible;
    }

    protected string RowStatus(object dataItem)
    {
        DataRowView row = (DataRowView)dataItem;
        if (!row.Row.Table.Columns.Contains("isWizardCompleted"))
        {
            return "";
        }
        string completed = row["isWizardCompleted"].ToString();
        return completed == "1" || completed == "True" ? "Completed" : "In progress";
    }

    protected string FooterAggregate(object dataItem)
    {
        string fieldName = ((oSurfaceField)dataItem).surfaceFieldName;
        if (!SurfaceGridTotals.ContainsKey(fieldName))
        {
            return "";
        }
        return "Total " + getTotalFor(fieldName, "N2") + "<br />Average " + getAverageFor(fieldName, "N2");
    }
</script>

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
                <asp:Panel ID="pnlSurfaceGrid" runat="server">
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
                    <asp:Repeater ID="rpt0" runat="server" OnItemCreated="rptSurfaceGrid_ItemCreated" OnItemDataBound="rptSurfaceGrid_ItemDataBound" OnPreRender="rptSurfaceGrid_PreRender">
                        <HeaderTemplate>
                            <div class="table-responsive">
                            <table class="table table-striped table-hover table-condensed">
                                <thead>
                                    <tr>
                                        <th id="thStatus" runat="server">Status</th>
                                        <th><asp:CheckBox ID="chkBulkUpdateAll" runat="server" AutoPostBack="true" OnCheckedChanged="chkBulkUpdateAll_OnCheckedChanged" /></th>
                                        <asp:Repeater ID="rptHeaderCells" runat="server" DataSource='<%# GridFields(rpt0.DataSource) %>'>
                                            <ItemTemplate><th class="nowrap"><%# Server.HtmlEncode(((oSurfaceField)Container.DataItem).surfaceFieldDisplay) %></th></ItemTemplate>
                                        </asp:Repeater>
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
                                        <asp:Repeater ID="rptCells" runat="server" DataSource='<%# GridValues(Container.DataItem) %>'>
                                            <ItemTemplate><td class="nowrap"><%# Server.HtmlEncode((string)Container.DataItem) %></td></ItemTemplate>
                                        </asp:Repeater>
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
                                            <asp:LinkButton ID="lnkFiles" runat="server" CssClass="btn btn-default btn-xs" CommandArgument='<%# Eval("itemID") %>' OnClick="btnAttachments_Click">Files</asp:LinkButton>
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
                                        <asp:Repeater ID="rptFooterCells" runat="server" DataSource='<%# GridFields(rpt0.DataSource) %>'>
                                            <ItemTemplate><td class="nowrap"><%# FooterAggregate(Container.DataItem) %></td></ItemTemplate>
                                        </asp:Repeater>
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
