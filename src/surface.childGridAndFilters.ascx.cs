/*
 * Part of the surface control's page class: it fills child-grid fields, builds the filter list
 * boxes, and turns their selections into a filter clause. BindChildGrid looks for the ChildGrid
 * field of the current surface (SurfaceApp) that names the given child surface. It finds that
 * field's controls under the form or the view naming scheme and binds the child rows to a
 * repeater, a compare panel or an embedded form. BindSurfaceGridColumnFilters calls
 * BuildSurfaceGridFilter before rebinding, so current selections narrow the values offered. Each
 * method logs exceptions through exception.HandleException and redirects to /error without ending
 * the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

public partial class controls_surface_surface : ISurfaceBase
{
    #region Methods
    /// <summary>
    /// surfaceId is the child surface. The fields searched belong to SurfaceApp, the parent shown
    /// on the page.
    /// </summary>
    private void BindChildGrid(int surfaceId)
    {
        try
        {
            // A lookup by recId; no match means nothing is bound.
            foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                #region GetPanels
                // Only active ChildGrid fields of the parent surface, in sequence order.
                ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + ((int)Enums.SurfaceFieldType.ChildGrid).ToString(), "sequence", "pal_", false);
                foreach (oSurfaceField f in fields)
                {
                    UpdatePanel up = null;

                    // cf is the field's parent record and is used only to name its UpdatePanel.
                    // When parentId matches nothing, the field is skipped entirely.
                    foreach (oSurfaceField cf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", f.parentId.ToString(), "", "pal_", false))
                    {
                        if (f.relationalSurface == s.name)             // child surface is only related to one parent field, so this will only run once
                        {
                            HtmlGenericControl divControlCheck = null;                          // controlled field that triggers dep
                            Control pnlSurfaceGrid = null;                                      // a Panel in the form, a div in the view
                            Panel pnlSurfaceCompare = null;
                            Panel pnlSurfaceForm = null;
                            // The visible panel decides the ID scheme. The form uses "div", "up"
                            // and "pnl..._{surface}_{field}", while the view uses "divv", "upv"
                            // and a "v" before the surface id.
                            if (this.pnlSurfaceForm.Visible)
                            {
                                if (this.pnlSurfaceForm.FindControl("div" + f.surfaceFieldName) != null) divControlCheck = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + f.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName) != null) pnlSurfaceGrid = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName) != null) pnlSurfaceCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName) != null) pnlSurfaceForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("up" + cf.surfaceFieldName) != null) up = (UpdatePanel)this.pnlSurfaceForm.FindControl("up" + cf.surfaceFieldName);
                            }
                            else
                            {
                                if (this.pnlSurfaceForm.FindControl("divv" + f.surfaceFieldName) != null) divControlCheck = (HtmlGenericControl)this.pnlSurfaceView.FindControl("divv" + f.surfaceFieldName);
                                if (this.pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName) != null) pnlSurfaceGrid = this.pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName) != null) pnlSurfaceCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName) != null) pnlSurfaceForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId.ToString() + "_" + f.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("upv" + cf.surfaceFieldName) != null) up = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + cf.surfaceFieldName);
                            }
                            #endregion

                            #region DataBind
                            // Without the field's div nothing is queried or bound; the div marks
                            // that the field was rendered on this page.
                            if (divControlCheck != null)
                            {
                                DataTable dt = new DataTable();
                                int childSurfaceId = 0;
                                oSurface childSurface = new oSurface();
                                // The child surface is found by name and the first match is taken.
                                // With none, childSurfaceId stays 0 and binding is skipped.
                                foreach (oSurface cs in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", f.relationalSurface, "", "pal_", false)) { childSurfaceId = cs.recId; childSurface = cs; break; }
                                if (childSurfaceId > 0)
                                {
                                    int rowLimit = 0;
                                    // relationalValues holds the row limit as text. Non-numeric
                                    // text leaves 0. The same field switches on the embedded form
                                    // below when it is exactly "1".
                                    int.TryParse(f.relationalValues, out rowLimit);
                                    // Controlled fields read the summarized procedure; the others
                                    // read the plain one. Both get the same SurfaceID,
                                    // ParentSurfaceItemId and RowLimit.
                                    if (f.isControlled)
                                    {
                                        // bring back multiple records, use paramrefids
                                        List<oDynamicParam> dynParams = new List<oDynamicParam>();
                                        oDynamicParam dynParam = new oDynamicParam();
                                        dynParam.paramDisplayName = "SurfaceID";
                                        dynParam.paramObject = childSurfaceId;
                                        dynParams.Add(dynParam);
                                        oDynamicParam dynParam2 = new oDynamicParam();
                                        dynParam2.paramDisplayName = "ParentSurfaceItemId";
                                        dynParam2.paramObject = SurfaceAppItemId;
                                        dynParams.Add(dynParam2);
                                        oDynamicParam dynParam3 = new oDynamicParam();
                                        dynParam3.paramDisplayName = "RowLimit";
                                        dynParam3.paramObject = rowLimit;
                                        dynParams.Add(dynParam3);
                                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", dynParams, "pal_", false);
                                    }
                                    else
                                    {
                                        // bring back single record
                                        List<oDynamicParam> dynParams = new List<oDynamicParam>();
                                        oDynamicParam dynParam = new oDynamicParam();
                                        dynParam.paramDisplayName = "SurfaceID";
                                        dynParam.paramObject = childSurfaceId;
                                        dynParams.Add(dynParam);
                                        oDynamicParam dynParam2 = new oDynamicParam();
                                        dynParam2.paramDisplayName = "ParentSurfaceItemId";
                                        dynParam2.paramObject = SurfaceAppItemId;
                                        dynParams.Add(dynParam2);
                                        oDynamicParam dynParam3 = new oDynamicParam();
                                        dynParam3.paramDisplayName = "RowLimit";
                                        dynParam3.paramObject = rowLimit;
                                        dynParams.Add(dynParam3);
                                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynParams, "pal_", false);
                                        // When no child rows exist for this parent item and
                                        // defaultToCurrent is set, the query runs again with
                                        // surface s and ParentSurfaceItemId 0, without a RowLimit
                                        // parameter.
                                        if (dt.Rows.Count == 0 && f.defaultToCurrent)
                                        {
                                            int userId = 0;
                                            if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
                                            List<oDynamicParam> dynParams2 = new List<oDynamicParam>();
                                            dynParam = new oDynamicParam();
                                            dynParam.paramDisplayName = "SurfaceID";
                                            dynParam.paramObject = s.recId;
                                            dynParams2.Add(dynParam);
                                            dynParam2 = new oDynamicParam();
                                            dynParam2.paramDisplayName = "ParentSurfaceItemId";
                                            dynParam2.paramObject = 0;
                                            dynParams2.Add(dynParam2);

                                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynParams2, "pal_", false);
                                        }
                                    }
                                    #region BoundGrid
                                    if (pnlSurfaceGrid != null)
                                    {
                                        Repeater rg = null;
                                        // Only direct children of the grid panel are searched.
                                        // Every Repeater found gets SetAggregates on dt and then
                                        // the bind, and rg ends up as the last one.
                                        foreach (Control c in pnlSurfaceGrid.Controls)
                                        {
                                            if (c.GetType() == typeof(Repeater))
                                            {
                                                rg = (Repeater)c;
                                                SetAggregates(dt, s.recId);
                                                rg.DataSource = dt;
                                                rg.DataBind();
                                            }
                                        }

                                        // A comparable field shows the compare dropdowns for the
                                        // child surface in place of the grid.
                                        if (f.isComparable && pnlSurfaceCompare != null)
                                        {
                                            BindCompareDropdowns(childSurface, f.surfaceFieldName);
                                            pnlSurfaceCompare.Visible = true;

                                            pnlSurfaceGrid.Visible = false;
                                        }
                                        else if (rg != null && rg.Items.Count > 0 && dt.Rows.Count > 0 && dt.Columns["itemId"] != null && !f.isReadOnly && !f.isControlled)
                                        {
                                            foreach (oSurfaceGridOptions go in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_", false))
                                            {
                                                // Only the first grid-options record of the child
                                                // surface is considered, because of the break below.
                                                if (go.allowEdit && go.surfaceGridEditTypeId == (int)Enums.SurfaceGridOptionsEditType.Inline)
                                                {
                                                    // The first row's itemId opens the edit in the first
                                                    // repeater item.
                                                    int childItemId = int.Parse(dt.Rows[0]["itemId"].ToString());
                                                     EditChild(childItemId, rg.Items[0], false);
                                                }
                                                break;
                                            }
                                        }

                                    }
                                    #endregion

                                    #region BoundForm
                                    // The form panel is shown even with no rows, so an empty form
                                    // is displayed.
                                    if (f.relationalValues == "1" && pnlSurfaceForm != null)
                                    {
                                        pnlSurfaceForm.Visible = true;

                                        if (dt.Rows.Count > 0)
                                        {
                                            // DataTable column lookup ignores case when the name
                                            // is unambiguous, so "itemID" reads the itemId column.
                                            // Field<int> throws if that cell is null.
                                            int childItemId = dt.Rows[0].Field<int>("itemID");
                                            oSurfaceItem si = new oSurfaceItem();
                                            // When no item has that id, si stays a new empty
                                            // oSurfaceItem and the view is populated from it.
                                            foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childItemId.ToString(), "", "pal_", false))                          // only 1 record returned
                                            {
                                                si = childItem;
                                            }
                                            PopulateSurfaceView(si, true);
                                            // Among the checkbox fields of surface s, the last one
                                            // whose "upv" panel exists becomes the panel to
                                            // refresh.
                                            foreach (oSurfaceField cof in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", s.recId.ToString() + "," + ((int)Enums.SurfaceFieldType.CheckBox).ToString(), "", "pal_", false))
                                            {
                                                if (this.pnlSurfaceForm.FindControl("upv" + surfaceId.ToString() + cof.surfaceFieldName) != null) up = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + surfaceId.ToString() + cof.surfaceFieldName);
                                            }
                                        }
                                    }
                                    #endregion

                                    // Only the UpdatePanel found, if any, is refreshed for the
                                    // partial postback.
                                    if (up != null) up.Update();
                                }
                            }
                            #endregion
                            // Only the first parent record is used.
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The session user goes with the log entry. With endResponse false the redirect does
            // not abort the thread, so the page lifecycle continues.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// The result is a condition such as "status IN ('Open', 'Closed')" followed by lines that
    /// start with " AND ". It is empty when the filter area is hidden, when nothing is selected, or
    /// after an exception.
    /// </summary>
    private string BuildSurfaceGridFilter()
    {
        string sReturn = "";
        try
        {
            // A hidden filter area yields no condition, even if its list boxes still hold
            // selections.
            if (!divFilterColumns.Visible) return sReturn;
            StringBuilder sb = new StringBuilder();
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", base.SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false))
            {
                // A filter field with no list box on the page is skipped.
                ListBox cbl = (ListBox)divFilterColumns.FindControl("colFilter_" + sf.surfaceFieldName);
                if (cbl == null) continue;

                bool noQuote = false;
                // Dropdown and number fields are candidates for unquoted values; all other types
                // are always quoted.
                if (sf.surfaceFieldTypeId == (int)Enums.SurfaceFieldType.SurfaceDropDown
                    || sf.surfaceFieldTypeId == (int)Enums.SurfaceFieldType.Number)  noQuote = true;

                int[] selectedIndexes = cbl.GetSelectedIndices();
                string sValues = "";
                for (int i = 0; i < selectedIndexes.Count<int>(); i++)
                {
                    string sValueText = cbl.Items[selectedIndexes[i]].Value;
                    // "(blank)" is the placeholder that BindSurfaceGridColumnFilters puts in for
                    // empty cells; it becomes the empty value again.
                    if (sValueText == "(blank)") sValueText = "";  // blank column value adjustment
                    // Month-year lists show only the year, so a selected year becomes "yyyy/01/01"
                    // to compare against stored dates.
                    if (sValueText != "" && sf.surfaceFieldTypeId == (int)Enums.SurfaceFieldType.DatePicker && sf.surfaceDateTypeId == (int)Enums.DateType.MonthYear) sValueText += "/01/01";
                    decimal number;
                    // For a number field, 12 stays 12, but text that is not a number is quoted. A
                    // quoted value has single quotes doubled, so O'Brien becomes 'O''Brien'.
                    bool quoteValue = !noQuote || (sValueText != "" && !decimal.TryParse(sValueText, NumberStyles.Float, CultureInfo.InvariantCulture, out number));
                    if (quoteValue) sValueText = sValueText.Replace("'", "''");
                    if (sValues == string.Empty) sValues = (quoteValue ? "'" : "") + sValueText + (quoteValue ? "'" : "");
                    else sValues += ", " + (quoteValue ? "'" : "") + sValueText + (quoteValue ? "'" : "");
                }
                if (sValues != string.Empty)
                {
                    // The first field's condition has no leading AND. AppendLine puts each field's
                    // condition on its own line.
                    if (sb.ToString() == string.Empty)
                        sb.AppendLine(sf.surfaceFieldName + " IN (" + sValues + ") ");
                    else sb.AppendLine(" AND " + sf.surfaceFieldName + " IN (" + sValues + ") ");
                }
            }
            sReturn = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return sReturn;
    }
    /// <summary>
    /// With retainSelections false, the current selections are neither used to narrow the values
    /// nor restored after rebinding.
    /// </summary>
    private void BindSurfaceGridColumnFilters(bool retainSelections = true)
    {
        bool isGridVisible = false;
        try
        {
            // An early return still passes through finally, which hides the filter area because
            // nothing was bound.
            if (SurfaceApp == null) return;
            if (!MainGridOptions.allowFilter) return;

            // build filter for child filter
            string gridFilter = "";
            if (retainSelections)
            {
                // The filter is built from the list boxes before they are rebound, since rebinding
                // discards their selections.
                gridFilter = BuildSurfaceGridFilter();
            }

            int rowCount = 0;
            int linkUserId = 0;
            oUser u = new oUser();
            if (utils.verifySession("user")) u = (oUser)Session["user"];

            // A user id is passed only when the surface links users and the session user is
            // internal; otherwise it is 0.
            if (SurfaceApp.linkUser && u.userType == (int)Enums.UserType.Internal) linkUserId = u.recId;
            // The count is taken first so the paged call can fetch every matching row as one page
            // starting at 0.
            rowCount = xData.GetSurfaceDataCount(SurfaceApp.recId, linkUserId, gridFilter, false);
            string filterCriteria = txbSearchSurface.Value;
            DataTable dataSurface = xData.GetSurfaceDataPaged(SurfaceApp.recId, 0, rowCount, "", filterCriteria, User.recId, linkUserId, gridFilter, false);

            int hideActionId = 0;
            // This finds the id of the "Hide"/"Visible" action. The last match wins, and it stays
            // 0 when there is none.
            foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)Enums.ControlAction.Hide).ToString() + ",Visible", "", "pal_", false))
            {
                hideActionId = action.recId;
            }

            #region HideChecker
            bool show = true;
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false);
            foreach (oSurfaceField hideChecker in surfaceFields)
            {
                HtmlGenericControl div = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + hideChecker.surfaceFieldName);
                ListBox cbl = (ListBox)divFilterColumns.FindControl("colFilter_" + hideChecker.surfaceFieldName);
                if (cbl == null || div == null) continue;

                show = true;
                // A field with the hide action is shown only if a selected item in its source
                // field's list box matches one of its actionValue entries.
                if (hideChecker.actionType == (int)Enums.ControlAction.Hide && hideChecker.action == hideActionId)
                {
                    show = false;
                    string sValues = "";
                    // An actionValue of "A;B" becomes "|A||B|". Matching on "|B|" keeps "A" from
                    // also matching a value like "AB".
                    foreach (string s in hideChecker.actionValue.Split(new char[] { ';' })) sValues += "|" + s + "|";
                    foreach (oSurfaceField of in surfaceFields)          // find parent field source/display
                    {
                        if (of.recId == hideChecker.actionSource)
                        {
                            ListBox cblSource = (ListBox)divFilterColumns.FindControl("colFilter_" + of.surfaceFieldName);
                            if (cblSource != null)
                            {
                                foreach (ListItem item in cblSource.Items)
                                {
                                    if (item.Selected && sValues.Contains("|" + item.Value + "|"))
                                    {
                                        show = true;
                                        break;
                                    }
                                }
                            }
                            // Only the first field with the source recId is examined.
                            break;
                        }
                    }
                }
                if (show)
                {
                    div.Visible = true;                  // its a match, show the div also (if exists)
                    div.Attributes.Remove("style");
                }
                else
                {
                    // A hidden list loses its items and selection, so BuildSurfaceGridFilter adds
                    // nothing for it on the next pass. Hiding by style keeps the control rendered.
                    cbl.ClearSelection();
                    cbl.Items.Clear();
                    
                    div.Attributes.Add("style", "display: none");                  // no match, hide the div also (if exists)
                    continue;                        // no match, no show
                }
                #endregion
                
                // The selected values are saved before DataBind replaces the items.
                int[] selectedIndexes = cbl.GetSelectedIndices();
                string[] selected = new string[selectedIndexes.Count<int>()];
                for (int i = 0; i < selectedIndexes.Count<int>(); i++)
                {
                    selected[i] = cbl.Items[selectedIndexes[i]].Value;
                }
                // now do DISTINCT display Grid for colFilter - SELECT * FROM @surfaceData SELECT Col0 FROM
                DataTable dataColumn = dataSurface.DefaultView.ToTable(true, new string[]{hideChecker.surfaceFieldName});
                foreach (DataRow r in dataColumn.Rows)
                {
                    // Blank cells show as "(blank)", which BuildSurfaceGridFilter maps back to an
                    // empty value.
                    if (r[0].ToString().Trim() == string.Empty) r[0] = "(blank)";
                    if (hideChecker.surfaceFieldTypeId == (int)Enums.SurfaceFieldType.DatePicker)
                    {
                        if (hideChecker.surfaceDateTypeId == (int)Enums.DateType.MonthYear)
                        {
                            DateTime dt = new DateTime();
                            // Month-year dates that parse are shown as their year only; text that
                            // does not parse stays as it is.
                            if (DateTime.TryParse(r[0].ToString(), out dt)) r[0] = dt.Year.ToString();
                        }
                    }
                }
                // Text and value come from the same column, so the value sent into the filter is
                // the shown text.
                cbl.DataSource = dataColumn;
                cbl.DataTextField = hideChecker.surfaceFieldName;
                cbl.DataValueField = hideChecker.surfaceFieldName;
                cbl.DataBind();
                // Any list that gets bound makes the filter area visible in finally.
                isGridVisible = true;
                if (retainSelections)
                {
                    foreach (string value in selected)
                    {
                        foreach (ListItem item in cbl.Items)
                        {
                            // Selections are restored by value; a value no longer in the data is
                            // dropped.
                            if (item.Value == value) item.Selected = true;
                        }
                    }
                }
            }

            
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        {
            // This runs after an early return or an exception too, so the area shows exactly when
            // a list was bound.
            if (isGridVisible) divFilterColumns.Visible = true;
            else divFilterColumns.Visible = false;
        }
    }
    /// <summary>
    /// The method walks from the ChildGrid field that names surfaceId up to its parent field and
    /// that field's parent, the tab. It stores the tab's ClientID in ActiveTabPanel. Each break
    /// keeps only the first match at each level.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + ((int)Enums.SurfaceFieldType.ChildGrid).ToString(), "sequence", "pal_", false);
                foreach (oSurfaceField f in fields)
                {
                    if (f.relationalSurface == s.name)             // child surface is only related to one parent field, so this will only run once
                    {
                        foreach (oSurfaceField cf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", f.parentId.ToString(), "", "pal_", false))
                        {
                            foreach (oSurfaceField pf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", cf.parentId.ToString(), "", "pal_", false))
                            {
                                HtmlGenericControl li;
                                // Tab items are "li_f" plus the field name in the form and "li_v"
                                // in the view.
                                if (this.pnlSurfaceForm.Visible)
                                {
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + pf.surfaceFieldName);
                                }
                                else
                                {
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_v" + pf.surfaceFieldName);
                                }

                                // When no tab item is found, ActiveTabPanel keeps its previous
                                // value.
                                if (li != null) ActiveTabPanel = li.ClientID;

                                break;
                            }
                            break;
                        }
                        break;
                    }
                }
            }

            
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

}
