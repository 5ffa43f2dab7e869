/*
 * Shows the records of a surface in a paged, filterable repeater grid. ReloadControl sets the page
 * size and who may add, fills the column filter list boxes, then binds the grid. BindSurfaceGrid
 * combines the filter selections (through BuildSurfaceGridFilter), the search box and the page box
 * into a record count and one page of rows, binds every repeater, and applies aggregates and
 * setup-specific column rules. Each filter list is filled with the distinct values of the rows
 * that currently match, so rebinding filters with selections kept narrows each list by the others.
 * Most catch blocks log the error and redirect to the error page rather than rethrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using System.Reflection;
using System.Globalization;

using framework_library;
using framework_business;

public partial class controls_surface_surface_grid : controls_surface_surface {

    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";

    /// <summary>
    /// Entry point for loading the grid. Filters are bound before the grid because BindSurfaceGrid
    /// reads the filter list boxes to build its WHERE text.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false) {
        oUser svUser = handler.ReturnUser();

        int startIndex = 0;
        // Falls back to the R50 page size unless the grid options give a positive paging count.
        int pagingCount = (int)pNums.SurfacePageResults.R50;

        if (MainGridOptions.pagingCount > 0) {
            pagingCount = MainGridOptions.pagingCount;

            // The dropdown only shows the configured size if it already lists that value.
            // Otherwise it keeps its current selection while the grid still pages by the
            // configured count.
            if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null)
                ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
        }

        // A userType of 5 is checked through mimicUserType instead of userType. Every other user
        // type is compared directly against addAccessType.
        btnNew.Visible = (svUser.userType >= MainGridOptions.addAccessType && svUser.userType != 5) || (svUser.mimicUserType >= MainGridOptions.addAccessType && svUser.userType == 5) ? true : false;

        //bind the filters
        BindSurfaceGridColumnFilters(false);
        // For STUD-1 Profiles the filters are bound twice. The first pass, without kept
        // selections, fills the lists from all rows. The status preselection is then applied. The
        // second pass keeps that selection, so every other list is narrowed to rows with that
        // status.
        oSetup svSetup = handler.ReturnSetup(false);

        //Filter on profiles grid for the page
        if (svSetup.code == "STUD-1") {
            if (SurfaceApp.name == "Profiles") {
                STUD1_PreSelectProfilesFilter();
                BindSurfaceGridColumnFilters(true);
            }
        }

        BindSurfaceGrid(startIndex, pagingCount);
    }

    public override void SaveControl(Boolean finish, Boolean draft, Boolean closing) { }

    /// <summary>
    /// Returns the number of rows on the bound page, or 0 when the data is null or an exception was
    /// caught. The startIndex argument is replaced by a value worked out from the page box.
    /// </summary>
    private int BindSurfaceGrid(int startIndex, int maxRecords) {
        int gridCount = 0;

        try {
            oUser svUser = handler.ReturnUser();
            oSetup svSetup = handler.ReturnSetup(false);

            if (SurfaceApp != null) {
                oSurface svSurface = SurfaceApp;

                DataTable svSurfaceData;

                //build fitler
                string svFilter = BuildSurfaceGridFilter();

                string svSearchString = txbSearchSurface.Value;

                int linkUserId = 0;
                // The user from the handler is replaced by the session user when the session holds
                // one.
                if (utils.verifySession("user"))
                    svUser = (oUser)Session["user"];

                // linkUserId stays 0 unless the surface is linked to users and the current user is
                // an Admin. In that case the count and data queries receive that user's recId.
                if (svSurface.linkUser && svUser.userType == (int)pNums.UserType.Admin) linkUserId = svUser.recId;

                //get count for page count / index
                int svRecordCount = 0;
                // The count uses the same filter and search as the paged query, so the page count
                // matches the rows that can actually be shown.
                if (svSurface.isPublished) svRecordCount = xData.GetPublishedSurfaceDataCount(svSurface.recId, linkUserId, svSearchString, svFilter, false);
                else svRecordCount = xData.GetSurfaceQueryDataCount(svSurface.recId, linkUserId, svSearchString, svFilter, false);

                // Whole pages, at least one: 100 records at 50 per page gives "2", 101 gives "3",
                // 0 gives "1". A maxRecords of zero throws here and goes to the catch.
                lblPageCount.Text = ((svRecordCount - 1) / maxRecords + 1).ToString();

                // With a single page all paging controls are disabled. This includes the case of
                // no records at all, which still counts as one page.
                if (lblPageCount.Text == "1") {
                    btnPageBack.Enabled = false;
                    btnPageNext.Enabled = false;
                    txbPageNumber.Disabled = true;
                }
                else {
                    btnPageBack.Enabled = true;
                    btnPageNext.Enabled = true;
                    txbPageNumber.Disabled = false;
                }

                lblCount.Text = svRecordCount.ToString();

                //Use updated count to get correct starting position
                int currentPage = 1;
                // A value that does not parse leaves currentPage at 0. The grid then starts at row
                // 0 and the box is reset to "1".
                if (txbPageNumber.Value != string.Empty)
                    int.TryParse(txbPageNumber.Value, out currentPage);

                //keep the current page within the page count
                if (currentPage > int.Parse(lblPageCount.Text))
                    currentPage = int.Parse(lblPageCount.Text);

                // Example: page 3 at 50 per page gives startIndex (3 - 1) * 50 = 100. A typed page
                // 7 when only 2 pages exist is first clamped to 2, which gives 50.
                if (currentPage > 0)
                    startIndex = (currentPage - 1) * maxRecords;
                else
                    startIndex = 0;

                if (currentPage > 0)
                    txbPageNumber.Value = currentPage.ToString();
                else
                    txbPageNumber.Value = "1";

                //get the order by clause
                string svOrderBy = BuildSurfaceOrderBy(SurfaceApp.recId);

                //Get the grid data
                if (svSurface.isPublished) svSurfaceData = framework_business.xData.GetPublishedSurfaceDataPaged(svSurface.recId, startIndex, maxRecords, svOrderBy, svSearchString, User.recId, linkUserId, svFilter, false, false, false, "");
                else svSurfaceData = framework_business.xData.GetSurfaceQueryDataPaged(svSurface.recId, startIndex, maxRecords, svOrderBy, svSearchString, User.recId, linkUserId, svFilter, false, false);

                if (svSurfaceData != null)
                    gridCount = svSurfaceData.Rows.Count;

                // Only direct children of pnlSurfaceGrid that are exactly Repeater are bound.
                // Subclasses of Repeater and nested repeaters are skipped.
                foreach (Control ctr in pnlSurfaceGrid.Controls) {
                    if (ctr.GetType() == typeof(Repeater)) {
                        Repeater rptSurfaces = (Repeater)ctr;

                        //add aggregates
                        SetAggregates(svSurfaceData, svSurface.recId);

                        rptSurfaces.DataSource = svSurfaceData;
                        rptSurfaces.DataBind();

                        //Based on the mode and the profile check the visable columns
                        if (svSetup.code == "STUD-1") {
                            // This check matches any surface name that starts with "Profiles".
                            // ReloadControl's preselection requires the name to equal "Profiles"
                            // exactly.
                            if (SurfaceApp.name.StartsWith("Profiles")) {
                                //Sets the current profile columns
                                STUD1_SetProfilesVisibleColumns(rptSurfaces, svUser);
                            }
                        }

                        //Patient management header shows/hides the medical aid scheme
                        if (svSetup.code == "SHOU-1") {
                            if (SurfaceApp.name.Contains("PatientManagement")) {
                                SHOU1_SetMedicalAidSchemeColumn(rptSurfaces);
                            }
                        }

                    }
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect lets the rest of the page lifecycle run. Execution
            // continues here and returns the gridCount reached so far.
            Response.Redirect("/error", false);
        }

        return gridCount;
    }

    /// <summary>
    /// When several option rows match the surface, the defaultSort of the last one returned is
    /// used.
    /// </summary>
    private string BuildSurfaceOrderBy(int surfaceId) {

        string svOrderBy = "";

        //set the default from options
        foreach (oSurfaceGridOptions svOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString())) {
            svOrderBy = svOption.defaultSort;
        }

        return svOrderBy;
    }

    /// <summary>
    /// Runs before the repeater is bound so that item templates start from zeroed totals and
    /// averages.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId) {
        try {
            Dictionary<string, decimal> diCol = SurfaceGridTotals;
            Dictionary<string, decimal> diAvg = SurfaceGridAverages;

            //check for aggregates (and thus visibility)
            foreach (oSurfaceGridOptions svOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString())) {
                // Each configured aggregate field gets its totals and averages entry reset to 0.
                // It is removed first because Add throws on a duplicate key. Entries for other
                // keys already in the dictionaries are left as they are.
                if (svOption.showAggregate) {
                    //get surface fields for that
                    foreach (oSurfaceGridAggregate svAggregate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString())) {
                        foreach (oSurfaceField svSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", svAggregate.surfaceFieldId.ToString())) {
                            if (diCol.ContainsKey(svSurfaceField.surfaceFieldName))
                                diCol.Remove(svSurfaceField.surfaceFieldName);
                            diCol.Add(svSurfaceField.surfaceFieldName, 0);

                            if (diAvg.ContainsKey(svSurfaceField.surfaceFieldName))
                                diAvg.Remove(svSurfaceField.surfaceFieldName);
                            diAvg.Add(svSurfaceField.surfaceFieldName, 0);
                        }
                    }
                }
            }

            // The reset dictionaries are assigned back to the properties before sumDataTable
            // processes the page's rows.
            SurfaceGridTotals = diCol;
            SurfaceGridAverages = diAvg;

            sumDataTable(surfaceData);
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Applies a per-user column layout for STUD-1 Profiles. The layout is read from a companion
    /// surface named after the canvas display plus " Columns". That surface has one field ending in
    /// "Field" holding a column name and one ending in "OnGrid" holding "1" for shown.
    /// </summary>
    private void STUD1_SetProfilesVisibleColumns(Repeater repeater, oUser user) {

        try {
            // The routed canvas title is compared against the lowercased surface name. A title
            // containing the name in any other case does not match.
            if (handler.GetRoutedData("canvas-title").Contains(SurfaceApp.name.ToLower())) {
                foreach (oCanvas svCanvases in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", handler.GetRoutedData("canvas-title"))) {
                    foreach (oSurface svSurfaces in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", svCanvases.display + " Columns")) {
                        // Only the first 500 layout rows are read, for the current user's recId.
                        DataTable svSurfaceData = xData.GetSurfaceQueryDataPaged(svSurfaces.recId, 0, 500, "", "", user.recId, 0, "", false, false);

                        oSurfaceField svFieldField = new oSurfaceField();
                        oSurfaceField svOnGridField = new oSurfaceField();

                        foreach (oSurfaceField svFields in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", svSurfaces.recId.ToString())) {
                            // When several fields share a suffix, the last one returned wins. If
                            // either kind is missing, its recId stays at the default and the
                            // layout is skipped.
                            if (svFields.surfaceFieldName.EndsWith("Field"))
                                svFieldField = svFields;
                            else if (svFields.surfaceFieldName.EndsWith("OnGrid"))
                                svOnGridField = svFields;
                        }

                        // Both fields must exist and their columns must be present in the layout
                        // data. Otherwise the indexers below would fail.
                        if (svFieldField.recId > 0 && svOnGridField.recId > 0 && svSurfaceData.Columns[svFieldField.surfaceFieldName] != null && svSurfaceData.Columns[svOnGridField.surfaceFieldName] != null) {
                            foreach (DataRow dr in svSurfaceData.Rows) {
                                //find the th<field> header cell named by the row's field
                                HtmlTableCell thTest = (HtmlTableCell)repeater.Controls[0].Controls[0].FindControl("th" + dr[svFieldField.surfaceFieldName].ToString());

                                if (thTest != null) {
                                    // Any value other than the text "1", including empty or null,
                                    // hides the column.
                                    if (dr[svOnGridField.surfaceFieldName].ToString() != "1") {
                                        thTest.Attributes.Add("data-visible", "false"); //Hides the column
                                        thTest.Attributes["data-priority"] = "99"; //Moves the hidden column to the end of the table
                                    }
                                    else
                                        thTest.Attributes.Remove("date-visible");
                                }
                            }
                        }

                        // Only the first matching " Columns" surface per canvas is applied. Errors
                        // are logged without redirecting, so the grid still shows with its default
                        // columns.
                        break;
                    }
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        }
    }

    //pre-select the status filter from the canvas title
    private void STUD1_PreSelectProfilesFilter() {
        // Only filter fields of this surface whose display is "Status" are preselected.
        try {
            foreach (oSurfaceField svField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,surfaceFieldDisplay", SurfaceApp.recId + ",1,Status", "sequence")) {
                HtmlGenericControl divFilter = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + svField.surfaceFieldName);
                ListBox colDataSource = (ListBox)divFilterColumns.FindControl("colFilter_" + svField.surfaceFieldName);

                if (divFilter != null && colDataSource != null && handler.GetRoutedData("canvas-title").Contains(SurfaceApp.name.ToLower())) {
                    // The status is whatever is left of the canvas title after removing the
                    // lowercased surface name. For example, a title "profilesactive" with the name
                    // "Profiles" leaves "active".
                    string canvasFilter = handler.GetRoutedData("canvas-title").Replace(SurfaceApp.name.ToLower(), "");

                    if (canvasFilter.Length > 0) {
                        ListItem matchedItem = null;
                        foreach (ListItem item in colDataSource.Items) {
                            // List items are matched by text with spaces removed and lowercased,
                            // so an item "Active" matches "active". The first match wins.
                            if (item.Text.Replace(" ", "").ToLower() == canvasFilter) {
                                matchedItem = item;
                                break;
                            }
                        }

                        // With no match, a "-" item is added and selected. The filter then asks
                        // for that value instead of leaving the status unfiltered.
                        if (matchedItem == null) {
                            colDataSource.Items.Add(new ListItem("-", "-"));
                            colDataSource.Items.FindByValue("-").Selected = true;
                        }
                        else
                            colDataSource.Items.FindByValue(matchedItem.Value).Selected = true;

                        // The disabled attribute stops the user from changing the preselected
                        // status in the browser.
                        colDataSource.Attributes.Add("disabled", "true");
                    }
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Builds a WHERE fragment of one "field IN (values)" clause per filter field that has a
    /// selection. It returns an empty string when filtering is off, nothing is selected, or an
    /// error occurs.
    /// </summary>
    private string BuildSurfaceGridFilter() {

        string svFilter = "";
        StringBuilder svText = new StringBuilder();

        try {
            if (MainGridOptions.allowFilter) {
                foreach (oSurfaceField svField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId + ",1", "sequence")) {
                    ListBox lstFilterField = (ListBox)divFilterColumns.FindControl("colFilter_" + svField.surfaceFieldName);

                    if (lstFilterField != null) {
                        //get values as string
                        bool svIsFieldNumber = false;

                        if (svField.surfaceFieldTypeId == (int)pNums.FieldType.Number || svField.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
                            svIsFieldNumber = true;

                        int[] selectedValues = lstFilterField.GetSelectedIndices();
                        string svValues = "";

                        for (int i = 0; i < selectedValues.Count(); i++) {
                            string svRawValue = lstFilterField.Items[selectedValues[i]].Value;
                            // "(blank)" is the display text given to empty values by
                            // BindSurfaceGridColumnFilters. It is turned back into an empty string
                            // here.
                            if (svRawValue == "(blank)") svRawValue = "";
                            // Year-only dates are listed by their year and stored as 1 January.
                            if (svRawValue != "" && svField.surfaceFieldTypeId == (int)pNums.FieldType.Date && svField.surfaceDateTypeId == (int)pNums.DateType.YearOnly) svRawValue += "/01/01";

                            //numbers go in as they are, anything else as a quoted literal
                            double svNumber;
                            string svTempValue;
                            // Only number and decimal fields whose value parses under the
                            // invariant culture go in unquoted. An empty value on a number field
                            // fails the parse and becomes ''. A text value O'Neil becomes
                            // 'O''Neil', because the quote is doubled.
                            if (svIsFieldNumber && double.TryParse(svRawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out svNumber))
                                svTempValue = svRawValue.Trim();
                            else
                                svTempValue = "'" + svRawValue.Replace("'", "''") + "'";

                            if (svValues == string.Empty)
                                svValues = svTempValue;
                            else
                                svValues += ", " + svTempValue;
                        }

                        if (svValues != string.Empty) {
                            // Clauses are joined with AND, each on its own line. For example,
                            // Status with Active and Closed plus Age with 5 gives "Status IN
                            // ('Active', 'Closed') ", a line break, then " AND Age IN (5) ".
                            if (svText.ToString() == string.Empty)
                                svText.AppendLine(svField.surfaceFieldName + " IN (" + svValues + ") ");
                            else
                                svText.AppendLine(" AND " + svField.surfaceFieldName + " IN (" + svValues + ") ");
                        }
                    }
                }

                svFilter = svText.ToString();
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return svFilter;
    }

    /// <summary>
    /// Refills each filter list box from the distinct values of the rows that match the search and,
    /// when retainSelections is true, the current filter selections. The finally block hides the
    /// filter area unless at least one list was bound, and that includes the early returns.
    /// </summary>
    private void BindSurfaceGridColumnFilters(bool retainSelections = true) {
        bool hasFilter = false;

        try {
            if (SurfaceApp == null) return;

            if (!MainGridOptions.allowFilter) return;

            string filter = "";
            string searchString = txbSearchSurface.Value;

            //if we need to retain the selections, build the filter off the existing columns
            if (retainSelections) {
                //build filter
                filter = BuildSurfaceGridFilter();
            }

            //set userId if grid is link user and user 1
            int linkUserId = 0;
            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)Session["user"];

            if (SurfaceApp.linkUser && user.userType == (int)pNums.UserType.Admin) linkUserId = user.recId;

            //get count for the number of rows in the query
            int svRecordCount = 0;
            if (SurfaceApp.isPublished) svRecordCount = xData.GetPublishedSurfaceDataCount(SurfaceApp.recId, linkUserId, searchString, filter);
            else svRecordCount = xData.GetSurfaceQueryDataCount(SurfaceApp.recId, linkUserId, searchString, filter);

            //get filter data
            DataTable svFilteringData;

            // The page size passed is the full record count, so every matching row is loaded to
            // collect distinct values.
            if (SurfaceApp.isPublished) svFilteringData = xData.GetPublishedSurfaceDataPaged(SurfaceApp.recId, 0, svRecordCount, "", searchString, User.recId, linkUserId, filter);
            else svFilteringData = xData.GetSurfaceQueryDataPaged(SurfaceApp.recId, 0, svRecordCount, "", searchString, User.recId, linkUserId, filter);

            //check for add button
            int surfaceActionId = 0;
            // When several actions have the Hide type and "Visible" action, the recId of the last
            // one is used. If none exist, the id stays 0.
            foreach (oSurfaceAction svAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", (int)Enums.ControlAction.Hide + ",Visible")) {
                surfaceActionId = svAction.recId;
            }

            //set up for checking visibility
            bool visible = true;

            //build surface field filter
            ArrayList filterFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId + ",1", "sequence");
            foreach (oSurfaceField svField in filterFields) {
                HtmlGenericControl divFilter = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + svField.surfaceFieldName);
                ListBox colDataSource = (ListBox)divFilterColumns.FindControl("colFilter_" + svField.surfaceFieldName);

                if (colDataSource == null || divFilter == null) continue;

                visible = true;

                #region check surface action
                //check for visibility, to start block
                if (svField.actionType == (int)Enums.ControlAction.Hide && svField.action == surfaceActionId) {
                    visible = false;

                    //check source is in value list
                    string svActionValue = "";
                    foreach (string svString in svField.actionValue.Split(';')) {
                        svActionValue = svActionValue + "|" + svString + "|";
                    }

                    foreach (oSurfaceField svSourceField in filterFields) {
                        if (svSourceField.recId != svField.actionSource) continue;

                        ListBox colFilterSource = (ListBox)divFilterColumns.FindControl("colFilter_" + svSourceField.surfaceFieldName);

                        if (colFilterSource != null) {
                            foreach (ListItem svItem in colFilterSource.Items) {
                                if (svItem.Selected && svActionValue.Contains("|" + svItem.Value + "|")) {
                                    visible = true;
                                    break;
                                }
                            }
                        }
                        // Only the first filter field whose recId equals actionSource is checked.
                        // If the source is not a filter field, the field stays hidden.
                        break;
                    }
                }

                if (visible) {
                    divFilter.Visible = true;
                    divFilter.Attributes.Remove("style");
                }
                else {
                    //clear current filter selection, as would be overhang from before an action is applied
                    colDataSource.ClearSelection();

                    //clear data for control
                    colDataSource.Items.Clear();

                    //disable control and div
                    divFilter.Attributes.Add("style", "display: none");

                    continue;
                }
                #endregion

                //grab the selected values and add them to an array so when they're rebound they can be pre-set to be selected
                int[] selectedValues = colDataSource.GetSelectedIndices();
                // Selected values are saved before DataBind, because DataBind replaces all the
                // items.
                string[] selectedValueItems = new string[selectedValues.Count<int>()];

                for (int i = 0; i < selectedValues.Count<int>(); i++) {
                    selectedValueItems[i] = colDataSource.Items[selectedValues[i]].Value;
                }

                // ToTable with distinct set to true keeps one row per distinct value of this
                // field.
                DataTable dtSelectedData = svFilteringData.DefaultView.ToTable(true, svField.surfaceFieldName);

                #region fix values
                foreach (DataRow dr in dtSelectedData.Rows) {
                    if (dr[0].ToString().Trim() == string.Empty) dr[0] = "(blank)";
                    if (svField.surfaceFieldTypeId == (int)pNums.FieldType.Date) {
                        // Year-only dates are listed by their year, such as "2019".
                        // BuildSurfaceGridFilter turns that back into "2019/01/01".
                        if (svField.surfaceDateTypeId == (int)pNums.DateType.YearOnly) {
                            DateTime dtValue = new DateTime();
                            if (DateTime.TryParse(dr[0].ToString(), out dtValue))
                                dr[0] = dtValue.Year.ToString();
                        }
                    }
                }
                #endregion

                colDataSource.DataSource = dtSelectedData;
                colDataSource.DataTextField = svField.surfaceFieldName;
                colDataSource.DataValueField = svField.surfaceFieldName;
                colDataSource.DataBind();

                hasFilter = true;

                // When retainSelections is false, the saved values are dropped and the lists come
                // back with no selection.
                if (retainSelections) {
                    //reapply selections
                    foreach (string val in selectedValueItems) {
                        if (colDataSource.Items.FindByValue(val) != null)
                        {
                            colDataSource.Items.FindByValue(val).Selected = true;
                        }
                        else
                        {
                            oSetup svSetup = handler.ReturnSetup(false);
                            // Only STUD-1 Profiles re-adds a saved value that is missing from the
                            // new data. This keeps a preselected "-" or a status that no row has.
                            if (svSetup.code == "STUD-1")
                            {
                                //the only mode for student
                                if (SurfaceApp.name == "Profiles")
                                {
                                    colDataSource.Items.Add(new ListItem(val, val));
                                    colDataSource.Items.FindByValue(val).Selected = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally {
            if (hasFilter) divFilterColumns.Visible = true;
            else divFilterColumns.Visible = false;
        }
    }

    /// <summary>
    /// Adds or removes the noShowSurfaceAdd class without touching the other classes and drops
    /// empty tokens. For example, "btn  primary" becomes "btn primary" when shown and "btn primary
    /// noShowSurfaceAdd" when hidden. Exceptions are ignored.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn) {
        try {
            string cls = "noShowSurfaceAdd";

            if (show) {
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] {"", cls}).ToArray());
            }
            else {
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", cls}).Concat(new[] { cls }).ToArray());
            }
        }
        catch { }
    }

    /// <summary>
    /// Both known panel names show New and Bulk Update and hide Edit, differing only in which panel
    /// is visible. Any other name changes nothing, but the heading update panel is still refreshed.
    /// </summary>
    private void TogglePanels(string panelName) {
        switch (panelName) {
            case "pnlSurfaceGrid":
                ToggleHeadingButtonVisibility(true, btnNew);
                ToggleHeadingButtonVisibility(true, btnBulkUpdate);
                ToggleHeadingButtonVisibility(false, btnEdit);
                pnlSurfaceGrid.Visible = true;
                pnlSurfaceCompare.Visible = false;
                break;
            case "pnlSurfaceCompare":
                ToggleHeadingButtonVisibility(true, btnNew);
                ToggleHeadingButtonVisibility(true, btnBulkUpdate);
                ToggleHeadingButtonVisibility(false, btnEdit);
                pnlSurfaceGrid.Visible = false;
                pnlSurfaceCompare.Visible = true;
                break;
        }

        upHeading.Update();
    }
}
