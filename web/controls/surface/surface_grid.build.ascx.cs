using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;

public partial class controls_surface_surface_grid
{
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
            BuildGridTabs();
        }
    }

    /// <summary>
    /// A tabbed grid: one repeater per active top-level tab, in sequence, with rpt0's templates and
    /// handlers. Each is "rpt" + the tab's recId, as KeepSelectedGridTab parses it to find the tab's
    /// place in #gSurfaceTabs; rpt0 becomes the first tab's, so the code that reads rpt0 reads it.
    /// </summary>
    private void BuildGridTabs()
    {
        ArrayList tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
        if (!MainGridOptions.isTabbed || tabs.Count == 0)
        {
            return;
        }
        int at = pnlSurfaceGrid.Controls.IndexOf(rpt0);
        pnlSurfaceGrid.Controls.Remove(rpt0);
        string list = "<ul id=\"gSurfaceTabs\" class=\"nav nav-tabs\">";
        foreach (oSurfaceField tab in tabs)
        {
            list += "<li" + (tab == tabs[0] ? " class=\"active\"" : "") + "><a href=\"#gTab" + tab.recId + "\" data-toggle=\"tab\">" + Server.HtmlEncode(tab.surfaceFieldDisplay) + "</a></li>";
        }
        pnlSurfaceGrid.Controls.AddAt(at++, new LiteralControl(list + "</ul><div class=\"tab-content\">"));
        foreach (oSurfaceField tab in tabs)
        {
            Repeater rpt = rpt0;
            if (tab != tabs[0])
            {
                rpt = new Repeater();
                rpt.HeaderTemplate = rpt0.HeaderTemplate;
                rpt.ItemTemplate = rpt0.ItemTemplate;
                rpt.FooterTemplate = rpt0.FooterTemplate;
                rpt.ItemCreated += rptSurfaceGrid_ItemCreatedCells;
                rpt.ItemDataBound += rptSurfaceGrid_ItemDataBound;
                rpt.PreRender += rptSurfaceGrid_PreRenderColumns;
            }
            rpt.ID = "rpt" + tab.recId;
            pnlSurfaceGrid.Controls.AddAt(at++, new LiteralControl("<div class=\"tab-pane" + (tab == tabs[0] ? " active" : "") + "\" id=\"gTab" + tab.recId + "\">"));
            pnlSurfaceGrid.Controls.AddAt(at++, rpt);
            pnlSurfaceGrid.Controls.AddAt(at++, new LiteralControl("</div>"));
        }
        pnlSurfaceGrid.Controls.AddAt(at, new LiteralControl("</div>"));
    }

    /// <summary>The grid fields a repeater shows: those under its tab when it is a tab's (rpt&lt;tab&gt;), else all.</summary>
    private ArrayList RepeaterFields(Repeater repeater)
    {
        int tabId = int.Parse(repeater.ID.Replace("rpt", ""));
        if (tabId == 0)
        {
            return GridFields;
        }
        System.Collections.Generic.Dictionary<int, int> parents = new System.Collections.Generic.Dictionary<int, int>();
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
        {
            parents[field.recId] = field.parentId;
        }
        ArrayList shown = new ArrayList();
        foreach (oSurfaceField field in GridFields)
        {
            int top = field.recId;
            while (parents.ContainsKey(top) && parents[top] != 0)
            {
                top = parents[top];
            }
            if (top == tabId)
            {
                shown.Add(field);
            }
        }
        return shown;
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
                input = new framework_library.SurfaceTextArea();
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

            // The chosen record's values go into lblC_<column><field>, as in the surface's own control.
            column.Controls.Add(new LiteralControl("<dl>"));
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId + ",1", "sequence", "pal_", false))
            {
                if (surfaceHandler.HasValue(field.surfaceFieldTypeId) || field.surfaceFieldTypeId == (int)pNums.FieldType.File)
                {
                    column.Controls.Add(new LiteralControl("<dt>" + Server.HtmlEncode(field.surfaceFieldDisplay) + "</dt><dd>"));
                    Label lblCompare = new Label();
                    lblCompare.ID = "lblC_" + i + field.surfaceFieldName;
                    column.Controls.Add(lblCompare);
                    column.Controls.Add(new LiteralControl("</dd>"));
                }
            }
            column.Controls.Add(new LiteralControl("</dl>"));

            pnlSurfaceCompare.Controls.Add(column);
        }
    }

    /// <summary>The surface's active grid fields in sequence: one column each.</summary>
    private ArrayList GridFields
    {
        get
        {
            if (gridFields == null)
            {
                gridFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isGrid", SurfaceApp.recId + ",1,1", "sequence", "pal_", false);
            }
            return gridFields;
        }
    }

    /// <summary>
    /// Each grid field's cells under the IDs the grid's code finds them by: the header th&lt;field&gt;,
    /// the footer tf&lt;field&gt; and, in a row, td&lt;field&gt; holding the label lbl&lt;field&gt; or, for a
    /// button, composite or file field, a link whose ID is the field name (btnAttachments_Click files
    /// the uploads under it). A button field named Debtors,
    /// Sales or Mediswitch runs that tenant button's handler, any other surfaceButton_Click. They are
    /// built from the fields, not the data, so a postback rebuilds the same rows; then the grid's own
    /// ItemCreated runs.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreatedCells(object sender, RepeaterItemEventArgs e)
    {
        PlaceHolder cells = (PlaceHolder)e.Item.FindControl("plcCells");
        if (cells != null)
        {
            foreach (oSurfaceField field in RepeaterFields((Repeater)sender))
            {
                cells.Controls.Add(FieldCell(e.Item.ItemType, field));
            }
        }
        rptSurfaceGrid_ItemCreated(sender, e);
    }

    private HtmlTableCell FieldCell(ListItemType itemType, oSurfaceField field)
    {
        string name = field.surfaceFieldName;
        if (itemType == ListItemType.Header)
        {
            HtmlTableCell th = new HtmlTableCell("th");
            th.ID = "th" + name;
            th.Attributes["class"] = "nowrap";
            th.InnerText = field.surfaceFieldDisplay;
            return th;
        }
        if (itemType == ListItemType.Footer)
        {
            HtmlTableCell tf = new HtmlTableCell("td");
            tf.ID = "tf" + name;
            tf.DataBinding += (s, a) => tf.InnerHtml = FooterAggregate(name);
            return tf;
        }
        HtmlTableCell td = new HtmlTableCell("td");
        td.ID = "td" + name;
        td.Attributes["class"] = "nowrap";
        td.DataBinding += (s, a) => td.Visible = CellVisible("th" + name);
        if (field.surfaceFieldTypeId == (int)pNums.FieldType.Button || field.surfaceFieldTypeId == (int)pNums.FieldType.Composite || field.surfaceFieldTypeId == (int)pNums.FieldType.File)
        {
            LinkButton link = new LinkButton();
            link.ID = name;
            link.CssClass = "btn btn-default btn-xs";
            link.CausesValidation = false;
            link.Text = Server.HtmlEncode(field.controlText != "" ? field.controlText : field.surfaceFieldDisplay);
            link.DataBinding += (s, a) => link.CommandArgument = DataBinder.Eval(((RepeaterItem)link.NamingContainer).DataItem, "itemID").ToString();
            if (field.surfaceFieldTypeId == (int)pNums.FieldType.Composite)
            {
                link.Click += btnComposite_Click;
            }
            else if (field.surfaceFieldTypeId == (int)pNums.FieldType.File)
            {
                link.Click += btnAttachments_Click;
            }
            else if (name == "Debtors")
            {
                link.Click += btnDebtors_Click;
            }
            else if (name == "Sales")
            {
                link.Click += btnSales_Click;
            }
            else if (name == "Mediswitch")
            {
                link.Click += btnMediswitch_Click;
            }
            else if (name != "ApplicantInformation_ApplicantInformation_SBFCandidateReport" && name != "ProfileHeader_SBFCandidateReport")
            {
                // The report links are hooked (and made full postbacks) by rptSurfaceGrid_ItemCreated.
                link.Click += surfaceButton_Click;
            }
            td.Controls.Add(link);
        }
        else
        {
            Label label = new Label();
            label.ID = "lbl" + name;
            label.DataBinding += (s, a) =>
            {
                DataRowView row = (DataRowView)((RepeaterItem)label.NamingContainer).DataItem;
                label.Text = row.Row.Table.Columns.Contains(name) ? Server.HtmlEncode(row[name].ToString()) : "";
            };
            td.Controls.Add(label);
            // Row edit (SetRowMode) hides the label and shows the field's editor, filled from the record.
            td.Controls.Add(new Label { ID = "lblToSort" + name, CssClass = "noShow" });
            td.Controls.Add(RowEditor(field));
        }
        return td;
    }

    /// <summary>
    /// The hidden editor of a row cell, of the type SetRowMode (and SaveSurfaceGrid) casts to, as in
    /// a surface's own grid: named after the field, a date's box inside its "input-group date" div,
    /// a check box with its display copy lblchk&lt;field&gt;.
    /// </summary>
    private Control RowEditor(oSurfaceField field)
    {
        string name = field.surfaceFieldName;
        switch ((pNums.FieldType)field.surfaceFieldTypeId)
        {
            case pNums.FieldType.Text:
            case pNums.FieldType.AlphaNumeric:
            case pNums.FieldType.Number:
            case pNums.FieldType.Decimal:
                return new TextBox { ID = name, CssClass = "form-control input-sm noShow" };
            case pNums.FieldType.Date:
                HtmlGenericControl date = new HtmlGenericControl("div");
                date.Attributes["class"] = "input-group date noShow";
                date.Controls.Add(new TextBox { ID = name, CssClass = "form-control input-sm noShow" });
                return date;
            case pNums.FieldType.Lookup:
            case pNums.FieldType.MultiSelect:
                ListControl list = new DropDownList { CssClass = "form-control input-sm noShow" };
                if (field.surfaceFieldTypeId == (int)pNums.FieldType.Lookup)
                {
                    list.Items.Add(new ListItem("Select...", "0"));
                }
                else
                {
                    list = new framework_library.SurfaceListBox { SelectionMode = ListSelectionMode.Multiple, CssClass = "form-control input-sm", Visible = false };
                }
                list.ID = name;
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,isActive", field.lookupCategory + ",1", "recId", "pal_", false))
                {
                    list.Items.Add(new ListItem(lookup.display, lookup.recId.ToString()));
                }
                return list;
            case pNums.FieldType.TextArea:
                HtmlTextArea memo = new HtmlTextArea { ID = name };
                memo.Attributes["class"] = "form-control input-sm noShow";
                return memo;
            case pNums.FieldType.Boolean:
                PlaceHolder boxes = new PlaceHolder();
                boxes.Controls.Add(new CheckBox { ID = "lblchk" + name, Enabled = false, CssClass = "noShow" });
                boxes.Controls.Add(new CheckBox { ID = name, CssClass = "noShow", Visible = false });
                return boxes;
        }
        return new PlaceHolder();
    }

    /// <summary>
    /// A column the grid marks data-visible="false" on its header (the STUD-1 profile columns) is
    /// hidden with all its cells.
    /// </summary>
    protected void rptSurfaceGrid_PreRenderColumns(object sender, EventArgs e)
    {
        rptSurfaceGrid_PreRender(sender, e);
        Repeater rpt = (Repeater)sender;
        if (rpt.Controls.Count == 0)
        {
            return;
        }
        foreach (oSurfaceField field in RepeaterFields(rpt))
        {
            HtmlTableCell th = rpt.Controls[0].FindControl("th" + field.surfaceFieldName) as HtmlTableCell;
            if (th == null || th.Attributes["data-visible"] != "false")
            {
                continue;
            }
            foreach (Control item in rpt.Controls)
            {
                foreach (string id in new[] { "th", "td", "tf" })
                {
                    HtmlTableCell cell = item.FindControl(id + field.surfaceFieldName) as HtmlTableCell;
                    if (cell != null)
                    {
                        cell.Style["display"] = "none";
                    }
                }
            }
        }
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

    protected string FooterAggregate(string fieldName)
    {
        if (!SurfaceGridTotals.ContainsKey(fieldName))
        {
            return "";
        }
        return "Total " + getTotalFor(fieldName, "N2") + "<br />Average " + getAverageFor(fieldName, "N2");
    }
}
