/*
 * Generates a surface's own user control by reading a template, replacing its comment markers with
 * grid, filter, compare, form, view and bulk-edit markup, and writing the result under the
 * surface's name. BuildSurfaceAppTemplate loads the surface's active fields once, in sequence
 * order, and hands the same list to every builder. The form and view builders walk that list as a
 * tree by parentId, each with its own Hashtable of rendered recIds, so every field appears once
 * per section. A child-grid field recurses into the child surface's fields to emit a nested
 * repeater, compare panel and single-row view. Control IDs are composed from field names and
 * record ids, so field names must be unique within a surface, and changing any ID prefix here
 * changes what the page code can find.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;

namespace framework_business
{
    /// <summary>
    /// Builds a surface's own control, ~/controls/surface/&lt;name&gt;.ascx, from module 10's
    /// template: the template's #markers are filled with the controls its active fields need,
    /// under the IDs the surface control's code looks them up by.
    /// </summary>
    public static class surfaceHandler
    {
        /// <summary>
        /// Returns at once, keeping the existing file, when overwrite is false and the control
        /// already exists; otherwise the whole file is rewritten. The paths go through MapPath, and
        /// the name is appended directly, so surfacePath must end with a slash:
        /// "~/controls/surface/" plus "Visits" gives "~/controls/surface/Visits.ascx".
        /// </summary>
        public static void BuildSurfaceAppTemplate(oSurface surface, string templatePath, string surfacePath, bool overwrite)
        {
            string target = HttpContext.Current.Server.MapPath(surfacePath + surface.name + ".ascx");
            if (!overwrite && File.Exists(target))
            {
                return;
            }

            // Loaded once and shared by every builder, so the grid, form, view and bulk sections
            // list the same fields in the same order. The criteria pair the columns
            // surfaceId,isActive with the values recId,1, sorted by sequence.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surface.recId + ",1", "sequence", "pal_", false);
            // Grid aggregate rows for this surface; only BuildGridFoot reads them, to decide which
            // footer cells show totals.
            ArrayList aggregates = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surface.recId.ToString(), "", "pal_", false);

            // The template is read fresh on every build, so edits to it reach each surface on its
            // next rebuild.
            string markup = File.ReadAllText(HttpContext.Current.Server.MapPath(templatePath));
            // With compare columns configured, the template's compare link loses its
            // Visible="false". The match is on that exact attribute text, so if the template words
            // it differently the link stays hidden.
            if (surface.columnCount > 0)
            {
                markup = markup.Replace("Visible=\"false\" OnClick=\"lnkCompareView_Click\"", "OnClick=\"lnkCompareView_Click\"");
            }
            // Each marker is replaced wherever it occurs, and a marker absent from the template
            // produces nothing. The modal wrapper is emitted only when isModal is set; otherwise
            // both its opening and closing parts are empty and the form sits inline.
            markup = markup
                .Replace("<%--#NAME--%>", surface.name)
                .Replace("<%--#TITLE--%>", Enc(surface.surface))
                .Replace("<%--#FILTERS--%>", BuildFilters(fields))
                .Replace("<%--#GRIDHEAD--%>", BuildGridHead(fields))
                .Replace("<%--#GRIDROW--%>", BuildGridRow(fields))
                .Replace("<%--#GRIDFOOT--%>", BuildGridFoot(fields, aggregates))
                .Replace("<%--#COMPARE--%>", BuildCompare(surface, fields, ""))
                .Replace("<%--#FORMOPEN--%>", surface.isModal ? "<div class=\"modal fade\" id=\"modSurfaceForm" + surface.name + "\" tabindex=\"-1\" role=\"dialog\"><div class=\"modal-dialog modal-lg\" role=\"document\"><div class=\"modal-content\"><div class=\"modal-body\">" : "")
                .Replace("<%--#FORMCLOSE--%>", surface.isModal ? "</div></div></div></div>" : "")
                .Replace("<%--#FORMTABS--%>", BuildTabs(fields, "f"))
                .Replace("<%--#FORM--%>", BuildForm(surface, fields))
                .Replace("<%--#VIEWTABS--%>", BuildTabs(fields, "v"))
                .Replace("<%--#VIEW--%>", BuildView(surface, fields))
                .Replace("<%--#BULK--%>", BuildBulk(fields));
            // Taken just before the write, so the wait loop compares the compiled assembly's time
            // against a moment no later than the new file.
            DateTime written = DateTime.UtcNow;
            File.WriteAllText(target, markup);

            // Mono notices a rewritten file a moment later and serves the old control until then, so
            // the page the designer returns to would lack the change: wait for the rebuilt control.
            string virtualPath = surfacePath + surface.name + ".ascx";
            // Polls at most 50 times at 100 ms, so it waits about five seconds at most and then
            // returns even if the compiled assembly is still older. GetCompiledType compiles the
            // control again when its file has changed.
            for (int i = 0; i < 50 && File.GetLastWriteTimeUtc(System.Web.Compilation.BuildManager.GetCompiledType(virtualPath).Assembly.Location) < written; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        #region Field types

        /// <summary>
        /// A tab is any field of type 1. A tab whose parentId is not 0 is skipped by every builder,
        /// so its children are reached only by the final catch-all passes.
        /// </summary>
        private static bool IsTab(oSurfaceField f)
        {
            return f.surfaceFieldTypeId == (int)pNums.FieldType.Tab;
        }

        /// <summary>
        /// Field panels (2) and closed sections (29) render the same way, as a panel in its own
        /// update panel, and both get the add-field inline button.
        /// </summary>
        private static bool IsGroup(oSurfaceField f)
        {
            return f.surfaceFieldTypeId == (int)pNums.FieldType.FieldPanel || f.surfaceFieldTypeId == (int)pNums.SurfaceFieldType.ClosedSection;
        }

        // Types whose value is shown as text in a grid cell, a view label and a compare label.
        public static bool HasValue(int typeId)
        {
            switch ((pNums.FieldType)typeId)
            {
                case pNums.FieldType.Text:
                case pNums.FieldType.Number:
                case pNums.FieldType.Decimal:
                case pNums.FieldType.Lookup:
                case pNums.FieldType.Date:
                case pNums.FieldType.Boolean:
                case pNums.FieldType.TextArea:
                case pNums.FieldType.MultiSelect:
                case pNums.FieldType.Radio:
                case pNums.FieldType.CheckList:
                case pNums.FieldType.Calculation:
                case pNums.FieldType.DateRange:
                case pNums.FieldType.Upload:
                case pNums.FieldType.ThreeSplitLookup:
                case pNums.FieldType.rcEMail:
                case pNums.FieldType.AlphaNumeric:
                case pNums.FieldType.Percentage:
                case pNums.FieldType.PhoneNumber:
                case pNums.FieldType.PhoneMobile:
                case pNums.FieldType.FormattedDiagnosis:
                case pNums.FieldType.MultiTextField:
                case pNums.FieldType.TextList:
                case pNums.FieldType.UrlList:
                case pNums.FieldType.TependableList:
                case pNums.FieldType.RadioButtonList:
                case pNums.FieldType.MultiEntryBoolean:
                case pNums.FieldType.RadEditor:
                    return true;
            }
            return false;
        }

        // Grid columns: the value types plus the per-row buttons of files, notes, images and composites.
        private static bool IsGridColumn(oSurfaceField f)
        {
            if (!f.isGrid)
            {
                return false;
            }
            // Files, notes, images and composites have no text value but still get a column, for
            // their row buttons.
            switch ((pNums.FieldType)f.surfaceFieldTypeId)
            {
                case pNums.FieldType.File:
                case pNums.FieldType.MultiButtonNotes:
                case pNums.FieldType.Image:
                case pNums.FieldType.Composite:
                    return true;
            }
            return HasValue(f.surfaceFieldTypeId);
        }

        #endregion

        #region Filters, bulk update and compare

        // divFilter_<field> holding the list box colFilter_<field>, as BindSurfaceGridColumnFilters finds them.
        private static string BuildFilters(ArrayList fields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField f in fields)
            {
                // Tabs and groups are skipped even when flagged, since they hold no value to
                // filter on.
                if (!f.isFilter || IsTab(f) || IsGroup(f))
                {
                    continue;
                }
                sb.AppendLine("<div id=\"divFilter_" + f.surfaceFieldName + "\" runat=\"server\" class=\"col-sm-3 form-group\">");
                sb.AppendLine("<label>" + Enc(f.surfaceFieldDisplay) + "</label>");
                sb.AppendLine("<fw:SurfaceListBox ID=\"colFilter_" + f.surfaceFieldName + "\" runat=\"server\" SelectionMode=\"Multiple\" Rows=\"5\" CssClass=\"form-control\" />");
                sb.AppendLine("</div>");
            }
            return sb.ToString();
        }

        // bulk_<field> of the types the bulk save reads and ClearBulkUpdate empties.
        private static string BuildBulk(ArrayList fields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField f in fields)
            {
                if (!f.enableBulkUpdate || f.surfaceFieldName == "ParentSurfaceItemId")
                {
                    continue;
                }
                string id = "bulk_" + f.surfaceFieldName;
                string input;
                // Only number, decimal, date, text-area and lookup fields get an input. Any other
                // flagged type hits default, whose continue moves on to the next field, so it adds
                // no empty form group.
                switch ((pNums.FieldType)f.surfaceFieldTypeId)
                {
                    case pNums.FieldType.Number:
                    case pNums.FieldType.Decimal:
                    case pNums.FieldType.Date:
                        input = "<asp:TextBox ID=\"" + id + "\" runat=\"server\" CssClass=\"form-control\" />";
                        break;
                    case pNums.FieldType.TextArea:
                        // The bulk save reads and clears a TextBox here.
                        input = "<fw:SurfaceTextArea ID=\"" + id + "\" runat=\"server\" CssClass=\"form-control\" Rows=\"3\" />";
                        break;
                    case pNums.FieldType.Lookup:
                        // The list starts with the Select... item valued 0, followed by the
                        // category's active lookups.
                        input = "<asp:DropDownList ID=\"" + id + "\" runat=\"server\" CssClass=\"form-control\">" + ListItems(f, true) + "</asp:DropDownList>";
                        break;
                    default:
                        continue;
                }
                sb.AppendLine("<div class=\"form-group\"><label>" + Enc(f.surfaceFieldDisplay) + "</label>" + input + "</div>");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compare columns 1..columnCount: ddlCompare_&lt;col&gt;__&lt;surfaceId&gt;[__&lt;parent field&gt;] with the
        /// edit and clone links the handlers pair with it by ID, over the labels
        /// lblC_&lt;col&gt;&lt;field&gt;[__&lt;parent field&gt;]. A child's columns (parentField set) use the child handlers.
        /// </summary>
        private static string BuildCompare(oSurface surface, ArrayList fields, string parentField)
        {
            // With a columnCount of 0 the loop never runs and the method returns an empty string.
            StringBuilder sb = new StringBuilder();
            string suffix = parentField == "" ? "" : "__" + parentField;
            string child = parentField == "" ? "" : "Child";
            // Splits Bootstrap's twelve grid columns: 3 compare columns give col-sm-4 and 5 give
            // col-sm-2, while 13 would give 0, which is raised to 1.
            int width = Math.Max(1, 12 / Math.Max(1, surface.columnCount));
            for (int col = 1; col <= surface.columnCount; col++)
            {
                // For example, column 2 of surface 7 under parent field Kids gives _2__7__Kids, so
                // ddlCompare_2__7__Kids, lnkEdit_2__7__Kids and lnkClone_2__7__Kids share one
                // suffix.
                string key = "_" + col + "__" + surface.recId + suffix;
                sb.AppendLine("<div class=\"col-sm-" + width + "\">");
                sb.AppendLine("<asp:DropDownList ID=\"ddlCompare" + key + "\" runat=\"server\" CssClass=\"form-control\" AutoPostBack=\"true\" OnSelectedIndexChanged=\"ddlCompare_SelectedIndexChanged\" />");
                sb.AppendLine("<asp:LinkButton ID=\"lnkEdit" + key + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" CausesValidation=\"false\" OnClick=\"lnkEditCompare" + child + "_Click\">Edit</asp:LinkButton>");
                sb.AppendLine("<asp:LinkButton ID=\"lnkClone" + key + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" CausesValidation=\"false\" OnClick=\"lnkCloneCompare" + child + "_Click\">Clone</asp:LinkButton>");
                sb.AppendLine("<dl>");
                foreach (oSurfaceField f in fields)
                {
                    // Files get a label too, even though HasValue excludes them.
                    if (!HasValue(f.surfaceFieldTypeId) && f.surfaceFieldTypeId != (int)pNums.FieldType.File)
                    {
                        continue;
                    }
                    // The column number and the field name are joined with no separator, so the
                    // field Weight in column 2 under Kids becomes lblC_2Weight__Kids.
                    sb.AppendLine("<dt>" + Enc(f.surfaceFieldDisplay) + "</dt><dd><asp:Label ID=\"lblC_" + col + f.surfaceFieldName + suffix + "\" runat=\"server\" /></dd>");
                }
                sb.AppendLine("</dl>");
                sb.AppendLine("</div>");
            }
            return sb.ToString();
        }

        #endregion

        #region Grid

        private static string BuildGridHead(ArrayList fields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField f in fields)
            {
                if (IsGridColumn(f))
                {
                    // The display text is encoded; the row builder produces the matching cell for
                    // each header.
                    sb.AppendLine("<th class=\"nowrap\">" + Enc(f.surfaceFieldDisplay) + "</th>");
                }
            }
            return sb.ToString();
        }

        private static string BuildGridFoot(ArrayList fields, ArrayList aggregates)
        {
            // Produces one cell per grid column, the same count as BuildGridRow, so the totals sit
            // under their columns.
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField f in fields)
            {
                if (!IsGridColumn(f))
                {
                    continue;
                }
                bool totalled = false;
                // Any aggregate row whose surfaceFieldId is the field's recId marks the column.
                // Several rows for one field still produce one cell.
                foreach (oSurfaceGridAggregate a in aggregates)
                {
                    if (a.surfaceFieldId == f.recId)
                    {
                        totalled = true;
                    }
                }
                if (totalled)
                {
                    // SetAggregates keys a field only when the grid options ask for totals.
                    string n = f.surfaceFieldName;
                    // This expression runs when the footer binds. It uses the SurfaceGridTotals,
                    // getTotalFor and getAverageFor members of the page code that hosts the
                    // template, and formats both numbers with N2, two decimal places.
                    sb.AppendLine("<td class=\"nowrap\"><%# SurfaceGridTotals.ContainsKey(\"" + n + "\") ? \"Total \" + getTotalFor(\"" + n + "\", \"N2\") + \"<br />Average \" + getAverageFor(\"" + n + "\", \"N2\") : \"\" %></td>");
                }
                else
                {
                    // An empty cell keeps later columns in place under their headers.
                    sb.AppendLine("<td></td>");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The cells of one row: lblToSort&lt;field&gt; and lbl&lt;field&gt; with the value, and for the
        /// types the row-edit code switches, the hidden input &lt;field&gt; (lblchk&lt;field&gt; for a
        /// checkbox, the date box inside its "input-group date" div). Files, notes, images and
        /// composites get their row buttons.
        /// </summary>
        private static string BuildGridRow(ArrayList fields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField f in fields)
            {
                if (!IsGridColumn(f))
                {
                    continue;
                }
                string n = f.surfaceFieldName;
                // A data-binding expression, so the value is read and encoded when each row binds.
                // It calls Eval on a column named after the field, so the bound data must include
                // that column.
                string value = "<%# System.Web.HttpUtility.HtmlEncode(Convert.ToString(Eval(\"" + n + "\"))) %>";
                // Every row button carries the row's itemID as its command argument and skips
                // validation, so it works while other inputs are invalid.
                string item = "CommandArgument='<%# Eval(\"itemID\") %>' CausesValidation=\"false\"";
                sb.Append("<td>");
                switch ((pNums.FieldType)f.surfaceFieldTypeId)
                {
                    case pNums.FieldType.File:
                        sb.Append("<asp:LinkButton ID=\"" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" " + item + " OnClick=\"btnAttachments_Click\">Files</asp:LinkButton>");
                        break;
                    case pNums.FieldType.MultiButtonNotes:
                        // The notes button is keyed by the field's recId rather than its name.
                        sb.Append("<asp:LinkButton ID=\"lnkNote_" + f.recId + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" " + item + " OnClick=\"btnNotes_Click\">Notes</asp:LinkButton>");
                        break;
                    case pNums.FieldType.Image:
                        // The image button carries the row id and the field's recId as data
                        // attributes instead of a command argument.
                        sb.Append("<asp:LinkButton ID=\"imgEdit" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" data-id='<%# Eval(\"itemID\") %>' data-fieldId=\"" + f.recId + "\" CausesValidation=\"false\" OnClick=\"surfaceImageEdit_Click\">Image</asp:LinkButton>");
                        break;
                    case pNums.FieldType.Composite:
                        sb.Append("<asp:LinkButton ID=\"" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" " + item + " OnClick=\"btnComposite_Click\">Open</asp:LinkButton>");
                        break;
                    case pNums.FieldType.Boolean:
                        sb.Append("<asp:Label ID=\"lblToSort" + n + "\" runat=\"server\" CssClass=\"noShow\" />");
                        sb.Append("<asp:Label ID=\"lbl" + n + "\" runat=\"server\" />");
                        // The visible checkbox is disabled and is ticked only when the value's
                        // text is exactly 1.
                        sb.Append("<asp:CheckBox ID=\"lblchk" + n + "\" runat=\"server\" Enabled=\"false\" Checked='<%# Convert.ToString(Eval(\"" + n + "\")) == \"1\" %>' />");
                        // The editable box takes the plain field ID that RowEditor gives other
                        // types, and starts with Visible set to false.
                        sb.Append("<asp:CheckBox ID=\"" + n + "\" runat=\"server\" CssClass=\"noShow\" Visible=\"false\" />");
                        break;
                    default:
                        sb.Append("<asp:Label ID=\"lblToSort" + n + "\" runat=\"server\" CssClass=\"noShow\" Text='" + value + "' />");
                        sb.Append("<asp:Label ID=\"lbl" + n + "\" runat=\"server\" Text='" + value + "' />");
                        sb.Append(RowEditor(f));
                        break;
                }
                sb.AppendLine("</td>");
            }
            return sb.ToString();
        }

        // The hidden input a row shows in edit mode, of the type SetRowMode casts to.
        private static string RowEditor(oSurfaceField f)
        {
            // Only these types get a row editor; every other type returns an empty string, so its
            // cell has nothing to switch to in edit mode.
            string n = f.surfaceFieldName;
            switch ((pNums.FieldType)f.surfaceFieldTypeId)
            {
                case pNums.FieldType.Text:
                case pNums.FieldType.AlphaNumeric:
                case pNums.FieldType.Number:
                case pNums.FieldType.Decimal:
                    // Text, alphanumeric, number and decimal all share one plain text box, hidden
                    // by noShow.
                    return "<asp:TextBox ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control input-sm noShow\" />";
                case pNums.FieldType.Lookup:
                    return "<asp:DropDownList ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control input-sm noShow\">" + ListItems(f, true) + "</asp:DropDownList>";
                case pNums.FieldType.MultiSelect:
                    // The multi-select starts with Visible set to false, unlike the noShow class
                    // the other editors use, and has no Select... item.
                    return "<fw:SurfaceListBox ID=\"" + n + "\" runat=\"server\" SelectionMode=\"Multiple\" CssClass=\"form-control input-sm\" Visible=\"false\">" + ListItems(f, false) + "</fw:SurfaceListBox>";
                case pNums.FieldType.Date:
                    // The wrapper div is runat=server with no ID of its own, so the date box is
                    // found by its own ID.
                    return "<div runat=\"server\" class=\"input-group date noShow\"><asp:TextBox ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control input-sm noShow\" /></div>";
                case pNums.FieldType.TextArea:
                    return "<textarea id=\"" + n + "\" runat=\"server\" class=\"form-control input-sm noShow\"></textarea>";
            }
            return "";
        }

        /// <summary>
        /// A child grid of field f in its panel pnlSurfaceGrid_[v]&lt;surfaceId&gt;_&lt;field&gt;: one
        /// repeater (the code binds each Repeater directly in the panel) with the header's
        /// hfChildSurfaceId, th*/tf* cells for the column permissions and the child row links.
        /// lnkEdit and lnkSaveRow take their row from Parent.Parent, the other links from Parent.
        /// </summary>
        private static string BuildChildGrid(string repeaterId, oSurface child, ArrayList childFields)
        {
            StringBuilder sb = new StringBuilder();
            string item = "CommandArgument='<%# Eval(\"itemID\") %>' CausesValidation=\"false\"";
            bool hasParentLink = false;
            // Scans every child field. Only if one is named ParentSurfaceItemId does the hidden
            // field below bind to that column; otherwise it holds a fixed 0, so no Eval is issued
            // for a column the rows lack.
            foreach (oSurfaceField f in childFields)
            {
                if (f.surfaceFieldName == "ParentSurfaceItemId")
                {
                    hasParentLink = true;
                }
            }
            // The repeater ID comes from the caller, which makes it unique by child name and
            // field, for example rptVisitChild0Kids.
            sb.AppendLine("<asp:Repeater ID=\"" + repeaterId + "\" runat=\"server\" OnItemDataBound=\"rptSurfaceChildGrid_ItemDataBound\" OnPreRender=\"rptSurfaceChildGrid_PreRender\">");
            // The child's recId is written into the markup when the control is generated, so a
            // recreated child surface needs the control rebuilt.
            sb.AppendLine("<HeaderTemplate><asp:HiddenField ID=\"hfChildSurfaceId\" runat=\"server\" Value=\"" + child.recId + "\" />");
            sb.AppendLine("<div class=\"table-responsive\"><table class=\"table table-condensed table-hover\"><thead><tr>");
            // The child reuses the parent's head, row and foot builders, so child cells follow the
            // same column and ID rules.
            sb.Append(BuildGridHead(childFields));
            // These six header cells line up with the six action cells in each row and the six in
            // the footer; changing one set without the others shifts the columns.
            sb.AppendLine("<th id=\"thView\" runat=\"server\"></th><th id=\"thEdit\" runat=\"server\">Edit</th><th id=\"thDelete\" runat=\"server\"></th><th id=\"thRemove\" runat=\"server\"></th><th id=\"thClone\" runat=\"server\"></th><th></th>");
            sb.AppendLine("</tr></thead><tbody></HeaderTemplate>");
            sb.AppendLine("<ItemTemplate><tr>");
            sb.Append(BuildGridRow(childFields));
            sb.AppendLine("<td><asp:LinkButton ID=\"lnkView\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" " + item + " OnClick=\"lnkViewChild_Click\">View</asp:LinkButton></td>");
            // This cell is runat=server, which places a control between these buttons and the
            // repeater item; that extra level is why their row is reached through Parent.Parent.
            sb.AppendLine("<td runat=\"server\" class=\"nowrap\"><asp:LinkButton ID=\"lnkEdit\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" " + item + " OnClick=\"lnkEditChild_Click\">Edit</asp:LinkButton><asp:LinkButton ID=\"lnkSaveRow\" runat=\"server\" CssClass=\"btn btn-primary btn-xs noShow\" " + item + " OnClick=\"lnkSaveRowChild_Click\">Save</asp:LinkButton></td>");
            sb.AppendLine("<td><asp:LinkButton ID=\"lnkCancel\" runat=\"server\" CssClass=\"btn btn-default btn-xs noShow\" " + item + " OnClick=\"lnkCancelChild_Click\">Cancel</asp:LinkButton></td>");
            sb.AppendLine("<td><asp:LinkButton ID=\"lnkRemove\" runat=\"server\" CssClass=\"btn btn-danger btn-xs\" " + item + " OnClientClick=\"return confirm('Remove this record?');\" OnClick=\"lnkRemoveChild_Click\">Remove</asp:LinkButton></td>");
            sb.AppendLine("<td><asp:LinkButton ID=\"lnkClone\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" " + item + " OnClick=\"lnkCloneChild_Click\">Clone</asp:LinkButton></td>");
            sb.Append("<td>");
            // The user-link button is emitted only when the child surface has linkUser set.
            if (child.linkUser)
            {
                sb.Append("<asp:LinkButton ID=\"lnkUserLink\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" " + item + " OnClick=\"lnkUserLinkChild_Click\"><span class=\"fa fa-users\"></span></asp:LinkButton>");
            }
            sb.Append("<asp:HiddenField ID=\"hfParentSurfaceItemId\" runat=\"server\" Value=" + (hasParentLink ? "'<%# Eval(\"ParentSurfaceItemId\") %>'" : "\"0\"") + " />");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr></ItemTemplate>");
            sb.AppendLine("<FooterTemplate></tbody><tfoot><tr>");
            // Aggregates are queried separately for the child surface, so the child's totals
            // follow its own aggregate rows.
            ArrayList aggregates = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", child.recId.ToString(), "", "pal_", false);
            sb.Append(BuildGridFoot(childFields, aggregates));
            sb.AppendLine("<td id=\"tfView\" runat=\"server\"></td><td id=\"tfEdit\" runat=\"server\"></td><td></td><td id=\"tfRemove\" runat=\"server\"></td><td id=\"tfClone\" runat=\"server\"></td><td></td>");
            sb.AppendLine("</tr></tfoot></table></div></FooterTemplate>");
            sb.AppendLine("</asp:Repeater>");
            return sb.ToString();
        }

        #endregion

        #region Form

        // li_f<tab> / li_v<tab> with the step label lbl_f<tab>; panes are tabf<recId> / tabv<recId>.
        private static string BuildTabs(ArrayList fields, string pre)
        {
            // pre is f for the form's tab list or v for the view's; it goes into every ID and
            // anchor, keeping the two lists distinct within one control.
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (oSurfaceField t in fields)
            {
                // Only top-level tabs are listed, matching the panes that BuildForm and BuildView
                // create.
                if (t.parentId != 0 || !IsTab(t))
                {
                    continue;
                }
                // The form shows its first tab by script (showKeptTabs, or the server's tab script, which
                // must find the tab not yet shown to record it), so only the view's starts active.
                sb.Append("<li id=\"li_" + pre + t.surfaceFieldName + "\" runat=\"server\" class=\"tb-item" + (first && pre == "v" ? " active" : "") + "\">");
                sb.Append("<a href=\"#tab" + pre + t.recId + "\" data-toggle=\"tab\">");
                if (pre == "f")
                {
                    // Only the form's tab text is a server label, lbl_f<tab>, so it can be changed
                    // at run time; the view's is static encoded text.
                    sb.Append("<asp:Label ID=\"lbl_f" + t.surfaceFieldName + "\" runat=\"server\">" + Enc(t.surfaceFieldDisplay) + "</asp:Label>");
                }
                else
                {
                    sb.Append(Enc(t.surfaceFieldDisplay));
                }
                sb.AppendLine("</a></li>");
                // Cleared after the first tab, so at most one view tab is marked active.
                first = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Tabs (type 1 at the top) as panes holding their groups and fields; a group (divf&lt;group&gt;)
        /// sits in its update panel up&lt;group&gt;. Fields outside any tab follow, then fields whose
        /// parent is not shown. In a wizard a tab's fields validate in the group f&lt;tab&gt;, the group the
        /// wizard buttons are given; otherwise in the default group that Save validates.
        /// </summary>
        private static string BuildForm(oSurface surface, ArrayList fields)
        {
            StringBuilder sb = new StringBuilder();
            Hashtable done = new Hashtable();
            // Every action named Copy is loaded once per build; FormField adds a Copy button to
            // any field whose action equals one of their recIds.
            ArrayList copyActions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "action", "Copy", "", "pal_", false);
            foreach (oSurfaceField t in fields)
            {
                if (t.parentId != 0 || !IsTab(t))
                {
                    continue;
                }
                // The tab is marked before its children render, so the later passes never draw it
                // again.
                done[t.recId] = true;
                sb.AppendLine("<div class=\"tab-pane\" id=\"tabf" + t.recId + "\">");
                sb.AppendLine(InlineButtons(t));
                // In a wizard the validation group is f plus the tab name, for example fDetails;
                // otherwise it is empty, which is the default group.
                sb.Append(FormChildren(surface, fields, t.recId, surface.isWizzard ? "f" + t.surfaceFieldName : "", copyActions, done));
                if (!surface.isWizzard)
                {
                    // SetTabsVisibleNoWizard writes the tab's position into f<tab>Hidden and hides the arrows at the ends.
                    string move = "setCurrentTab(parseInt($('.f" + t.surfaceFieldName + "Hidden').first().text(), 10) {0}); return false;";
                    sb.AppendLine("<div class=\"clearfix\">");
                    sb.AppendLine("<span id=\"f" + t.surfaceFieldName + "Hidden\" runat=\"server\" class=\"noShow f" + t.surfaceFieldName + "Hidden\"></span>");
                    // For example, with 2 in the hidden span, Previous calls setCurrentTab(1) and
                    // Next calls setCurrentTab(3).
                    sb.AppendLine("<a id=\"btn" + t.surfaceFieldName + "Left\" runat=\"server\" href=\"javascript:void(0);\" class=\"btn btn-default btn-sm pull-left\" onclick=\"" + string.Format(move, "- 1") + "\">&laquo; Previous</a>");
                    sb.AppendLine("<a id=\"btn" + t.surfaceFieldName + "Right\" runat=\"server\" href=\"javascript:void(0);\" class=\"btn btn-default btn-sm pull-right\" onclick=\"" + string.Format(move, "+ 1") + "\">Next &raquo;</a>");
                    sb.AppendLine("</div>");
                }
                sb.AppendLine("</div>");
            }
            // The second pass renders fields and groups with parentId 0 that are not tabs, always
            // in the default validation group.
            sb.Append(FormChildren(surface, fields, 0, "", copyActions, done));
            // The last pass picks up whatever the tree walks missed, such as fields under a nested
            // tab or a parent that is not active, in sequence order. A group found here renders
            // its own children with it.
            foreach (oSurfaceField f in fields)
            {
                if (!done.ContainsKey(f.recId) && !IsTab(f))
                {
                    sb.Append(IsGroup(f) ? FormGroup(surface, fields, f, "", copyActions, done) : FormField(surface, f, "", copyActions, done));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Renders the direct children of parentId in sequence order, recursing through groups.
        /// Because FormGroup marks a group as done before it descends, a parentId cycle stops at
        /// the first repeated group instead of recursing forever.
        /// </summary>
        private static string FormChildren(oSurface surface, ArrayList fields, int parentId, string validation, ArrayList copyActions, Hashtable done)
        {
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField f in fields)
            {
                if (f.parentId != parentId || IsTab(f) || done.ContainsKey(f.recId))
                {
                    continue;
                }
                sb.Append(IsGroup(f) ? FormGroup(surface, fields, f, validation, copyActions, done) : FormField(surface, f, validation, copyActions, done));
            }
            return sb.ToString();
        }

        private static string FormGroup(oSurface surface, ArrayList fields, oSurfaceField g, string validation, ArrayList copyActions, Hashtable done)
        {
            // Marked before the children render, so a child that names this group's parent cannot
            // bring it back.
            done[g.recId] = true;
            StringBuilder sb = new StringBuilder();
            // The update panel is Conditional, so it refreshes only on its own postbacks or
            // explicit updates, not on every partial postback of the page.
            sb.AppendLine("<asp:UpdatePanel ID=\"up" + g.surfaceFieldName + "\" runat=\"server\" UpdateMode=\"Conditional\"><ContentTemplate>");
            sb.AppendLine("<div id=\"divf" + g.surfaceFieldName + "\" runat=\"server\" class=\"panel panel-default\">");
            sb.AppendLine("<div class=\"panel-heading clearfix\">" + InlineButtons(g) + Enc(g.surfaceFieldDisplay) + "</div>");
            sb.AppendLine("<div class=\"panel-body\">");
            sb.Append(FormChildren(surface, fields, g.recId, validation, copyActions, done));
            sb.AppendLine("</div>");
            sb.AppendLine("</div>");
            sb.AppendLine("</ContentTemplate></asp:UpdatePanel>");
            return sb.ToString();
        }

        /// <summary>
        /// One field in its wrapper srt&lt;field&gt; (divToggleView&lt;field&gt; around it when another
        /// answer shows or hides it): the input named &lt;field&gt; of the type the save code casts to,
        /// its required validator and the designer's inline buttons.
        /// </summary>
        private static string FormField(oSurface surface, oSurfaceField f, string validation, ArrayList copyActions, Hashtable done)
        {
            // Marked as done even when the method returns an empty string below, so an omitted
            // field is never retried by the later passes.
            done[f.recId] = true;
            string n = f.surfaceFieldName;
            string label = "<label>" + Enc(f.surfaceFieldDisplay) + "</label>";
            // validate is the ID the required validator checks. Types that clear it never get a
            // validator, and a date range checks only its first part, <field>1.
            string validate = n;
            string initialValue = "";
            string input;
            switch ((pNums.FieldType)f.surfaceFieldTypeId)
            {
                case pNums.FieldType.Text:
                case pNums.FieldType.Number:
                case pNums.FieldType.Decimal:
                case pNums.FieldType.Calculation:
                    input = TextBox(n, f);
                    break;
                case pNums.FieldType.Date:
                    input = "<div class=\"input-group date\">" + TextBox(n, f) + "<span class=\"input-group-addon\"><span class=\"glyphicon glyphicon-calendar\"></span></span></div>";
                    break;
                case pNums.FieldType.Lookup:
                    input = "<asp:DropDownList ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control\"" + PostBack(f, "SelectedIndexChanged") + ">" + ListItems(f, true) + "</asp:DropDownList>";
                    // With InitialValue 0, the validator treats Select... as unanswered.
                    initialValue = "0";
                    break;
                case pNums.FieldType.MultiSelect:
                    input = "<fw:SurfaceListBox ID=\"" + n + "\" runat=\"server\" SelectionMode=\"Multiple\" CssClass=\"form-control\">" + ListItems(f, false) + "</fw:SurfaceListBox>";
                    break;
                case pNums.FieldType.Radio:
                    input = "<asp:RadioButtonList ID=\"" + n + "\" runat=\"server\" RepeatLayout=\"Flow\" CssClass=\"radio\"" + PostBack(f, "SelectedIndexChanged") + ">" + ListItems(f, false) + "</asp:RadioButtonList>";
                    break;
                case pNums.FieldType.Boolean:
                    label = "";
                    validate = "";
                    // A checkbox carries its caption as its own text, so the separate label is
                    // dropped.
                    input = "<div class=\"checkbox\"><asp:CheckBox ID=\"" + n + "\" runat=\"server\" Text=\"" + Enc(f.surfaceFieldDisplay) + "\" /></div>";
                    break;
                case pNums.FieldType.TextArea:
                    input = "<textarea id=\"" + n + "\" runat=\"server\" class=\"form-control\" rows=\"4\"></textarea>";
                    break;
                case pNums.FieldType.CheckList:
                    validate = "";
                    input = CheckList(f);
                    break;
                case pNums.FieldType.DateRange:
                    // A date range is validated on its first part only; parts 2 to 6 are never
                    // required.
                    validate = n + "1";
                    input = Parts(f);
                    break;
                case pNums.FieldType.Upload:
                    validate = "";
                    input = "<telerik:RadAsyncUpload ID=\"" + n + "\" runat=\"server\" /><div id=\"" + n + "Div\" runat=\"server\" class=\"surface-image\" style=\"height:150px;background-size:contain;background-repeat:no-repeat;\"></div>";
                    break;
                case pNums.FieldType.ChildSurfaceGrid:
                    validate = "";
                    input = ChildGridField(surface, f);
                    break;
                case pNums.FieldType.Label:
                    validate = "";
                    input = "<asp:Label ID=\"" + n + "\" runat=\"server\">" + Enc(f.controlText) + "</asp:Label>";
                    break;
                case pNums.FieldType.Content:
                    // Filled from the field's content block at Init.
                    validate = "";
                    input = "<asp:Label ID=\"" + n + "\" runat=\"server\" />";
                    break;
                case pNums.FieldType.Button:
                    // surfaceButton_Click acts on the button's ID, which is the field name.
                    label = "";
                    validate = "";
                    input = "<asp:Button ID=\"" + n + "\" runat=\"server\" CssClass=\"btn btn-default\" Text=\"" + Enc(f.controlText != "" ? f.controlText : f.surfaceFieldDisplay) + "\" CausesValidation=\"false\" OnClick=\"surfaceButton_Click\" />";
                    break;
                case pNums.FieldType.File:
                    // The button's ID is the field name the attachments are filed under.
                    validate = "";
                    input = "<div><asp:LinkButton ID=\"" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" CausesValidation=\"false\" OnClick=\"btnfAddFile_Click\">Add file</asp:LinkButton></div><div id=\"" + n + "fAttachments\" runat=\"server\"></div>";
                    break;
                case pNums.FieldType.MultiButtonNotes:
                    validate = "";
                    input = "<div><asp:LinkButton ID=\"" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" CausesValidation=\"false\" OnClick=\"btnfAddNotes_Click\">Add note</asp:LinkButton></div><div id=\"" + n + "fNotes\" runat=\"server\"></div>";
                    break;
                case pNums.FieldType.Heading:
                    label = "";
                    validate = "";
                    input = "<h4>" + Enc(f.surfaceFieldDisplay) + "</h4>";
                    break;
                case pNums.FieldType.SubHeading:
                    label = "";
                    validate = "";
                    input = "<h5>" + Enc(f.surfaceFieldDisplay) + "</h5>";
                    break;
                default:
                    // Images are changed from the grid; view-only, module and other types have no input here.
                    // A value type the save does not store (31-44) and a Related field, whose record the
                    // view shows, keep their label and the designer's links.
                    if (!HasValue(f.surfaceFieldTypeId) && f.surfaceFieldTypeId != (int)pNums.FieldType.SurfaceRelatedMultiple)
                    {
                        return "";
                    }
                    validate = "";
                    input = "";
                    break;
            }

            StringBuilder sb = new StringBuilder();
            // Only fields whose actionType equals ControlAction.Hide (3) get the outer
            // divToggleView wrapper; every other field has just srt<field>.
            bool toggled = f.actionType == (int)Enums.ControlAction.Hide;
            if (toggled)
            {
                sb.AppendLine("<div id=\"divToggleView" + n + "\" runat=\"server\">");
            }
            sb.AppendLine("<div id=\"srt" + n + "\" runat=\"server\" class=\"form-group\">");
            sb.AppendLine(InlineButtons(f) + label);
            sb.AppendLine(input);
            foreach (oSurfaceAction copy in copyActions)
            {
                // Adds at most one Copy button per field; the loop stops at the first matching
                // action.
                if (f.action == copy.recId)
                {
                    // surfaceActionButton_Click takes the field name from the button ID after "btn".
                    sb.AppendLine("<asp:Button ID=\"btn" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" Text=\"Copy\" CausesValidation=\"false\" OnClick=\"surfaceActionButton_Click\" />");
                    break;
                }
            }
            // The validator uses the tab's wizard group or the default group. Checkboxes, uploads,
            // files, grids and the other types that cleared validate never get one, even when
            // marked required.
            if (f.required && validate != "")
            {
                sb.AppendLine("<asp:RequiredFieldValidator ID=\"req" + n + "\" runat=\"server\" ControlToValidate=\"" + validate + "\" ValidationGroup=\"" + validation + "\""
                    + (initialValue != "" ? " InitialValue=\"" + initialValue + "\"" : "")
                    + " ErrorMessage=\"" + Enc(f.surfaceFieldDisplay) + " is required.\" Display=\"Dynamic\" CssClass=\"text-danger\" />");
            }
            sb.AppendLine("</div>");
            if (toggled)
            {
                sb.AppendLine("</div>");
            }
            return sb.ToString();
        }

        // A field marked isAutoPostback posts its change back to show or hide its dependent questions.
        private static string PostBack(oSurfaceField f, string changeEvent)
        {
            // Returns an empty string when isAutoPostback is off. With SelectedIndexChanged it
            // gives AutoPostBack="true" OnSelectedIndexChanged="surfaceToggleView_Changed".
            return f.isAutoPostback ? " AutoPostBack=\"true\" On" + changeEvent + "=\"surfaceToggleView_Changed\"" : "";
        }

        private static string TextBox(string id, oSurfaceField f)
        {
            // MaxLength is added only for a positive length, so 0 means no limit. The placeholder
            // is encoded, and a read-only field keeps its box with ReadOnly set.
            return "<asp:TextBox ID=\"" + id + "\" runat=\"server\" CssClass=\"form-control\""
                + (f.length > 0 ? " MaxLength=\"" + f.length + "\"" : "")
                + (f.placeholder != "" ? " placeholder=\"" + Enc(f.placeholder) + "\"" : "")
                + (f.isReadOnly ? " ReadOnly=\"true\"" : "")
                + " />";
        }

        // Address and date-range parts <field>1..6; under setup STUD-1 part 2 is the list <field>2dd.
        private static string Parts(oSurfaceField f)
        {
            // The setup is read once per range or address field, before its six parts are built.
            bool listPart = handler.ReturnSetup(false).code == "STUD-1";
            StringBuilder sb = new StringBuilder();
            // A field named Addr gives Addr1 and Addr3 to Addr6 as boxes, each with its part
            // number as placeholder, and part 2 is either Addr2 or the list Addr2dd.
            for (int i = 1; i <= 6; i++)
            {
                if (i == 2 && listPart)
                {
                    sb.Append("<asp:DropDownList ID=\"" + f.surfaceFieldName + "2dd\" runat=\"server\" CssClass=\"form-control\">" + ListItems(f, true) + "</asp:DropDownList>");
                }
                else
                {
                    sb.Append("<asp:TextBox ID=\"" + f.surfaceFieldName + i + "\" runat=\"server\" CssClass=\"form-control\" placeholder=\"" + i + "\" />");
                }
            }
            return sb.ToString();
        }

        // The alternate look is a CheckBoxList; otherwise the panel <field> holds the boxes <field>_<lookup id> directly.
        private static string CheckList(oSurfaceField f)
        {
            if (f.alternateView)
            {
                return "<asp:CheckBoxList ID=\"" + f.surfaceFieldName + "\" runat=\"server\" RepeatLayout=\"Flow\" CssClass=\"checkbox\">" + ListItems(f, false) + "</asp:CheckBoxList>";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<asp:Panel ID=\"" + f.surfaceFieldName + "\" runat=\"server\">");
            foreach (oSurfaceLookup l in Lookups(f))
            {
                // For example, field Colours with lookup 12 gives the checkbox Colours_12. Every
                // box posts back on its own change when the field is auto-postback.
                sb.Append("<div class=\"checkbox\"><asp:CheckBox ID=\"" + f.surfaceFieldName + "_" + l.recId + "\" runat=\"server\" Text=\"" + Enc(l.display) + "\"" + PostBack(f, "CheckedChanged") + " /></div>");
            }
            sb.Append("</asp:Panel>");
            return sb.ToString();
        }

        /// <summary>
        /// A child-grid field: div&lt;field&gt; around its add button and panel
        /// pnlSurfaceGrid_&lt;surfaceId&gt;_&lt;field&gt; with the repeater rpt&lt;child&gt;Child0&lt;field&gt;;
        /// a comparable one also gets pnlSurfaceCompare_…; a single-row one (relationalValues "1")
        /// pnlSurfaceForm_… with the child's view labels lblv&lt;child id&gt;&lt;field&gt;.
        /// </summary>
        private static string ChildGridField(oSurface surface, oSurfaceField f)
        {
            string n = f.surfaceFieldName;
            // Surface 7 and field Kids give the key 7_Kids, which is shared by the grid, compare
            // and single-row panel IDs and by the grid and compare buttons.
            string key = surface.recId + "_" + n;
            oSurface child = ChildSurface(f);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div id=\"div" + n + "\" runat=\"server\">");
            // When no surface has the configured name, only the empty wrapper is emitted, so
            // div<field> keeps its ID.
            if (child == null)
            {
                sb.AppendLine("</div>");
                return sb.ToString();
            }
            ArrayList childFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", child.recId + ",1", "sequence", "pal_", false);
            // Compare controls need both the field's isComparable flag and at least one compare
            // column on the child surface.
            bool compare = f.isComparable && child.columnCount > 0;
            sb.AppendLine("<div class=\"btn-group\">");
            // A read-only child grid gets no Add button; its rows are still listed.
            if (!f.isReadOnly)
            {
                // btnNewChild_Click reads the child surface id between "btnNewChild_" and the next "_".
                sb.AppendLine("<asp:LinkButton ID=\"btnNewChild_" + child.recId + "_" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" CausesValidation=\"false\" OnClick=\"btnNewChild_Click\">Add</asp:LinkButton>");
            }
            if (compare)
            {
                sb.AppendLine("<asp:LinkButton ID=\"btnGridViewChild_" + key + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" CausesValidation=\"false\" OnClick=\"btnGridViewChild_Click\">Grid</asp:LinkButton>");
                sb.AppendLine("<asp:LinkButton ID=\"btnCompareViewChild_" + key + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" CausesValidation=\"false\" OnClick=\"btnCompareViewChild_Click\">Compare</asp:LinkButton>");
            }
            sb.AppendLine("</div>");
            sb.AppendLine("<asp:Panel ID=\"pnlSurfaceGrid_" + key + "\" runat=\"server\">");
            // A child surface Visit under field Kids gives the repeater rptVisitChild0Kids.
            sb.Append(BuildChildGrid("rpt" + child.name + "Child0" + n, child, childFields));
            sb.AppendLine("</asp:Panel>");
            if (compare)
            {
                sb.AppendLine("<asp:Panel ID=\"pnlSurfaceCompare_" + key + "\" runat=\"server\" Visible=\"false\"><div class=\"row\">");
                sb.Append(BuildCompare(child, childFields, n));
                sb.AppendLine("</div></asp:Panel>");
            }
            // relationalValues must be exactly the string 1. Then every child field is repeated
            // through ViewField with the child's recId as prefix; for child 12, field Weight
            // becomes lblv12Weight.
            if (f.relationalValues == "1")
            {
                sb.AppendLine("<asp:Panel ID=\"pnlSurfaceForm_" + key + "\" runat=\"server\" Visible=\"false\">");
                foreach (oSurfaceField cf in childFields)
                {
                    sb.Append(ViewField(cf, child.recId.ToString()));
                }
                sb.AppendLine("</asp:Panel>");
            }
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        // lnkInEd/lnkInDel/lnkInMove<field> (and lnkInAd<group>) in pnlInline<field>, shown in layout mode.
        private static string InlineButtons(oSurfaceField f)
        {
            string n = f.surfaceFieldName;
            StringBuilder sb = new StringBuilder();
            // The panel starts hidden, so the designer buttons render only when the page code
            // makes it visible.
            sb.Append("<asp:Panel ID=\"pnlInline" + n + "\" runat=\"server\" CssClass=\"pull-right\" Visible=\"false\">");
            sb.Append("<asp:LinkButton ID=\"lnkInEd" + n + "\" runat=\"server\" CausesValidation=\"false\" ToolTip=\"Edit field\" OnClick=\"lnkEditField_Click\"><span class=\"glyphicon glyphicon-pencil\"></span></asp:LinkButton> ");
            // Only groups get the add-field button.
            if (IsGroup(f))
            {
                sb.Append("<asp:LinkButton ID=\"lnkInAd" + n + "\" runat=\"server\" CausesValidation=\"false\" ToolTip=\"New field in this group\" OnClick=\"btnNewGroupField_Click\"><span class=\"glyphicon glyphicon-plus\"></span></asp:LinkButton> ");
            }
            sb.Append("<asp:LinkButton ID=\"lnkInDel" + n + "\" runat=\"server\" CausesValidation=\"false\" ToolTip=\"Remove field\" OnClientClick=\"return confirm('Remove this field?');\" OnClick=\"lnkRemoveField_Click\"><span class=\"glyphicon glyphicon-trash\"></span></asp:LinkButton> ");
            // The move link is a plain server anchor with no click handler, so it never posts
            // back.
            sb.Append("<a id=\"lnkInMove" + n + "\" runat=\"server\" href=\"javascript:void(0);\" title=\"Move\"><span class=\"glyphicon glyphicon-move\"></span></a>");
            sb.Append("</asp:Panel>");
            return sb.ToString();
        }

        #endregion

        #region View

        /// <summary>
        /// The read-only copy of the form: panes tabv&lt;recId&gt;, groups divv&lt;group&gt; in upv&lt;group&gt;,
        /// and per field the label, text area, image div or child grid PopulateSurfaceView fills.
        /// </summary>
        private static string BuildView(oSurface surface, ArrayList fields)
        {
            // The view keeps its own done table, so a field rendered in the form is rendered here
            // again.
            StringBuilder sb = new StringBuilder();
            Hashtable done = new Hashtable();
            bool first = true;
            foreach (oSurfaceField t in fields)
            {
                if (t.parentId != 0 || !IsTab(t))
                {
                    continue;
                }
                done[t.recId] = true;
                // Only the first top-level tab's pane starts active, matching the single active
                // tab from BuildTabs with v.
                sb.AppendLine("<div class=\"tab-pane" + (first ? " active" : "") + "\" id=\"tabv" + t.recId + "\">");
                sb.Append(ViewChildren(surface, fields, t.recId, done));
                sb.AppendLine("</div>");
                first = false;
            }
            // As in the form, fields with parentId 0 come next, then whatever the tree walks
            // missed.
            sb.Append(ViewChildren(surface, fields, 0, done));
            foreach (oSurfaceField f in fields)
            {
                if (!done.ContainsKey(f.recId) && !IsTab(f))
                {
                    sb.Append(IsGroup(f) ? ViewGroup(surface, fields, f, done) : ViewFieldOrGrid(surface, f, done));
                }
            }
            return sb.ToString();
        }

        private static string ViewChildren(oSurface surface, ArrayList fields, int parentId, Hashtable done)
        {
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField f in fields)
            {
                if (f.parentId != parentId || IsTab(f) || done.ContainsKey(f.recId))
                {
                    continue;
                }
                sb.Append(IsGroup(f) ? ViewGroup(surface, fields, f, done) : ViewFieldOrGrid(surface, f, done));
            }
            return sb.ToString();
        }

        private static string ViewGroup(oSurface surface, ArrayList fields, oSurfaceField g, Hashtable done)
        {
            // Marked before descending, which stops parentId cycles here as it does in FormGroup.
            done[g.recId] = true;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<asp:UpdatePanel ID=\"upv" + g.surfaceFieldName + "\" runat=\"server\" UpdateMode=\"Conditional\"><ContentTemplate>");
            sb.AppendLine("<div id=\"divv" + g.surfaceFieldName + "\" runat=\"server\" class=\"panel panel-default\">");
            sb.AppendLine("<div class=\"panel-heading\">" + Enc(g.surfaceFieldDisplay) + "</div>");
            sb.AppendLine("<div class=\"panel-body\">");
            sb.Append(ViewChildren(surface, fields, g.recId, done));
            sb.AppendLine("</div>");
            sb.AppendLine("</div>");
            sb.AppendLine("</ContentTemplate></asp:UpdatePanel>");
            return sb.ToString();
        }

        // A child grid in the view: divv<field> around the div pnlSurfaceGrid_v<surfaceId>_<field> (PopulateSurfaceView casts it to HtmlGenericControl).
        private static string ViewFieldOrGrid(oSurface surface, oSurfaceField f, Hashtable done)
        {
            // Marked as done before the type check, so a field that ViewField omits is not tried
            // again.
            done[f.recId] = true;
            if (f.surfaceFieldTypeId != (int)pNums.FieldType.ChildSurfaceGrid)
            {
                return ViewField(f, "");
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div id=\"divv" + f.surfaceFieldName + "\" runat=\"server\" class=\"form-group\">");
            sb.AppendLine("<label>" + Enc(f.surfaceFieldDisplay) + "</label>");
            oSurface child = ChildSurface(f);
            if (child != null)
            {
                ArrayList childFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", child.recId + ",1", "sequence", "pal_", false);
                // Surface 7 and field Kids give pnlSurfaceGrid_v7_Kids. The repeater's rptv prefix
                // keeps its ID apart from the form's rpt repeater, since both sit in the same
                // control.
                sb.AppendLine("<div id=\"pnlSurfaceGrid_v" + surface.recId + "_" + f.surfaceFieldName + "\" runat=\"server\">");
                sb.Append(BuildChildGrid("rptv" + child.name + "Child0" + f.surfaceFieldName, child, childFields));
                sb.AppendLine("</div>");
            }
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        // The controls PopulateSurfaceView fills for one field; prefix is the child surface id for a child's labels.
        private static string ViewField(oSurfaceField f, string prefix)
        {
            // An empty prefix gives lblv<field>; a child's recId as prefix gives IDs such as
            // lblv12Weight, so child labels do not collide with the parent's.
            string n = prefix + f.surfaceFieldName;
            string caption = Enc(f.surfaceFieldDisplay);
            string value;
            switch ((pNums.FieldType)f.surfaceFieldTypeId)
            {
                case pNums.FieldType.TextArea:
                    value = "<textarea id=\"lblv" + n + "\" runat=\"server\" class=\"form-control\" rows=\"4\" readonly=\"readonly\"></textarea>";
                    break;
                case pNums.FieldType.Upload:
                    value = "<div id=\"v" + n + "Div\" runat=\"server\" class=\"surface-image\" style=\"height:150px;background-size:contain;background-repeat:no-repeat;\"></div>";
                    break;
                case pNums.FieldType.SurfaceRelatedMultiple:
                    // The related field's caption is a server label filled at run time instead of
                    // the static display text.
                    caption = "<asp:Label ID=\"lblv" + n + "Label\" runat=\"server\" />";
                    value = "<asp:Label ID=\"lblv" + n + "Value\" runat=\"server\" /><div id=\"v" + n + "Div\" runat=\"server\" class=\"surface-image\" style=\"height:150px;background-size:contain;background-repeat:no-repeat;\"></div>";
                    break;
                case pNums.FieldType.Content:
                    value = "<asp:Label ID=\"lblv" + n + "\" runat=\"server\" />";
                    break;
                case pNums.FieldType.Button:
                    // The view's button is inert: OnClientClick returns false, so it never posts
                    // back.
                    value = "<asp:Button ID=\"btnv" + n + "\" runat=\"server\" CssClass=\"btn btn-default\" Text=\"" + Enc(f.controlText != "" ? f.controlText : f.surfaceFieldDisplay) + "\" CausesValidation=\"false\" OnClientClick=\"return false;\" />";
                    break;
                case pNums.FieldType.File:
                    value = "<div id=\"" + n + "vAttachments\" runat=\"server\"></div>";
                    break;
                case pNums.FieldType.MultiButtonNotes:
                    value = "<div id=\"" + n + "vNotes\" runat=\"server\"></div>";
                    break;
                case pNums.FieldType.Label:
                    // A label field shows its control text as static encoded text, with no server
                    // control.
                    value = Enc(f.controlText);
                    break;
                case pNums.FieldType.Heading:
                    return "<h4>" + caption + "</h4>";
                case pNums.FieldType.SubHeading:
                    return "<h5>" + caption + "</h5>";
                default:
                    // Types with no value and no case above render nothing.
                    if (!HasValue(f.surfaceFieldTypeId))
                    {
                        return "";
                    }
                    value = "<asp:Label ID=\"lblv" + n + "\" runat=\"server\" />";
                    break;
            }
            // Each field is one row split four and eight of Bootstrap's twelve columns, caption on
            // the left and value on the right.
            return "<div class=\"row form-group\"><div class=\"col-sm-4\"><strong>" + caption + "</strong></div><div class=\"col-sm-8\">" + value + "</div></div>" + Environment.NewLine;
        }

        #endregion

        #region Data

        private static oSurface ChildSurface(oSurfaceField f)
        {
            // Returns the first surface whose name matches relationalSurface, or null when none
            // does; callers then emit the field without a grid.
            foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", f.relationalSurface, "", "pal_", false))
            {
                return s;
            }
            return null;
        }

        // The field's picklist: the active lookups of its category, in the order entered.
        private static ArrayList Lookups(oSurfaceField f)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,isActive", f.lookupCategory + ",1", "recId", "pal_", false);
        }

        // The lookups as list items valued by recId; a drop-down starts with "Select..." (value 0, which the save reads as none).
        private static string ListItems(oSurfaceField f, bool withBlank)
        {
            // withBlank is true for drop-downs and false for list boxes, radio lists and checkbox
            // lists, which get no Select... item.
            StringBuilder sb = new StringBuilder();
            if (withBlank)
            {
                // Value 0 cannot match a lookup's recId, so the save can read it as no choice.
                sb.Append("<asp:ListItem Value=\"0\" Text=\"Select...\" />");
            }
            foreach (oSurfaceLookup l in Lookups(f))
            {
                // Item values are the lookups' recIds, and only the display text is encoded.
                sb.Append("<asp:ListItem Value=\"" + l.recId + "\" Text=\"" + Enc(l.display) + "\" />");
            }
            return sb.ToString();
        }

        // Text placed in markup; server-tag attributes are decoded again when the page is parsed.
        private static string Enc(string text)
        {
            // A null input becomes an empty string, never null.
            return HttpUtility.HtmlEncode(text ?? "");
        }

        #endregion
    }
}
