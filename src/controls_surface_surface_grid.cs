/*
 * Drives the grid view of a dynamic surface. On the first request, Page_Load restores context from
 * the SurfaceControlParcel session entry, binds the column filters and the paged grid, and then
 * uses the surface's flags to decide whether to stay on the grid, show the compare panel, or
 * redirect to form or view mode with a new parcel in session. The paging, search and filter events
 * re-read the page number and size from txbPageNumber and ddSurfaceEntries and call
 * BindSurfaceGrid again. Helper methods resolve banded lookup values, add column totals and
 * averages into the shared SurfaceGridTotals and SurfaceGridAverages dictionaries that getTotalFor
 * and getAverageFor read back, reselect the active grid tab through a startup script, and fill the
 * per-column compare dropdowns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;
using Telerik.Web.UI;

public partial class controls_surface_surface_grid : controls_surface_surface
{
    #region functions

    /// <summary>
    /// Finds the band of a lookup table that contains sourceValue and returns its Lookup text. It
    /// returns "" when the field has no positive table id, when the table lacks any of the three
    /// band columns, or when no band matches; an exception is logged and redirects to /error.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string strCalcLookup = "";
        try
        {
            int tableLookupId = 0;
            // actionValue holds the lookup table id; a value that does not parse leaves 0, and the
            // search is skipped.
            int.TryParse(lookupField.actionValue, out tableLookupId);
            if (tableLookupId > 0)
            {
                DataTable lookupValues = xData.GetSurfaceDataAll(tableLookupId, true);
                // Renaming by suffix lets any table whose columns end in _Bottom, _Top and _Lookup
                // be read through the fixed names Bottom, Top and Lookup.
                foreach (DataColumn dc in lookupValues.Columns)
                {
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";
                }
                if ((lookupValues.Columns["Bottom"] != null && lookupValues.Columns["Top"] != null) && lookupValues.Columns["Lookup"] != null)
                {
                    // Sorting the view and copying it with ToTable walks the bands from the lowest
                    // Bottom upward; the renamed table itself keeps its original order.
                    lookupValues.DefaultView.Sort = "Bottom";
                    int i = 0;
                    // i counts only rows that pass both parse checks, so it is the band's position
                    // among parsed rows, while the last-band test compares it with the full row
                    // count.
                    foreach (DataRow lookupRow in lookupValues.DefaultView.ToTable().Rows)
                    {
                        decimal bottomVal = new decimal();
                        // The first band may have an empty Bottom and the last band an empty Top;
                        // those open ends are let through while bottomVal or topVal stays 0.
                        if (decimal.TryParse(lookupRow["Bottom"].ToString(), out bottomVal) || i == 0)
                        {
                            decimal topVal = new decimal();
                            if (decimal.TryParse(lookupRow["Top"].ToString(), out topVal) || i == lookupValues.Rows.Count - 1)
                            {
                                // Example with bands (empty–10 → A), (10–20 → B), (20–empty → C):
                                // 5 gives A at the first row, and 10 also gives A because bounds
                                // are inclusive and the first match wins. 15 fails row 0, then
                                // fits row 1 and gives B; 25 passes through to the last row and
                                // gives C.
                                if (i == 0)
                                {
                                    if (sourceValue <= topVal)
                                    {
                                        strCalcLookup = lookupRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (i == lookupValues.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottomVal)
                                    {
                                        strCalcLookup = lookupRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else
                                {
                                    if (sourceValue >= bottomVal && sourceValue <= topVal)
                                    {
                                        strCalcLookup = lookupRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                i++;
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // Response.Redirect with false does not end the request, so execution continues and
            // the method returns its current result, normally the empty string.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
        return strCalcLookup;
    }

    /// <summary>
    /// Same band search as the oSurfaceField overload, but the lookup table id is read from the
    /// row's actionValue column; both bodies must change together if the matching rules change.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string strCalcLookup = "";
        try
        {
            int tableLookupId = 0;
            // ToString on a DBNull cell gives an empty string, which fails to parse and leaves the
            // id at 0.
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out tableLookupId);
            if (tableLookupId > 0)
            {
                DataTable lookupValues = xData.GetSurfaceDataAll(tableLookupId, true);
                foreach (DataColumn dc in lookupValues.Columns)
                {
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";
                }
                if ((lookupValues.Columns["Bottom"] != null && lookupValues.Columns["Top"] != null) && lookupValues.Columns["Lookup"] != null)
                {
                    lookupValues.DefaultView.Sort = "Bottom";
                    int i = 0;
                    foreach (DataRow lookupRow in lookupValues.DefaultView.ToTable().Rows)
                    {
                        decimal bottomVal = new decimal();
                        if (decimal.TryParse(lookupRow["Bottom"].ToString(), out bottomVal) || i == 0)
                        {
                            decimal topVal = new decimal();
                            if (decimal.TryParse(lookupRow["Top"].ToString(), out topVal) || i == lookupValues.Rows.Count - 1)
                            {
                                if (i == 0)
                                {
                                    if (sourceValue <= topVal)
                                    {
                                        strCalcLookup = lookupRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (i == lookupValues.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottomVal)
                                    {
                                        strCalcLookup = lookupRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else
                                {
                                    if (sourceValue >= bottomVal && sourceValue <= topVal)
                                    {
                                        strCalcLookup = lookupRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                i++;
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
        return strCalcLookup;
    }



    /// <summary>
    /// Brings the grid tab that owns a repeater back into view after a postback by registering a
    /// script that shows that tab. It acts only when a surface is loaded and
    /// MainGridOptions.isTabbed is set.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater) 
    {
        if (SurfaceApp != null)
        {
            if (MainGridOptions.isTabbed)
            {
                // The repeater ID must be "rpt" followed by the grouping field's recId, so "rpt42"
                // gives 42; any other form makes int.Parse throw.
                int surfaceFieldId = int.Parse(repeater.ID.Replace("rpt", ""));
                // The tabs are the surface's active top-level Grouping fields ordered by sequence;
                // GetHashCode on the enum gives its integer value for the criteria string.
                ArrayList gridTabNames = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + pNums.FieldType.Grouping.GetHashCode(), "sequence");
                int i = 0;
                foreach (oSurfaceField surfaceField in gridTabNames)
                {
                    i++;
                    if (surfaceField.recId == surfaceFieldId)
                    {
                        // i is one-based, so the third grouping field produces li:eq(2), the
                        // zero-based jQuery index.
                        string cs = "$('#gSurfaceTabs li:eq(" + (i - 1).ToString() + ") a').tab('show');";
                        // The key "ClickGridTab" is fixed, so a second registration with the same
                        // type and key in one request is not added again.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", cs, true);
                        break;
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// For each module record whose recId equals the surface module enum value, builds the surface
    /// app template from that module's control under controlPath into surfacePath.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        int modPrimary = (int)oModule.modules.surface;
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", modPrimary.ToString()))
        {
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
        }
    }

    /// <summary>
    /// Fills one compare dropdown per column from the first active, filterable, comparable field of
    /// the surface. If there is no such field, nothing is bound.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface="")
    {
        try
        {
            // The loop keeps only the first field by sequence among the active, filterable,
            // comparable fields.
            oSurfaceField firstFilter = null;
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isFilter,isComparable", surface.recId + ",1,1,1", "sequence"))
            {
                firstFilter = surfaceField;
                break;
            }
            if (firstFilter != null)
            {
                // Columns run from 1 to surface.columnCount, and each column's dropdown ID is
                // "ddlCompare_{column}__{surfaceId}", with "__{parentSurface}" appended when a
                // parent is given, e.g. "ddlCompare_2__15__7".
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    // The matching dropdown must exist in pnlSurfaceCompare; if FindControl finds
                    // none, ddlCompare stays null and the first property access throws into the
                    // catch block.
                    DropDownList ddlCompare = null;
                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId + "__" + parentSurface) != null)
                        {
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId + "__" + parentSurface);
                        }
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId) != null)
                        {
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId);
                        }
                    }


                    // There are three data sources. A child surface reads rows of SurfaceApp under
                    // ParentSurfaceItemId through sp_GetChildSurfaceData; a given parentSurface
                    // reads rows of this surface under the current SurfaceAppItem; otherwise the
                    // stored values of the first filter field are used directly.
                    if (IsChildSurface)
                    {
                        List<oDynamicParam> surfaceParams = new List<oDynamicParam>();

                        oDynamicParam surfaceIdParam = new oDynamicParam();
                        surfaceIdParam.paramDisplayName = "SurfaceID";
                        surfaceIdParam.paramObject = SurfaceApp.recId;
                        surfaceParams.Add(surfaceIdParam);

                        oDynamicParam parentIdParam = new oDynamicParam();
                        parentIdParam.paramDisplayName = "ParentSurfaceItemId";
                        parentIdParam.paramObject = ParentSurfaceItemId;
                        surfaceParams.Add(parentIdParam);

                        DataTable dtSurfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", surfaceParams);

                        ddlCompare.DataSource = dtSurfaceData;
                        ddlCompare.DataValueField = "itemID";
                        ddlCompare.DataTextField = firstFilter.surfaceFieldName;
                        if (firstFilter.surfaceFieldTypeId == pNums.FieldType.Date.GetHashCode())
                        {
                            // A computed column whose expression is just the field name gives a
                            // DateTime-typed copy of that column, so the dd/MM/yyyy format string
                            // applies to its text.
                            dtSurfaceData.Columns.Add("dateField", typeof(DateTime), firstFilter.surfaceFieldName);
                            ddlCompare.DataTextField = "dateField";
                            ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                        }
                    }
                    else if(parentSurface != "")
                    {
                        // Without a current item there is no parent id, so this branch assigns no
                        // data source.
                        if (SurfaceAppItem != null)
                        {
                            List<oDynamicParam> surfaceParams = new List<oDynamicParam>();

                            oDynamicParam surfaceIdParam = new oDynamicParam();
                            surfaceIdParam.paramDisplayName = "SurfaceID";
                            surfaceIdParam.paramObject = surface.recId;
                            surfaceParams.Add(surfaceIdParam);

                            oDynamicParam parentIdParam = new oDynamicParam();
                            parentIdParam.paramDisplayName = "ParentSurfaceItemId";
                            parentIdParam.paramObject = SurfaceAppItem.recId;
                            surfaceParams.Add(parentIdParam);

                            DataTable dtSurfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", surfaceParams);

                            ddlCompare.DataSource = dtSurfaceData;
                            ddlCompare.DataValueField = "itemID";
                            ddlCompare.DataTextField = firstFilter.surfaceFieldName;
                            if (firstFilter.surfaceFieldTypeId == pNums.FieldType.Date.GetHashCode())
                            {
                                dtSurfaceData.Columns.Add("dateField", typeof(DateTime), firstFilter.surfaceFieldName);
                                ddlCompare.DataTextField = "dateField";
                                ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                            }
                        } 
                    }
                    else
                    {
                        ArrayList surfaceData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId + "," + firstFilter.recId, "");
                        ddlCompare.DataSource = surfaceData;
                        ddlCompare.DataValueField = "surfaceItemId";
                        // Only Date and Text fields set a display column here; for other field
                        // types DataTextField keeps its current value.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), firstFilter.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Date:
                                ddlCompare.DataTextField = "surfaceFieldValueDate";
                                ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                                break;
                            case pNums.FieldType.Text:
                                ddlCompare.DataTextField = "surfaceFieldValueChar";
                                break;
                        }
                    }
                    ddlCompare.DataBind();
                    // Each column preselects a different entry: column 1 keeps the default, column
                    // 2 takes index 1, column 3 index 2, and columns 4 and later index 3. With
                    // fewer items the highest allowed index is used, e.g. column 5 with three
                    // items takes index 2.
                    if (i > 3 && ddlCompare.Items.Count > 3)
                    {
                        ddlCompare.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 2 && ddlCompare.Items.Count > 2)
                    {
                        ddlCompare.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 1 && ddlCompare.Items.Count > 1)
                    {
                        ddlCompare.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else
                    {
                        // The change handler runs for every column, including column 1, so each
                        // compare column is filled from its initial selection.
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }


                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region javascript

    /// <summary>
    /// Returns the accumulated total for a field in formatString; a field missing from
    /// SurfaceGridTotals yields 0, so format "0.00" gives "0.00".
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal _total = new decimal();
        SurfaceGridTotals.TryGetValue(field, out _total);
        return _total.ToString(formatString);
    }

    /// <summary>
    /// Works like getTotalFor but reads SurfaceGridAverages, which sumDataTable fills.
    /// </summary>
    protected string getAverageFor(string field, string formatString)
    {
        decimal _average = new decimal();
        SurfaceGridAverages.TryGetValue(field, out _average);
        return _average.ToString(formatString);
    }

    /// <summary>
    /// Adds each row's value to SurfaceGridTotals for every total key that is a column of dt, then
    /// sets each average to its total divided by the row count. Totals are added onto what the
    /// dictionary already holds, so summing the same table twice without resetting counts every row
    /// twice.
    /// </summary>
    private void sumDataTable(DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                // The keys are copied to a list because assigning through the indexer while
                // enumerating the dictionary's Keys collection invalidates the enumerator.
                List<string> totalKeys = new List<string>(SurfaceGridTotals.Keys);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    foreach (string field in totalKeys)
                    {
                        if (dt.Columns.Contains(field))
                        {
                            // Empty cells, DBNull included, are written back as 0 in dt itself so
                            // Convert.ToDecimal can read them; the caller's table is changed.
                            if (dt.Rows[i][field].ToString() == "") dt.Rows[i][field] = 0;
                            SurfaceGridTotals[field] += Convert.ToDecimal(dt.Rows[i][field]);
                        }
                    }
                }
                List<string> averageKeys = new List<string>(SurfaceGridAverages.Keys);
                foreach (string field in averageKeys)
                {
                    // Blank rows count in the divisor, so values 10, empty and 20 give a total of
                    // 30 and an average of 10. Every average key must also be a totals key, or the
                    // lookup throws and the catch block redirects.
                    SurfaceGridAverages[field] = SurfaceGridTotals[field] / dt.Rows.Count;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Replaces each row's scheme code in the label with the matching oMedicalScheme name, keeping
    /// the code when none matches, and lets the label wrap instead of staying on one line.
    /// </summary>
    private void SHOU1_SetMedicalAidSchemeColumn(Repeater repeater)
    {
        // All schemes are loaded once, ordered by name, and searched in memory for every row.
        ArrayList lookupMedSchemes = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalScheme), "", "", "name");
        foreach (RepeaterItem rptRow in repeater.Items)
        {
            // Each repeater item must contain this label; a missing one leaves lblSchemeName null,
            // and the next line throws with no catch in this method.
            Label lblSchemeName = rptRow.FindControl("lblPatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName") as Label;
            string itemCode = lblSchemeName.Text;
            // Equals makes the match exact and case-sensitive, and FirstOrDefault takes the first
            // scheme in name order when codes repeat.
            string schemeName = lookupMedSchemes.Cast<oMedicalScheme>().Where(scheme => scheme.code.Equals(itemCode)).Select(scheme => scheme.name).FirstOrDefault();
            lblSchemeName.Text = schemeName != null ? schemeName : itemCode;
            lblSchemeName.RemoveCssClass("nowrap");
            lblSchemeName.AddCssClass("gridlabelwrap");
        }
    }
    #endregion

    #region events

    protected void Page_Init(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            if (SurfaceAppItem == null)
            {
                oSurfaceItem _surfaceItem = new oSurfaceItem();
                _surfaceItem.surfaceId = SurfaceApp.recId;
            }
        }

    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            oUser user = handler.ReturnUser();
            oSurfaceControlParcel controlParcel = new oSurfaceControlParcel();
            if (SurfaceApp != null)
            {

                // Everything in this block runs only on the first request; postbacks reach only
                // the edit-type check at the end.
                if (!Page.IsPostBack)
                {
                    // A parcel left in session by the previous page restores the surface, item and
                    // parent/child context. It is removed so it applies to one load only, and its
                    // SurfaceAppItem must not be null.
                    if (utils.verifySession("SurfaceControlParcel"))
                    {
                        controlParcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                        SurfaceApp = controlParcel.SurfaceApp;
                        SurfaceAppItem = controlParcel.SurfaceAppItem;
                        SurfaceAppItemId = controlParcel.SurfaceAppItem.recId;
                        ParentSurfaceItemId = controlParcel.ParentSurfaceItemId;
                        ParentSurfaceId = controlParcel.ParentSurfaceId;
                        ChildParentSurfaceId = controlParcel.ChildParentSurfaceId;
                        ChildParentSurfaceItemId = controlParcel.ChildParentSurfaceItemId;
                        IsChildSurface = controlParcel.IsChildSurface;
                        IsSubChildSurface = controlParcel.IsSubChildSurface;
                        IsClone = controlParcel.IsClone;
                        utils.disposeSession("SurfaceControlParcel");
                    }

                    pnlSurfaceGrid.Enabled = true;
                    btnNew.Enabled = true;

                    // The item taken from the parcel is cleared again so the grid starts with no
                    // selected item; the parent and child ids restored above stay in place.
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;

                    ActiveTabPanel = String.Empty;

                    int pageNum = 0;
                    // The page size starts at the enum value R50 and is replaced by
                    // MainGridOptions.pagingCount when that is positive. The dropdown moves to
                    // that size only if it lists it, so the grid can page at a size the dropdown
                    // does not show.
                    int pageSize = (int)pNums.SurfacePageResults.R50;

                    if (MainGridOptions.pagingCount > 0)
                    {
                        pageSize = MainGridOptions.pagingCount;
                        if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null)
                            ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
                    }

                    // New is shown when the user's type reaches addAccessType; for a userType of
                    // 5, mimicUserType is compared instead.
                    btnNew.Visible = ((user.userType >= MainGridOptions.addAccessType && user.userType != 5) || (user.mimicUserType >= MainGridOptions.addAccessType && user.userType == 5));
                    BindSurfaceGridColumnFilters(false);     // Filters bound with current postback - this way all required events are fired 

                    #region Check for pre-set filter in STUD1 profile
                    // For setup STUD-1 on the Profiles surface, a preset filter is chosen and the
                    // filters are rebound with it before the grid is bound below.
                    oSetup setup = handler.ReturnSetup(false);
                    if (setup.code == "STUD-1" && SurfaceApp.name == "Profiles")
                    {
                        STUD1_PreSelectProfilesFilter();
                        BindSurfaceGridColumnFilters(true);
                    }
                    #endregion

                    BindSurfaceGrid(pageNum, pageSize);

                    // Get surface data
                    oSurface _surface = SurfaceApp;
                    controlParcel = new oSurfaceControlParcel();
                    bool redirect = false;

                    // A surfaceItemId left in session selects that item and sets redirect, which
                    // leads to view mode only when the surface is neither default-to-form nor
                    // comparable; the session entry is removed either way.
                    if (utils.verifySession("surfaceItemId"))
                    {
                        foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["surfaceItemId"].ToString()))
                        {
                            SurfaceAppItem = si;
                            SurfaceAppItemId = si.recId;
                            redirect = true;
                            break;
                        }
                        utils.disposeSession("surfaceItemId");
                    }

                    // Check surface behaviours
                    if (_surface.isDefaultToForm)
                    {
                        // The new item carries only the surface id, so a non-admin user is sent to
                        // the form with an empty item for this surface.
                        oSurfaceItem _surfaceItem = new oSurfaceItem();
                        _surfaceItem.surfaceId = _surface.recId;
                        bool mcuRedirect = false;
                        // For an admin: if they already have an active, non-deleted item linked to
                        // them, the grid is shown. Otherwise New is hidden and their latest active
                        // linked item is put in the parcel for the form.
                        if (user.userType == (int)pNums.UserType.Admin)
                        {
                            if (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,isDeleted,userLink", _surface.recId + ",1,0," + user.recId, "dateCreated Desc").Count > 0)
                            {
                                TogglePanels("pnlSurfaceGrid");
                                mcuRedirect = true;
                            }
                            else
                            {
                                btnNew.Visible = false;
                                foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,userLink", _surface.recId + ",1," + user.recId, "dateCreated Desc"))
                                {
                                    SurfaceAppItem = si;
                                    SurfaceAppItemId = si.recId;
                                    _surfaceItem = si;
                                    break;
                                }

                                controlParcel.SurfaceApp = SurfaceApp;
                                controlParcel.SurfaceAppItem = _surfaceItem;
                                controlParcel.ParentSurfaceId = ParentSurfaceId;
                                controlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                controlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                controlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                controlParcel.IsChildSurface = IsChildSurface;
                                controlParcel.IsSubChildSurface = IsSubChildSurface;
                                controlParcel.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = controlParcel;
                                // Redirect with false lets the page run on, so the code after this
                                // call still executes in this request; the query string is
                                // replaced by mode=form.
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                        }
                        if (!mcuRedirect)
                        {
                            controlParcel.SurfaceApp = SurfaceApp;
                            controlParcel.SurfaceAppItem = _surfaceItem;
                            controlParcel.ParentSurfaceId = ParentSurfaceId;
                            controlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                            controlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            controlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            controlParcel.IsChildSurface = IsChildSurface;
                            controlParcel.IsSubChildSurface = IsSubChildSurface;
                            controlParcel.IsClone = IsClone;
                            Session["SurfaceControlParcel"] = controlParcel;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        }

                    }
                    else if (_surface.isComparable)
                    {
                        // A comparable surface opens in the compare panel with dropdowns bound for
                        // every column, and the link back to the grid is shown.
                        BindCompareDropdowns(_surface);
                        lnkGridView.Visible = true;
                        TogglePanels("pnlSurfaceCompare");
                    }
                    else if ((RowLimit == 1 || redirect) && SurfaceAppItem != null)
                    {
                        // A surface limited to one row, or an item chosen through session, opens
                        // that item in view mode.
                        controlParcel.SurfaceApp = SurfaceApp;
                        controlParcel.SurfaceAppItem = SurfaceAppItem;
                        controlParcel.ParentSurfaceId = ParentSurfaceId;
                        controlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                        controlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                        controlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                        controlParcel.IsChildSurface = IsChildSurface;
                        controlParcel.IsSubChildSurface = IsSubChildSurface;
                        controlParcel.IsClone = IsClone;
                        Session["SurfaceControlParcel"] = controlParcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }
                    else
                    {
                        TogglePanels("pnlSurfaceGrid");
                    }

                    // Check for referred surface item 
                    if (utils.verifySession("referItem"))
                    {
                        // This check runs after the surface behaviours, whatever they decided; the
                        // session entry is removed before the item is looked up, and a non-numeric
                        // value throws into the catch block.
                        int itemId = int.Parse(Session["referItem"].ToString());
                        utils.disposeSession("referItem");
                        foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString()))
                        {
                            redirect = true;
                            controlParcel.SurfaceApp = SurfaceApp;
                            controlParcel.SurfaceAppItem = si;
                            controlParcel.ParentSurfaceId = ParentSurfaceId;
                            controlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                            controlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            controlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            controlParcel.IsChildSurface = IsChildSurface;
                            controlParcel.IsSubChildSurface = IsSubChildSurface;
                            controlParcel.IsClone = IsClone;
                            Session["SurfaceControlParcel"] = controlParcel;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            break;
                        }
                    }
                    
                }

                // This runs on every request: when no edit type is set, it is taken from
                // MainGridOptions, cast to the enum and stored as its integer value.
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    pNums.SurfaceGridEditType gridEditType = (pNums.SurfaceGridEditType)MainGridOptions.surfaceGridEditTypeId;
                    SurfaceAppGridEditTypeId = gridEditType.GetHashCode();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Changing the page size rebinds from the page number held in txbPageNumber, or from page 0
    /// when that does not parse.
    /// </summary>
    protected void ddSurfaceEntries_SelectedIndexChanged(object sender, EventArgs e)
    {
        int pageNumber = 0;
        int.TryParse(txbPageNumber.Value, out pageNumber);
        int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
        BindSurfaceGrid(pageNumber, pageSize);
    }

    /// <summary>
    /// Moves forward only while the current page is below the total entries from lblCount divided
    /// by the page size.
    /// </summary>
    protected void btnPageNext_Click(object sender, EventArgs e)
    {
        int totalEntries = 0;
        int.TryParse(lblCount.Text, out totalEntries);
        int pageNumber = 0;
        int.TryParse(txbPageNumber.Value, out pageNumber);
        int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
        // If lblCount is empty or not a number, it counts as 0 and the button does nothing.
        if (totalEntries > 0)
        {
            // Pages above 1 compare pageNumber - 1; for example, 120 entries at 50 per page give
            // 2.4, so page 2 passes (1 < 2.4) and txbPageNumber becomes 3.
            if (pageNumber > 1)
            {
                if (pageNumber - 1 < ((decimal)totalEntries / pageSize))
                {
                    txbPageNumber.Value = (pageNumber + 1).ToString();
                    // The textbox is advanced, while BindSurfaceGrid receives the page number read
                    // before the increment, 2 in that example.
                    BindSurfaceGrid(pageNumber, pageSize);
                }
            }
            else
            {
                if (pageNumber < ((decimal)totalEntries / pageSize))
                {
                    txbPageNumber.Value = (pageNumber + 1).ToString();
                    BindSurfaceGrid(pageNumber, pageSize);
                }
            }
        }
    }

    protected void btnPageBack_Click(object sender, EventArgs e)
    {
        int pageNumber = 0;
        int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
        int.TryParse(txbPageNumber.Value, out pageNumber);
        // Page 1 and below cannot go back; from 3 the textbox becomes 2 and BindSurfaceGrid
        // receives 3, the value read before the decrement.
        if (pageNumber > 1)
        {
            txbPageNumber.Value = (pageNumber - 1).ToString();
            BindSurfaceGrid(pageNumber, pageSize);
        }
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        // A search keeps the current page number and page size.
        int pageNumber = 0;
        int.TryParse(txbPageNumber.Value, out pageNumber);
        int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
        BindSurfaceGrid(pageNumber, pageSize);
        BindSurfaceGridColumnFilters(true);                             // For maintaining and refreshing filters after search 
    }

    protected void lnkRefreshFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            // Rebinds the filters with their current selections kept.
            BindSurfaceGridColumnFilters(true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkRemoveFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            BindSurfaceGridColumnFilters(false);    // Reset all filters - required to reset all events
            oSetup setup = handler.ReturnSetup(false);
            // After the reset, the STUD-1 Profiles surface gets its preset filter back, as on
            // first load.
            if (setup.code == "STUD-1" && SurfaceApp.name == "Profiles")
            {
                STUD1_PreSelectProfilesFilter();
                BindSurfaceGridColumnFilters(true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    #endregion

}
