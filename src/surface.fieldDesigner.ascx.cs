/*
 * Handles the field-designer events of a surface control. Buttons open dialogs by registering
 * jQuery `modal()` startup scripts. Links in the rendered surface pick a field by the suffix of
 * their control ID. The save handler copies the form into an `oSurfaceField` and inserts or
 * updates it through `xData`. The session carries state between postbacks: the "surfaceField"
 * entry holds the field being edited, and whether it is present decides update versus insert.
 * After a successful save or delete, the surface is rebuilt with `BuildControl` and the browser
 * returns to the routed page. `ToggleFieldTypes` shows only the form groups that fit the chosen
 * field type, and the Bind methods fill dropdowns under a "0" placeholder item.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase {
    #region  Event Handlers

    /// <summary>
    /// Handler for the save-positions button. `SaveFieldPositions` does the work, and this wrapper
    /// only adds the shared error path that logs and redirects to /error.
    /// </summary>
    protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        // The redirect below passes false for endResponse, so no `ThreadAbortException` is raised
        // that this catch would then swallow. The same pattern holds in every handler here.
        try {   

            SaveFieldPositions();
            
        } catch (Exception ex) {

            // execute exception handler
            exception.HandleException("surface:", 
              System.Reflection.MethodBase.GetCurrentMethod().Name, 
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Leaves the field designer and returns to the page named by the "canvas-title" route. The
    /// session entries set here tell that page which surface item to show inline.
    /// </summary>
    protected void btnCloseField_Click(object sender, EventArgs e) {
        try {   
            string route = handler.GetRoutedData("canvas-title");

            // A child surface needs both ids: "Inline" gets the parent item and "childInline" the
            // child item. A top-level surface only sets "Inline" to its own item id.
            if (IsChildSurface) {       
                Session["Inline"] = ParentSurfaceItemId;
                Session["childInline"] = SurfaceAppItemId;
            } else
                Session["Inline"] = SurfaceAppItemId;
       
            Response.Redirect("/pages/" + route, false);
            
        } catch (Exception ex) {

            // execute exception handler
            exception.HandleException("surface:", 
              System.Reflection.MethodBase.GetCurrentMethod().Name, 
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }
    /// <summary>
    /// Rebinds the lookup categories after the picklist dialog closes, so a category added there
    /// shows at once. `upSurfaceFields.Update()` pushes the refreshed panel back in the partial
    /// postback.
    /// </summary>
    protected void btnClosePicklist_Click(object sender, EventArgs e) {
        try {   
            BindLookupCategories();
            upSurfaceFields.Update();
            
        } catch (Exception ex) {

            // execute exception handler
            exception.HandleException("surface:", 
              System.Reflection.MethodBase.GetCurrentMethod().Name, 
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Rebinds the categories, reloads the lookups control, then reopens the picklist dialog. The
    /// user lands back in the picklist editor with the new category available.
    /// </summary>
    protected void btnCloseCategory_Click(object sender, EventArgs e) {
        try {   
            BindLookupCategories();

            surfaceLookups1.ReloadControl();
            upSurfaceFields.Update();
            // The modal element id is built from the surface name, so "modLoookups" plus a surface
            // named "Orders" targets "#modLoookupsOrders". The script key "myPicklistModal" also
            // used in `btnManagePicklists_Click` keeps the script from being registered twice in
            // one response.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myPicklistModal", "$('#modLoookups" + SurfaceApp.name + "').modal();",
                                                true);
        } catch (Exception ex) {

            // execute exception handler
            exception.HandleException("surfaceLookups", 
              System.Reflection.MethodBase.GetCurrentMethod().Name, 
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnManagePicklists_Click(object sender, EventArgs e) {
        try {
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myPicklistModal", "$('#modLoookups" + SurfaceApp.name + "').modal();",
                                                    true);
        } catch (Exception ex) {

            // execute exception handler
            exception.HandleException("surface:", 
              System.Reflection.MethodBase.GetCurrentMethod().Name, 
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Opens the lookup-category dialog for this surface. The element id is "modLookupCategories"
    /// followed by the surface name.
    /// </summary>
    protected void btnLookCat_Click(object sender, EventArgs e) {
        try {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myCatModal", "$('#modLookupCategories" + SurfaceApp.name + "').modal();",
                                                    true);
        } catch (Exception ex) {

            // execute exception handler
            exception.HandleException("surface:", 
              System.Reflection.MethodBase.GetCurrentMethod().Name, 
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Puts the current surface into `Session["surface"]` before `surfaceGrids1` reloads, so that
    /// control can read which surface's grid options to show. Nothing happens when `SurfaceApp` is
    /// null.
    /// </summary>
    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try {
            if (SurfaceApp != null) {
                Session["surface"] = SurfaceApp;
                //show modal
                surfaceGrids1.ReloadControl();
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myGridOptionsModal", "$('#modGridOptions" + SurfaceApp.name + "').modal();",
                                                    true);
            }
        } catch (Exception ex) {

            // execute exception handler
            exception.HandleException("surface:", 
              System.Reflection.MethodBase.GetCurrentMethod().Name, 
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Closing the grid-options dialog only refreshes the fields update panel; no data is saved
    /// here.
    /// </summary>
    protected void btnCloseGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
            upSurfaceFields.Update();
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Starts a blank field. `surfaceFieldId` is set to 0 and the "surfaceField" session entry is
    /// disposed, because `btnSaveSurfaceField_Click` tests that entry with `utils.verifySession` to
    /// choose between update and insert.
    /// </summary>
    protected void btnNewField_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
            {
                    Session["surfaceFieldId"] = 0;
                    utils.disposeSession("surfaceField");
                    var SurfaceField = new oSurfaceField();
                    // Fills the form from a fresh `oSurfaceField`, so every input shows the
                    // object's default values rather than the last field edited.
                    PopulateFieldFormValues(ref SurfaceField);
                    upSurfaceFields.Update();

                // Both possible container dialogs are scrolled to the top before the field dialog
                // opens, whichever one is on the page.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myNewFieldScroll", " $(\"#modChildApp\").scrollTop(0);", true);
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myNewFieldScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);

                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myNewField", "$('#modField" + SurfaceApp.name + "').modal();",
                                                        true);
            }
            else
            {
                Response.Redirect("/home", false);
            }
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds a field inside a group: the clicked link's ID names the group field. For example, a
    /// `LinkButton` with ID "lnkInAdAddress" gives the field name "Address". `Replace` removes the
    /// text anywhere in the ID, not only at its start.
    /// </summary>
    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        var surfaceFields = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {

                if (SurfaceApp != null)
                {
                    var surfaceFieldName = ((LinkButton)sender).ID.Replace("lnkInAd", "");
                    var surfaceId = SurfaceApp.recId;

                    if (surfaceId > 0 && surfaceFieldName != string.Empty)
                    {
                        // Looks up fields of this surface with that exact name. Only the first
                        // match is used, thanks to the `break`, and no match leaves the form
                        // untouched.
                        surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + surfaceFieldName);
                        foreach (oSurfaceField sl in surfaceFields)
                        {
                            Session["surfaceFieldId"] = 0;
                            utils.disposeSession("surfaceField");
                            var SurfaceField = new oSurfaceField();

                            // The new child defaults to a Textbox, and its `parentId` is the group
                            // field's `recId`, so the form opens with the group preselected as
                            // parent.
                            SurfaceField.surfaceFieldTypeId = (int)pNums.FieldType.Textbox;
                            SurfaceField.parentId = sl.recId;
                            PopulateFieldFormValues(ref SurfaceField);
                            upSurfaceFields.Update();
                            break;
                        }

                        // Runs even when no field matched, so the form groups still follow
                        // whatever type is selected in `ddFieldTypes`.
                        ToggleFieldTypes();

                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myNewGroupScroll", " $(\"#modChildApp\").scrollTop(0);", true);
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myNewGroupScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);

                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + "').modal();",
                                                        true);
                    }
                }
            }
            // Separate from the branch above: whenever `SurfaceApp` is missing, the user is sent
            // to /home.
            if (SurfaceApp != null)
            {
            }
            else
            {
                Response.Redirect("/home", false);
            }
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the field dialog, either updating the field held in the session or inserting a new
    /// one. Each failed check shows a message in `pnlResultSurfaceField` and stores nothing.
    /// Success rebuilds the surface and redirects back to the routed page.
    /// </summary>
    protected void btnSaveSurfaceField_Click(object sender, EventArgs e)
    {
        var SurfaceField = new oSurfaceField();
        var surfaceApp = new oSurface();
        try
        {
            if(SurfaceApp != null) {
                surfaceApp = SurfaceApp;

                if (utils.verifySession("surfaceField"))
                    {
                        // Edit path: the session object carries the `recId` and any properties the
                        // form does not cover, so only the form's values are overwritten on it.
                        SurfaceField = (oSurfaceField)Session["surfaceField"];
                        // `SaveFieldFormValues` returns false after it has already logged the
                        // error and started the /error redirect, so returning here avoids a second
                        // response.
                        if (!SaveFieldFormValues(ref SurfaceField)) return;
                        // The same three checks guard both update and insert. A SurfaceRelated
                        // field may not point at its own surface. A SurfaceRelatedMultiple field
                        // needs a real field picked, because "0" is the placeholder value from
                        // BindSurfaceApps and BindSurfaceAppFields. It also may not point at its
                        // own surface. As on insert, the rebuilt name may not be another field's.
                        if (SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelated && surfaceApp.name == SurfaceField.relationalSurface) {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "The surface app " + surfaceApp.name + " cannot be added as a grid field to the surface app " + surfaceApp.name + ".";
                        } else if (SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelatedMultiple && SurfaceField.relationalFields == "0") {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "Please select a Surface Field.";
                        } else if (SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelatedMultiple && surfaceApp.name == SurfaceField.relationalSurface) {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "A surface field cannot relate to a field on the same surface app.";
                        } else if (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceApp.recId + "," + SurfaceField.surfaceFieldName).Cast<oSurfaceField>().Any(f => f.recId != SurfaceField.recId)) {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "A surface field with this name already exists on this surface app.";
                        } else {
                            // `UpdateTyped` keys the write on `recId`. A false result leaves no
                            // message and no redirect, so the dialog stays as it was.
                            if (xData.UpdateTyped("recId",SurfaceField.recId.ToString(), typeof(oSurfaceField), SurfaceField))
                            {
                                // `BuildControl` regenerates the surface with the changed field
                                // before the session is refreshed and the page is left.
                                BuildControl(surfaceApp);
                                Session["surfaceFieldId"] = SurfaceField.recId;
                                Session["surfaceField"] = SurfaceField;
                                pnlResultSurfaceField.Visible = true;
                                lblResultSurfaceField.Text = "your changes were updated successfully.";

                                string route = handler.GetRoutedData("canvas-title");
                                if (IsChildSurface) {       
                                    Session["Inline"] = ParentSurfaceItemId;
                                    Session["childInline"] = SurfaceAppItemId;
                                } else
                                    Session["Inline"] = SurfaceAppItemId;

                                Response.Redirect("/pages/" + route, false);
                            }
                        }
                    } else
                    {
                        // Insert path: a new `oSurfaceField` is filled from the form. Unlike the
                        // edit path, the duplicate-name test runs before the three relation
                        // checks.
                        if (!SaveFieldFormValues(ref SurfaceField)) return;

                        // `VerifyExists` matches on surface id and the rebuilt name together, e.g.
                        // "12,Contact_HomeAddress_Street". The same name on another surface does
                        // not block the insert.
                        if (!(xData.VerifyExists("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceApp.recId + "," + SurfaceField.surfaceFieldName, "", "", false)))
                        {
                            if (SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelated && surfaceApp.name == SurfaceField.relationalSurface) {
                                pnlResultSurfaceField.Visible = true;
                                lblResultSurfaceField.Text = "The surface app " + surfaceApp.name + " cannot be added as a grid field to the surface app " + surfaceApp.name + ".";
                            } else if (SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelatedMultiple && SurfaceField.relationalFields == "0") {
                                pnlResultSurfaceField.Visible = true;
                                lblResultSurfaceField.Text = "Please select a Surface Field.";
                            } else if (SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelatedMultiple && surfaceApp.name == SurfaceField.relationalSurface) {
                                pnlResultSurfaceField.Visible = true;
                                lblResultSurfaceField.Text = "A surface field cannot relate to a field on the same surface app.";
                            } else {
                                // The owning surface id is assigned only here, since the form has
                                // no input for it.
                                SurfaceField.surfaceId = surfaceApp.recId;

                                // `SaveTyped` returns the new `recId`. A value of 0 or less is
                                // treated as a failed insert, and no message or redirect follows.
                                SurfaceField.recId = xData.SaveTyped("recId", typeof(oSurfaceField), SurfaceField);

                                if (SurfaceField.recId > 0)
                                {
                                    BuildControl(surfaceApp);
                                    Session["surfaceFieldId"] = SurfaceField.recId;
                                    Session["surfaceField"] = SurfaceField;
                                    pnlResultSurfaceField.Visible = true;
                                    lblResultSurfaceField.Text = "your surface field was created successfully.";

                                    string route = handler.GetRoutedData("canvas-title");
                                    if (IsChildSurface) {       
                                        Session["Inline"] = ParentSurfaceItemId;
                                        Session["childInline"] = SurfaceAppItemId;
                                    } else
                                        Session["Inline"] = SurfaceAppItemId;

                                    Response.Redirect("/pages/" + route, false);
                                }
                            }
                        } else
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "A surface field with this name already exists on this surface app.";

                        }
                    }

            }

        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Opens the dialog on an existing field: the part of the link ID after "lnkInEd" is the field
    /// name. The loaded field goes into `Session["surfaceField"]`, which puts the next save on the
    /// update path.
    /// </summary>
    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        var SurfaceField = new oSurfaceField();
        var surfaceFields = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceApp != null)
                {
                    var surfaceFieldName = ((LinkButton)sender).ID.Replace("lnkInEd", "");
                    var surfaceId = SurfaceApp.recId;

                    if (surfaceId > 0 && surfaceFieldName != string.Empty)
                    {
                        // Only the first field with that name on this surface is loaded. With no
                        // match, `ToggleFieldTypes` and the dialog still run with the form as it
                        // was.
                        surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + surfaceFieldName);
                        foreach (oSurfaceField sl in surfaceFields)
                        {
                            Session["surfaceFieldId"] = sl.recId;
                            SurfaceField = sl;

                            PopulateFieldFormValues(ref SurfaceField);
                            Session["surfaceField"] = SurfaceField;
                            upSurfaceFields.Update();
                            break;
                        }

                        ToggleFieldTypes();

                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myEditFieldScroll", " $(\"#modChildApp\").scrollTop(0);", true);
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myEditFieldScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);

                        // The ":first" selector opens only the first element with that id, should
                        // the markup contain more than one.
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + ":first').modal();",
                                                        true);
                    }
                }
            }
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Deletes the field named by the link ID after "lnkInDel". A missing `SurfaceApp` sends the
    /// user home before any lookup.
    /// </summary>
    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        var surfaceFields = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceApp == null)
                {
                    Response.Redirect("/home", false);
                    return;
                }
                var surfaceFieldName = ((LinkButton)sender).ID.Replace("lnkInDel", "");
                var surfaceId = SurfaceApp.recId;

                if (surfaceId > 0 && surfaceFieldName != string.Empty)
                {
                    surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + surfaceFieldName);
                    foreach (oSurfaceField sl in surfaceFields)
                    {
                        // Only the first match is considered. If `DeleteTyped` fails, the loop
                        // still breaks, so the page stays without a rebuild or redirect.
                        if (xData.DeleteTyped("recId", sl.recId.ToString(), typeof(oSurfaceField))) {
                            BuildControl(SurfaceApp);

                            string route = handler.GetRoutedData("canvas-title");
                            if (IsChildSurface) {       
                                Session["Inline"] = ParentSurfaceItemId;
                                Session["childInline"] = SurfaceAppItemId;
                            } else
                                Session["Inline"] = SurfaceAppItemId;

                            Response.Redirect("/pages/" + route, false);

                        }
                        break;
                    }
                }
            }
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Reshows the form groups for the newly chosen field type; see `ToggleFieldTypes`.
    /// </summary>
    protected void ddFieldTypes_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            ToggleFieldTypes();
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void ddParentFields_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// The controlled-value input is shown only while the box is checked. `ToggleFieldTypes`
    /// applies the same rule for CheckBox fields.
    /// </summary>
    protected void chkIsControlled_CheckedChanged(object sender, EventArgs e)
    {
        if (chkIsControlled.Checked)
        {
            controlledValue.Visible = true;
        } else
            controlledValue.Visible = false;
    }
    /// <summary>
    /// The dropdown's value is the surface name, because `BindSurfaceApps` binds `DataValueField`
    /// to "name". That name then selects which fields fill `ddSurfaceAppFields`.
    /// </summary>
    protected void ddSurfaceApps_SelectedIndexChanged(object sender, EventArgs e) {
        try {
            var dd = (DropDownList)sender;
            string surfaceName = dd.SelectedValue.ToString();
            BindSurfaceAppFields(surfaceName);
        } catch (Exception ex) {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the actions list for the chosen action type and shows its group. The action source
    /// group stays as it was until an action is picked.
    /// </summary>
    protected void ddActionTypes_SelectedIndexChanged(object sender, EventArgs e) {
        BindActions(ddActionTypes.SelectedValue.ToString());

        actionGroup.Visible = true;
    }

    protected void ddActions_SelectedIndexChanged(object sender, EventArgs e) {
        string actionName = ddActions.SelectedItem.Text;

        // The same lists as PopulateFieldFormValues binds on edit, so the chosen source is shown there.
        switch (actionName) {
            case "Copy":
                BindActionSource(ddFieldTypes.SelectedValue);
                break;
            case "VAT":
                BindActionSource(((int)pNums.FieldType.Decimal).ToString());
                break;
            case "Age":
                // Age accepts two field types, passed as their two integer values joined by "|".
                BindActionSource(((int)pNums.FieldType.DateTime).ToString() + "|" + ((int)pNums.FieldType.Date).ToString());
                break;
            case "Gender":
                BindActionSource(((int)pNums.FieldType.Picklist).ToString());
                break;
        }

        // Shown even for an action name not listed in the switch, in which case the source list is
        // not rebound.
        actionSourceGroup.Visible = true;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies the form onto the field. Each int.TryParse leaves 0 when the text is blank or not
    /// numeric. The sequence is read from the selected item's text, not its value. Returns false
    /// when the form could not be read, so the caller stores nothing.
    /// </summary>
    private bool SaveFieldFormValues(ref oSurfaceField _SurfaceField)
    {
        // Each checkbox is copied unconditionally. Type-specific values further down are set only
        // for their types, so on an edited field other types' values keep what was stored.
        try
        {
            _SurfaceField.isActive = chkActiveField.Checked;
            _SurfaceField.isFilter = chkFilter.Checked;
            _SurfaceField.isGrid = chkGridActive.Checked;
            _SurfaceField.required = chkRequired.Checked;

            _SurfaceField.isAutoPostback = chkIsAutoPostback.Checked;

            _SurfaceField.isHidden = chkHiddenField.Checked;
            _SurfaceField.isHiddenFromWizzard = chkHiddenWizzard.Checked;
            _SurfaceField.isReadOnly = chkReadOnlyField.Checked;

            _SurfaceField.isUnique = chkUnique.Checked;
            int length = 0;
            int.TryParse(txtLength.Value, out length);
            _SurfaceField.length = length;
            int parentId = 0;
            int.TryParse(ddParentFields.SelectedValue, out parentId);
            _SurfaceField.parentId = parentId;
            int sequence = 0;
            // For example, an item whose text is "3" stores sequence 3 whatever its value is. Text
            // that is not a number stores 0.
            int.TryParse(ddSequence.SelectedItem.Text, out sequence);
            _SurfaceField.sequence = sequence;
            _SurfaceField.surfaceFieldDisplay = txtDisplay.Value;

            _SurfaceField.placeholder = txtPlaceholder.Value;

            int fieldType = 0;
            int.TryParse(ddFieldTypes.SelectedValue, out fieldType);
            _SurfaceField.surfaceFieldTypeId = fieldType;

            // The name comes in three forms. FieldGroup and PhoneNumber use the display text
            // alone, and HyperLink uses the parent item text plus the display. Every other type
            // also prepends the display of the selected parent's own parent. The parts are joined
            // by "_" after `stripCharacters` and removal of spaces.
            if (ddFieldTypes.SelectedValue != ((int)pNums.FieldType.FieldGroup).ToString() &&
                ddFieldTypes.SelectedValue != ((int)pNums.FieldType.PhoneNumber).ToString())
            {
                if (ddFieldTypes.SelectedValue != ((int)pNums.FieldType.HyperLink).ToString())
                {
                    int parentFieldId = 0;
                    string parentDisplay = string.Empty;
                    
                    if (ddParentFields.SelectedValue != null) {
                        // `Int32.Parse` throws on a value that is not numeric, which sends control
                        // to the catch below, so the method returns false.
                        parentFieldId = Int32.Parse(ddParentFields.SelectedValue);
                        // Two lookups: the selected parent field by its `recId`, then that field's
                        // own parent. The last match's display becomes the leading part of the
                        // name.
                        var parentAppField = xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceField),
                            "recId", parentFieldId.ToString());
                        foreach (oSurfaceField surfaceField in parentAppField) {
                            var parentField = xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceField),
                                "recId", surfaceField.parentId.ToString());
                            foreach (oSurfaceField pField in parentField) {
                                parentDisplay = pField.surfaceFieldDisplay;
                            }
                        }
                    }
                    // Worked example: grandparent display "Contact", parent item "Home Address"
                    // and display "Street Name" give "Contact_HomeAddress_StreetName", if
                    // `stripCharacters` keeps those letters. With no grandparent found,
                    // `parentDisplay` stays empty and the name starts with "_".
                    _SurfaceField.surfaceFieldName = utils.stripCharacters(parentDisplay).Replace(" ", "") + "_" +
                                                     utils.stripCharacters(ddParentFields.SelectedItem.Text).
                                                         Replace(" ", "") + "_" +
                                                     utils.stripCharacters(txtDisplay.Value).Replace(" ", "");
                } else {
                    _SurfaceField.surfaceFieldName = utils.stripCharacters(ddParentFields.SelectedItem.Text).
                                                             Replace(" ", "") + "_" +
                                                     utils.stripCharacters(txtDisplay.Value).Replace(" ", "");
                }

            }
            else
            {
                _SurfaceField.surfaceFieldName = utils.stripCharacters(txtDisplay.Value).Replace(" ", "");
            }
            // `Int32.Parse` throws on a non-numeric value, so a lookup-category list must always
            // carry a numeric value such as its "0" placeholder.
            _SurfaceField.lookupCategory = Int32.Parse(ddLookupCategory.SelectedValue);
            // Index 0 is the placeholder, so `relationalObject` changes only for a real selection.
            // Otherwise an edited field keeps its old value.
            if (ddModuleLookup.SelectedIndex > 0) {
                _SurfaceField.relationalObject = ddModuleLookup.SelectedValue;
            }

            var relationalSurface = "";

            // Only the two surface-relation types store a related surface. All other types get "",
            // which keeps them clear of the self-reference checks in the save handler.
            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelatedMultiple || _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceRelated)
                relationalSurface = ddSurfaceApps.SelectedValue;

            _SurfaceField.relationalSurface = relationalSurface;
            // Stored for every type. It is the "0" placeholder when no related field was picked,
            // which the SurfaceRelatedMultiple check tests.
            _SurfaceField.relationalFields = ddSurfaceAppFields.SelectedValue;

            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Content)
            {
                int contentId = 0;
                int.TryParse(ddContent.SelectedValue, out contentId);
                _SurfaceField.contentId = contentId;
            }

            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.DateDTF)
            {
                _SurfaceField.defaultToCurrent = chkDefaultCurrent.Checked;
            }

            if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.CheckBox)
            {
                _SurfaceField.isControlled = chkIsControlled.Checked;
                _SurfaceField.controlledValue = txtControlledValue.Value;
            }

            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Label 
                || _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Button 
                || _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.HTMLText)
            {
                _SurfaceField.controlText = txtControlText.Value;
            }

            // Composite reuses `contentId`, filled from `ddComposite`, whose value is a
            // `canvasId`. A field therefore holds a content id or a composite canvas id depending
            // on its type.
            if(_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Composite)
            {
                int compositeId = 0;
                int.TryParse(ddComposite.SelectedValue, out compositeId);
                _SurfaceField.contentId = compositeId;
            }

            // Each action value is converted only when non-empty. `Convert.ToInt32` throws on
            // non-numeric text, which also lands in the catch.
            if (ddActionSource.SelectedValue != null && ddActionSource.SelectedValue != string.Empty) _SurfaceField.actionSource = Convert.ToInt32(ddActionSource.SelectedValue);
            if (ddActions.SelectedValue != null && ddActions.SelectedValue != string.Empty) _SurfaceField.action = Convert.ToInt32(ddActions.SelectedValue);
            if (ddActionTypes.SelectedValue != null && ddActionTypes.SelectedValue != string.Empty) _SurfaceField.actionType = Convert.ToInt32(ddActionTypes.SelectedValue);
            return true;
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, 0, true);
            // Logs, starts the redirect and returns false, so the save handler stops without
            // writing anything.
            Response.Redirect("/error", false);
            return false;
        }
    }

    /// <summary>
    /// Resets every optional form group to its default, then the switch on the selected field type
    /// turns on only what that type uses. For example, Dropdown shows the picklist and module
    /// lookup groups, hides the length group and enables autopostback.
    /// </summary>
    private void ToggleFieldTypes()
    {
        try
        {
            lookupGroup.Visible = false;
            moduleLookupGroup.Visible = false;

            validationGroup.Visible = true;
                lengthGroup.Visible = true;
            
            surfaceApp.Visible = false;
            surfaceAppFields.Visible = false;

            content.Visible = false;
            defaultDateCurrent.Visible = false;
            isControlled.Visible = false;
            controlledValue.Visible = false;
            controlText.Visible = false;
            isAutoPostback.Visible = false;
            
            parentGroup.Visible = true;
            // The current parent selection is remembered before `BindParentFields` refills the
            // list, then reselected if that value still exists. Otherwise the rebind would drop
            // the user's choice.
            string parentValue = "0";
            if (ddParentFields.SelectedItem != null)
                parentValue = ddParentFields.SelectedItem.Value;

                BindParentFields();

                if (ddParentFields.Items.FindByValue(parentValue) != null)
                    ddParentFields.Items.FindByValue(parentValue).Selected = true;

            chkGridActive.Visible = true;
            chkFilter.Visible = true;
            chkHiddenField.Visible = true;
            chkHiddenWizzard.Visible = false;
            chkReadOnlyField.Visible = true;
            placeholderGroup.Visible = false;
            compositeGroup.Visible = false;

            //actions
            chkUnique.Visible = false;
            actionTypeGroup.Visible = true;
            // The action groups open in steps: choosing an action type shows the actions, and
            // choosing an action shows its source. Index 0 is a placeholder at each step.
            if (ddActionTypes.SelectedIndex > 0) {
                actionGroup.Visible = true;
                if (ddActions.SelectedIndex > 0) {
                    actionSourceGroup.Visible = true;
                }
            }

            // `Int32.Parse` throws if the selected value is not numeric, which sends control to
            // the catch and the /error redirect. A number with no matching case keeps the defaults
            // set above.
            var fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), Int32.Parse(ddFieldTypes.SelectedValue));
            switch (fieldType)
            {
                // A field group is a container, so its validation, length, grid, filter and action
                // settings are hidden. The wizard-hidden option is shown only for this type.
                case pNums.FieldType.FieldGroup:
                    validationGroup.Visible = false;
                    lengthGroup.Visible = false;
                    chkGridActive.Visible = false;
                    chkFilter.Visible = false;
                    chkHiddenField.Visible = false;
                    chkReadOnlyField.Visible = true;
                    chkHiddenWizzard.Visible = true;
                    //actions
                    actionTypeGroup.Visible = false;
                    actionGroup.Visible = false;
                    actionSourceGroup.Visible = false;
                    break;
                case pNums.FieldType.HyperLink:
                        validationGroup.Visible = false;
                        lengthGroup.Visible = false;
                        chkGridActive.Visible = false;
                        chkFilter.Visible = false;
                        chkHiddenField.Visible = true;
                        chkReadOnlyField.Visible = false;

                    //actions
                    actionTypeGroup.Visible = false;
                    actionGroup.Visible = false;
                    actionSourceGroup.Visible = false;
                    break;
                case pNums.FieldType.Textbox:
                    isAutoPostback.Visible = true;
                    placeholderGroup.Visible = true;
                    chkUnique.Visible = true;
                    break;
                case pNums.FieldType.CheckBox:
                    isAutoPostback.Visible = true;
                    isControlled.Visible = true;
                    // The controlled value input appears only while "is controlled" is already
                    // checked, matching `chkIsControlled_CheckedChanged`.
                    if (chkIsControlled.Checked)
                        controlledValue.Visible = true;
                    chkUnique.Visible = true;
                    break;
                case pNums.FieldType.Number:
                    isAutoPostback.Visible = true;
                    break;
                case pNums.FieldType.Dropdown:
                    lookupGroup.Visible = true;
                    moduleLookupGroup.Visible = true;
                    lblLookupCat.Text = "Picklist Category";
                    lengthGroup.Visible = false;
                    isAutoPostback.Visible = true;
                    break;
                case pNums.FieldType.DropdownCascade:
                        lookupGroup.Visible = true;
                        moduleLookupGroup.Visible = true;
                        lblLookupCat.Text = "Picklist Category";
                        lengthGroup.Visible = false;
                        isAutoPostback.Visible = true;
                        break;
                case pNums.FieldType.DateDTF:
                    isAutoPostback.Visible = true;
                    lengthGroup.Visible = false;
                    defaultDateCurrent.Visible = true;
                    break;
                case pNums.FieldType.Button:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    isAutoPostback.Visible = true;
                    break;
                case pNums.FieldType.RadioButton:
                    isAutoPostback.Visible = true;
                    lookupGroup.Visible = true;
                    lblLookupCat.Text = "RadioButtonList Category";
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.Label:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.SurfaceRelated:
                    lengthGroup.Visible = false;
                    surfaceApp.Visible = true;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.Grid:
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.SurfaceRelatedMultiple:
                    lengthGroup.Visible = false;
                    surfaceApp.Visible = true;
                    surfaceAppFields.Visible = true;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.Image:
                    break;
                case pNums.FieldType.Content:
                    content.Visible = true;
                        lengthGroup.Visible = false;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.Video:
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.TextReadOnly:
                    isAutoPostback.Visible = false;
                    placeholderGroup.Visible = true;
                    break;
                case pNums.FieldType.Record:
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.Json:
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.HTMLText:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                        break;
                case pNums.FieldType.Composite:
                    lengthGroup.Visible = false;
                    compositeGroup.Visible = true;
                    break;
                case pNums.FieldType.Tree:
                    isAutoPostback.Visible = true;
                    lookupGroup.Visible = true;
                    lblLookupCat.Text = "CheckboxList Category";
                    lengthGroup.Visible = false;
                    break;
                    case pNums.FieldType.PhoneMobile:
                        lengthGroup.Visible = false;
                        break;
                }
        }
        catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, 0, true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists active surfaces sorted by the "surface" column. Each item shows the surface title and
    /// carries the surface name as its value, which is what gets compared with `SurfaceApp.name` on
    /// save.
    /// </summary>
    private void BindSurfaceApps() {
        try {
            var surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "isActive", "1", "surface");
            ddSurfaceApps.DataSource = surfaces;
            ddSurfaceApps.DataTextField = "surface";
            ddSurfaceApps.DataValueField = "name";
            ddSurfaceApps.DataBind();
            // The "0" placeholder is what the surface-relation checks treat as no selection.
            ddSurfaceApps.Items.Insert(0, new ListItem("Select Surface", "0"));

            // Gives the fields list its placeholder before any surface is chosen.
            // `BindSurfaceAppFields` later clears and refills it.
            ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
        } catch (Exception ex) {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, 0, true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills `ddSurfaceAppFields` with the active fields of the surface with this name, showing
    /// each field's display text with its `recId` as value. With the "0" placeholder selected, no
    /// surface matches and the list holds only the placeholder.
    /// </summary>
    private void BindSurfaceAppFields(string surfaceName) {
        try {
            var surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceName);
            ddSurfaceAppFields.Items.Clear();
            foreach (oSurface surface in surfaces) {
                var surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive",
                    surface.recId + ",1");
                ddSurfaceAppFields.DataSource = surfaceFields;
                ddSurfaceAppFields.DataTextField = "surfaceFieldDisplay";
                ddSurfaceAppFields.DataValueField = "recId";
                ddSurfaceAppFields.DataBind();
            }

            ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
        } catch (Exception ex) {
            // execute exception handler
            exception.HandleException("canvas:",
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds active content items by title, with `recId` as the value that `SaveFieldFormValues`
    /// stores in `contentId` for Content fields.
    /// </summary>
    private void BindContent() {
        try {
            var content = xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "isActive", "1", "title");
            ddContent.DataSource = content;
            ddContent.DataTextField = "title";
            ddContent.DataValueField = "recId";
            ddContent.DataBind();
            ddContent.Items.Insert(0, new ListItem("Select Content", "0"));
        } catch (Exception ex) {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, 0, true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds all composites, using empty criteria, sorted by name. Each item's value is the
    /// composite's `canvasId`, which `SaveFieldFormValues` stores in `contentId` for Composite
    /// fields.
    /// </summary>
    private void BindComposite()
    {
        try
        {
            var composites = xData.GetTypedByCriteriaSpecific("recId", typeof(oComposite), "", "", "composite");
            ddComposite.DataSource = composites;
            ddComposite.DataTextField = "composite";
            ddComposite.DataValueField = "canvasId";
            ddComposite.DataBind();
            ddComposite.Items.Insert(0, new ListItem("Select Composite", "0"));
        } catch (Exception ex)
        {
            // execute exception handler
            exception.HandleException("surface:",
              System.Reflection.MethodBase.GetCurrentMethod().Name,
              ex, 0, true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
