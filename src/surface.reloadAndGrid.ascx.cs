/*
 * Binds a surface's data grid and switches between its grid, view and edit panels. ReloadControl
 * sets the page size and New-button access, rebinds the grid for top-level surfaces, then loads an
 * item into the view or form panel unless the call is only persisting. BindSurfaceGrid follows one
 * of two paths: a child surface fetches rows linked to its parent item through stored procedures,
 * while a top-level surface computes paging, clamps the requested page and fetches one filtered
 * page. Both paths feed the same repeater binding, and SetAggregates zeroes the configured running
 * totals and averages and then sums the table before each bind.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using framework_library;
using framework_business;
using ASP;
using Telerik.Web.UI;


public partial class controls_surface_surface : ISurfaceBase
{

    #region Routines

    /// <summary>
    /// App-relative virtual paths; the leading "~" is resolved against the application root by
    /// ASP.NET.
    /// </summary>
    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";

    /// <summary>
    /// Entry point on each reload: grid binding runs first, so a top-level surface's grid is
    /// refreshed even when an item form is then shown; with isPersisting true only the grid work
    /// happens and the visible panel is left as it is.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        oUser targetUser = framework_business.handler.ReturnUser();
        int startIndex = 0;
        // Fallback page size of 50, used when the grid options give no positive pagingCount.
        int maxRecords = 50;

        // Get the records per page for this surface
        if (this.MainGridOptions.pagingCount > 0)
        {
            maxRecords = this.MainGridOptions.pagingCount;

            // The dropdown is only synced when it lists the configured count, because setting
            // SelectedValue to a value not in the list throws ArgumentOutOfRangeException.
            if (ddSurfaceEntries.Items.FindByValue(this.MainGridOptions.pagingCount.ToString()) != null)
                ddSurfaceEntries.SelectedValue = this.MainGridOptions.pagingCount.ToString();
        }

        // Adjust buttons based on user type
        this.btnNew.Visible = targetUser.userType >= this.MainGridOptions.addAccessType;

        // Populate the surface grid
        if (!this.IsChildSurface)
        {
            // Child surfaces skip this; their grid is bound elsewhere. The startIndex of 0 is only
            // a starting value, since BindSurfaceGrid recomputes it from the page number box for
            // top-level surfaces.
            this.BindSurfaceGrid(startIndex, maxRecords);
            this.BindSurfaceGridColumnFilters(false);
        }

        // Load the surface item and pull item fields.
        if (!isPersisting)
        {
            // An existing record (recId above 0) or a new one opens an item panel; anything else
            // falls back to the grid panel.
            if (item.recId > 0 | isNew)
            {
                // Load the form for editing
                if (targetUser.userType > 2)
                {
                    // Users with userType above 2 get the design-time lookups bound and the field
                    // modal shown; lower types instead lose the layout toggle, inline buttons and
                    // parent surface options.
                    this.BindFieldTypes();
                    this.BindSequence();
                    this.BindLookupCategories();
                    this.BindSurfaceApps();
                    this.BindContent();
                    this.BindComposite();
                    this.BindActionTypes();

                    // Toggle the admin area for super users only
                    CheckBox chkToggle = (CheckBox)this.pnlSurfaceForm.FindControl("chkToggleLayout");
                    if (chkToggle != null)
                        chkToggle.Visible = true;

                    this.pnlSurfaceFieldModal.Visible = true;
                }
                else
                {
                    this.chkToggleLayout.Visible = false;
                    EnableInlineButtons(false);
                    this.pnlParentSurfaceOptions.Visible = false;
                }

                if (isView)
                {
                    PopulateSurfaceView(item, false);
                    TogglePanels("pnlSurfaceView");
                }
                else
                {
                    PopulateSurfaceForm(item, isNew);
                    // Each call passes a source date-of-birth field name and a target age field
                    // name; the two pairs and the patient type field cover specific form layouts
                    // by their field names.
                    CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                    CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                    SetPatientType("PatientType_PatientType_PatientType");
                    TogglePanels("pnlSurfaceForm");
                }
            }
            else
                TogglePanels("pnlSurfaceGrid");
        }
    }

    /// <summary>
    /// Delegates to PerformSave with the finish and draft flags; the closing flag is not passed on.
    /// </summary>
    public override void SaveControl(bool finish, bool draft, bool closing)
    {
        PerformSave(finish, draft);
    }

    /// <summary>
    /// Returns the number of rows bound, or 0 when there is no surface, no matching data or an
    /// exception; on failure the error is logged and a non-ending redirect to /error is issued, so
    /// the method still returns normally.
    /// </summary>
    private int BindSurfaceGrid(int startIndex, int maxRecords)
    {
        int surfaceItemCount = 0;

        try
        {
            oUser user = framework_business.handler.ReturnUser();

            if (this.SurfaceApp != null)
            {
                oSurface oSurface = this.SurfaceApp;
                System.Data.DataTable dt = new System.Data.DataTable();

                if (this.IsChildSurface)
                {
                    // CHILD SURFACE
                    // This is a child surface.  Get details of parent surface.
                    // Get the child grid display fields for this surface.
                    // Prep the grid with SHIM columns based on the display.
                    // Build a dynamic query to get as many records from the child surface as there are columns.
                    // Bind the grid.
                    if (this.ParentSurfaceItemId != 0)
                    {
                        // Hide the filter panel
                        this.pnlSurfaceGridFilter.Visible = false;

                        // Match the page title to the parent's surface item display field.
                        // Load the parent object to determine how it plays out on the child form.
                        foreach (oSurface s in this.MainSurface)
                        {
                            // For each child surface, loads the parent surface's active
                            // relational-object fields in sequence order; the criteria values are
                            // comma-joined to match the three column names, e.g. ParentSurfaceId
                            // 12 gives "12,1," followed by the enum's numeric value.
                            ArrayList parentFields = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", this.ParentSurfaceId + ",1," + (int)surfaceFieldType.RelationalObject, "sequence", "pal_");

                            foreach (oSurfaceField f in parentFields)
                            {
                                // Only the parent field that points at this child surface by name
                                // drives the query.
                                if (f.relationalSurface == s.name)
                                {
                                    int rowLimit = 0;
                                    // relationalValues holds the row limit; a non-numeric or empty
                                    // value leaves rowLimit at 0.
                                    int.TryParse(f.relationalValues, out rowLimit);

                                    // Controlled fields use the summarized procedure; otherwise
                                    // the detail procedure runs with the same three parameters.
                                    if (f.isControlled)
                                    {
                                        // This is a controlled result set.  Identify which value of the parent drives the result.
                                        List<oDynamicParam> query = new List<oDynamicParam>();

                                        oDynamicParam p1 = new oDynamicParam();
                                        p1.paramDisplayName = "SurfaceID";
                                        p1.paramObject = this.SurfaceApp.recId;
                                        query.Add(p1);

                                        oDynamicParam p2 = new oDynamicParam();
                                        p2.paramDisplayName = "ParentSurfaceItemId";
                                        p2.paramObject = this.ParentSurfaceItemId;
                                        query.Add(p2);

                                        oDynamicParam p3 = new oDynamicParam();
                                        p3.paramDisplayName = "RowLimit";
                                        p3.paramObject = rowLimit;
                                        query.Add(p3);

                                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", query, "pal_", false);
                                    }
                                    else
                                    {
                                        // This is not a controlled value.  Match the relational surface up with the currently viewed item.
                                        List<oDynamicParam> query = new List<oDynamicParam>();

                                        oDynamicParam p1 = new oDynamicParam();
                                        p1.paramDisplayName = "SurfaceID";
                                        p1.paramObject = this.SurfaceApp.recId;
                                        query.Add(p1);

                                        oDynamicParam p2 = new oDynamicParam();
                                        p2.paramDisplayName = "ParentSurfaceItemId";
                                        p2.paramObject = this.ParentSurfaceItemId;
                                        query.Add(p2);

                                        oDynamicParam p3 = new oDynamicParam();
                                        p3.paramDisplayName = "RowLimit";
                                        p3.paramObject = rowLimit;
                                        query.Add(p3);

                                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", query, "pal_", false);

                                        if (rowLimit > 0)
                                        {
                                            // With rowLimit 5 the heading gains " (Last 5)"; the
                                            // Contains check stops the suffix from being appended
                                            // again on every reload.
                                            string suffix = " (Last " + rowLimit.ToString() + ")";
                                            if (!this.lblPanelHeading.Text.Contains(suffix))
                                                this.lblPanelHeading.Text += suffix;

                                            // Check to see if the row limit is set to 1 AND that there is actually data.  If there is
                                            // a row then this indicates a 1:1 relationship and the data should be flowed into the fields.
                                            if (this.RowLimit == 1 && dt.Rows.Count == 1)
                                            {
                                                // The first column of the single row is taken as the
                                                // item's recId, and the first item found for it
                                                // becomes the current SurfaceAppItem.
                                                foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", dt.Rows[0][0].ToString(), "", "pal_"))
                                                {
                                                    this.SurfaceAppItem = i;
                                                    break;
                                                }
                                            }
                                        }

                                        // When no child rows came back and the field defaults to
                                        // current, the query is repeated with this child surface's
                                        // own id, parent item 0 and no RowLimit parameter.
                                        if (dt.Rows.Count == 0 && f.defaultToCurrent)
                                        {
                                            int sessionUserId = 0;

                                            if (utils.verifySession("user"))
                                                sessionUserId = ((oUser)Session["user"]).recId;

                                            query = new List<oDynamicParam>();

                                            oDynamicParam p4 = new oDynamicParam();
                                            p4.paramDisplayName = "SurfaceID";
                                            p4.paramObject = s.recId;
                                            query.Add(p4);

                                            oDynamicParam p5 = new oDynamicParam();
                                            p5.paramDisplayName = "ParentSurfaceItemId";
                                            p5.paramObject = 0;
                                            query.Add(p5);

                                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", query, "pal_", false);
                                        }
                                    }

                                    // Stops after the first matching parent field; the outer loop
                                    // still goes on to the remaining surfaces, so a later match
                                    // replaces dt.
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Build any filter on the grid
                    string gridFilter = this.BuildSurfaceGridFilter();

                    // Check to see if this is a patient user.  If so then lock the surface items for them.
                    int linkUser = 0;
                    // A session user, when present, replaces the handler's user for the link
                    // check.
                    if (utils.verifySession("user"))
                        user = (oUser)Session["user"];

                    // Only general-type users on a surface with linkUser set get their recId
                    // passed, which restricts both the count and the page query to that user's
                    // items; otherwise 0 is passed.
                    if (oSurface.linkUser && user.userType == (int)utilities.userType.general)
                        linkUser = user.recId;

                    // Find out how many records are there.
                    int totalRecords = xData.GetSurfaceDataCount(oSurface.recId, linkUser, gridFilter);

                    // Get the page count and validate the value entered into the text box
                    if (((totalRecords / maxRecords)).ToString().Contains("."))
                    {
                        lblPageCount.Text = (int.Parse((totalRecords / maxRecords + 1).ToString().Substring(0, (totalRecords / maxRecords + 1).ToString().IndexOf(".")).ToString()) + 2).ToString();
                    }
                    else
                    {
                        // Whole pages, at least one: 120 records at 50 per page gives 3 pages,
                        // 100 gives 2 and 0 gives 1.
                        lblPageCount.Text = ((totalRecords - 1) / maxRecords + 1).ToString();
                    }

                    // Toggle the page count controls
                    if (lblPageCount.Text == "1")
                    {
                        // A single page disables back, next and the page number box; any other
                        // count enables them.
                        btnPageBack.Enabled = false;
                        btnPageNext.Enabled = false;
                        txbPageNumber.Disabled = true;
                    }
                    else
                    {
                        btnPageBack.Enabled = true;
                        btnPageNext.Enabled = true;
                        txbPageNumber.Disabled = false;
                    }

                    // Get a total of the records
                    lblCount.Text = totalRecords.ToString();

                    // Set the start index based on the page number
                    int pageNumber = 1;
                    // An unparseable page number makes TryParse set pageNumber to 0, which then
                    // maps to startIndex 0 and a displayed page of "1".
                    if (txbPageNumber.Value != String.Empty)
                        int.TryParse(txbPageNumber.Value, out pageNumber);

                    // Requests beyond the last page are clamped: page 7 with 3 pages becomes page
                    // 3, giving startIndex (3 - 1) * 50 = 100 at 50 per page.
                    if (pageNumber > int.Parse(lblPageCount.Text))
                        pageNumber = int.Parse(lblPageCount.Text);

                    if (pageNumber > 0)
                        startIndex = (pageNumber - 1) * maxRecords;
                    else
                        startIndex = 0;

                    // The clamped or defaulted page is written back so the box shows the page
                    // actually loaded.
                    if (pageNumber > 0)
                        txbPageNumber.Value = pageNumber.ToString();
                    else
                        txbPageNumber.Value = "1";

                    // Check the search text box.
                    // Pass it to the DB-function for a full-text search.
                    string value = txbSearchSurface.Value;

                    // Load the grid
                    dt = xData.GetSurfaceDataPaged(oSurface.recId, startIndex, maxRecords, "", value, this.User.recId, linkUser, gridFilter);
                }

                // A child surface with no matching parent field leaves dt as the empty table
                // created earlier, so the count is 0 rather than null.
                if (dt != null)
                    surfaceItemCount = dt.Rows.Count;

                // Only direct children of the grid panel whose type is exactly Repeater are bound;
                // nested or derived repeaters are not matched by this type comparison.
                foreach (Control control in this.pnlSurfaceGrid.Controls)
                {
                    if (control.GetType() == typeof(Repeater))
                    {
                        Repeater rpTest = (Repeater)control;
                        // Aggregates are reset and summed from dt before DataBind, so the totals
                        // match the rows being bound.
                        SetAggregates(dt, oSurface.recId);
                        rpTest.DataSource = dt;
                        rpTest.DataBind();
                    }
                }
            }
        }
        catch (Exception exc)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return surfaceItemCount;
    }

    /// <summary>
    /// Resets the total and average entries to 0 for every aggregate field of the surface, then
    /// sums the table; errors are logged and redirect to /error without ending the response.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            Dictionary<string, decimal> totals = this.SurfaceGridTotals;
            Dictionary<string, decimal> averages = this.SurfaceGridAverages;

            // Grid options are loaded for this surface; only those with showAggregate set add
            // aggregate fields.
            ArrayList gridOptions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false);

            foreach (oSurfaceGridOptions option in gridOptions)
            {
                if (option.showAggregate)
                {
                    // The aggregate rows are selected by surface id alone, so each showing option
                    // yields the same field set; the remove-then-add below keeps repeats from
                    // throwing on a duplicate key.
                    ArrayList aggregateFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false);

                    foreach (oSurfaceGridAggregate af in aggregateFields)
                    {
                        // Each aggregate row names one surface field by recId; the field's name
                        // becomes the key in both dictionaries.
                        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", af.surfaceFieldId.ToString(), "", "pal_", false);

                        foreach (oSurfaceField field in surfaceFields)
                        {
                            if (totals.ContainsKey(field.surfaceFieldName))
                                totals.Remove(field.surfaceFieldName);

                            // Dictionary.Add throws on an existing key, hence the preceding
                            // Remove; the net effect is resetting the entry to 0.
                            totals.Add(field.surfaceFieldName, 0.0M);

                            if (averages.ContainsKey(field.surfaceFieldName))
                                averages.Remove(field.surfaceFieldName);

                            averages.Add(field.surfaceFieldName, 0.0M);
                        }
                    }
                }
            }

            // The updated dictionaries are written back through the property setters before the
            // summing step reads them.
            this.SurfaceGridTotals = totals;
            this.SurfaceGridAverages = averages;

            // Summing runs after every configured key has been zeroed, so values from a previous
            // bind are not carried over into this one.
            this.sumDataTable(surfaceData);

        }
        catch (Exception exc)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
