/*
 * Handles the postback events of a grid of surface items: refreshing the current page, opening the
 * new, edit or view form, cloning, soft-deleting, toggling two checkbox fields, sending a
 * generated PDF report, and bulk-updating the checked rows. The form and view handlers store an
 * oSurfaceControlParcel in Session["SurfaceControlParcel"] and redirect to the same address with
 * mode=form or mode=view. Grid refreshes read the page number from txbPageNumber and the page size
 * from ddSurfaceEntries, then call BindSurfaceGrid before BindSurfaceGridColumnFilters. Handlers
 * with a try block pass any exception to exception.HandleException and redirect to /error.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

public partial class controls_surface_surface_grid : controls_surface_surface {

    #region --[ Events ]--
    /// <summary>
    /// Rebinds the grid and its column filters at the page and page size the client last posted, so
    /// filter values entered in the grid take effect.
    /// </summary>
    protected void lnkFilterSurfaceGrid_Click(object sender, EventArgs e) {
        try {
            // Paging
            int pageNumber = 0;
            // TryParse leaves pageNumber at 0 when the hidden field is empty or not numeric, e.g.
            // "" gives 0, so a missing value never throws here.
            int.TryParse(this.txbPageNumber.Value, out pageNumber);
            // int.Parse throws on a non-numeric selection, and that exception ends in the catch
            // block below.
            int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
            this.BindSurfaceGrid(pageNumber, pageSize);
            this.BindSurfaceGridColumnFilters(true);
        } catch (Exception ex) {
            // The current method name is passed as context. Redirect with false does not end the
            // response at this point, so the catch block completes normally.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Does nothing when SurfaceApp is null. Otherwise it builds an unsaved item for the current
    /// surface and carries the current parent and child context to form mode through the session.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e) {
        try {
            if (this.SurfaceApp != null) {
                oSurfaceItem appItem = new oSurfaceItem();
                // recId 0 is the value the other handlers reject with their recId > 0 checks, so
                // the parcel carries an item with no stored record id.
                appItem.recId = 0;
                appItem.surfaceId = this.SurfaceApp.recId;

                oSurfaceControlParcel surfaceParcel = new oSurfaceControlParcel();
                surfaceParcel.SurfaceApp = this.SurfaceApp;
                surfaceParcel.SurfaceAppItem = appItem;
                surfaceParcel.ParentSurfaceId = this.ParentSurfaceId;
                surfaceParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                surfaceParcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                surfaceParcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                surfaceParcel.IsChildSurface = this.IsChildSurface;
                surfaceParcel.IsSubChildSurface = this.IsSubChildSurface;
                surfaceParcel.IsClone = this.IsClone;

                Session["SurfaceControlParcel"] = surfaceParcel;

                // Split('?')[0] drops any existing query string, e.g. ".../page?mode=view&x=1"
                // becomes ".../page?mode=form".
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Dispatches on the ID of the clicked LinkButton. CommandArgument holds the surface item id as
    /// a string, and IDs not listed below are ignored.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e) {
        try {
            LinkButton tglButton = (LinkButton)sender;
            string ctrlID = tglButton.ID;
            string appItemID = tglButton.CommandArgument;

            switch (ctrlID) {
                case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                case "ProfileHeader_SBFCandidateReport":
                    // Convert.ToInt32 throws on a non-numeric CommandArgument, which sends the
                    // request to the error page.
                    string strHTML = xSurfaceCustomMethod.GenerateSBFProfileReport(this.SurfaceApp.recId, Convert.ToInt32(appItemID));

                    // Create PDF
                    string fileName = "SBF_" + appItemID + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                    // MapPath turns the virtual upload folder into a physical path, and
                    // validateFolder is called on it before the PDF is written there.
                    string filePath = HttpContext.Current.Server.MapPath("~/upload/documents/");
                    utils.validateFolder(filePath);

                    // The file is streamed only when the conversion reports success. Otherwise
                    // nothing is sent and the postback finishes as usual.
                    if (utils.ConvertHTMLToPDFFile(strHTML, filePath + fileName)) {
                        Response.Clear();
                        Response.ContentType = "Application/pdf";
                        Response.BufferOutput = true;
                        // An attachment disposition makes the browser download the file under the
                        // generated name instead of showing it inline.
                        Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
                        Response.TransmitFile(filePath + fileName);
                        Response.Flush();
                        // SuppressContent and CompleteRequest keep the page markup from being
                        // appended after the PDF bytes, and they skip the rest of the pipeline
                        // without aborting the thread.
                        Response.SuppressContent = true;
                        ApplicationInstance.CompleteRequest();
                    }
                    break;

                case "PatientInformation_PatientDetails_Dictated":
                    // Clears the visible text, so the button's state is shown only by the CSS
                    // class set below.
                    tglButton.Text = " ";

                    // Get Boolean field ID
                    foreach (oSurfaceField profileField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName", (int)eSurfaceControlType.Checkbox + "," + this.SurfaceApp.recId.ToString() + ",PatientProfileHeader_Dictated", "", "pal_")) {
                        // Loads the stored value rows of that field for the clicked item. When no
                        // row exists, nothing is toggled and the button keeps its classes.
                        foreach (oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId", this.SurfaceApp.recId + "," + appItemID + "," + profileField.recId, "")) {
                            fieldData.surfaceFieldValueBool = !fieldData.surfaceFieldValueBool;
                            // The flipped value is saved first, and the query table is refreshed
                            // from the saved data after it.
                            xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData);

                            // Update SurfaceItemQueryTable
                            xData.SaveSurfaceItemToQueryTable(this.SurfaceApp.recId, Convert.ToInt32(appItemID));

                            // Update HTML Button
                            if (fieldData.surfaceFieldValueBool) {
                                // Both classes are removed before one is added, so repeated clicks
                                // never leave both classes or a duplicate. True gives btn-success
                                // and false gives btn-danger.
                                tglButton.RemoveCssClass("btn-danger");
                                tglButton.RemoveCssClass("btn-success");
                                tglButton.AddCssClass("btn-success");
                            } else {
                                tglButton.RemoveCssClass("btn-success");
                                tglButton.RemoveCssClass("btn-danger");
                                tglButton.AddCssClass("btn-danger");
                            }
                        }
                    }
                    break;

                // Same toggle as the Dictated case, applied to the field named
                // PatientProfileHeader_Sent.
                case "PatientInformation_PatientDetails_Sent":
                    tglButton.Text = " ";

                    // Get Boolean field ID
                    foreach (oSurfaceField profileField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldTypeId,surfaceId,surfaceFieldName", (int)eSurfaceControlType.Checkbox + "," + this.SurfaceApp.recId.ToString() + ",PatientProfileHeader_Sent", "", "pal_")) {
                        foreach (oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldId", this.SurfaceApp.recId + "," + appItemID + "," + profileField.recId, "")) {
                            fieldData.surfaceFieldValueBool = !fieldData.surfaceFieldValueBool;
                            xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData);

                            // Update SurfaceItemQueryTable
                            xData.SaveSurfaceItemToQueryTable(this.SurfaceApp.recId, Convert.ToInt32(appItemID));

                            // Update HTML Button
                            if (fieldData.surfaceFieldValueBool) {
                                tglButton.RemoveCssClass("btn-danger");
                                tglButton.RemoveCssClass("btn-success");
                                tglButton.AddCssClass("btn-success");
                            } else {
                                tglButton.RemoveCssClass("btn-success");
                                tglButton.RemoveCssClass("btn-danger");
                                tglButton.AddCssClass("btn-danger");
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the bulk update modal with the previous result hidden. It has no try block, so an
    /// exception here is not sent to the error page.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e) {
        this.TogglePanels("pnlSurfaceGrid");

        this.lblBulkUpdateResult.Text = "";
        this.pnlBulkUpdateResult.Visible = false;
        // Refreshes the bulk update panel so the cleared label and the hidden result panel reach
        // the client in this postback.
        this.upBulkUpdate.Update();

        // Registers a startup script that shows the Bootstrap modal with id modBulkUpdate once the
        // response is loaded.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }

    /// <summary>
    /// Applies the bulk-update fields to every checked row across the Repeaters placed directly in
    /// pnlSurfaceGrid. It then reports the outcome, rebinds the grid and reopens the modal.
    /// </summary>
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e) {
        try {
            // pnlBulkUpdate with no child controls means no bulk fields are shown, which leads to
            // the "No fields to update." branch.
            if (this.pnlBulkUpdate.Controls.Count > 0) {
                bool blnSuccess = false;
                bool blnCheckedAny = false;
                // Stays null until the first checked row resolves to a stored item, and is then
                // reused for every later row and for ClearBulkUpdate.
                ArrayList fields = null;

                // Loop through pnlSurfaceGrid
                foreach (Control masterControl in pnlSurfaceGrid.Controls) {
                    // The exact type comparison means only plain Repeaters are scanned. Other
                    // controls in the panel are skipped.
                    if (masterControl.GetType() == typeof(System.Web.UI.WebControls.Repeater)) {
                        System.Web.UI.WebControls.Repeater outerRepeater = (System.Web.UI.WebControls.Repeater)masterControl;
                        foreach (RepeaterItem item in outerRepeater.Items) {
                            CheckBox chkBulkUpdate = (CheckBox)item.FindControl("chkBulkUpdate");
                            if (chkBulkUpdate != null && chkBulkUpdate.Checked) {
                                blnCheckedAny = true;

                                // The row's item id is read from the CommandArgument of its edit
                                // link. A row without that link counts as selected but leaves
                                // blnSuccess unchanged.
                                LinkButton lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                                if (lnkEdit != null) {
                                    int recId = int.Parse(lnkEdit.CommandArgument);
                                    if (recId > 0) {
                                        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", recId.ToString(), "")) {
                                            // Loads the active fields of the first item's surface
                                            // that have enableBulkUpdate set, ordered by sequence.
                                            // The query runs only once.
                                            if (fields == null) fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,enableBulkUpdate", surfaceItem.surfaceId + ",1,1", "sequence");
                                            // blnSuccess is overwritten by each row, so it holds
                                            // the result of the most recent update. The break
                                            // stops after the first match.
                                            blnSuccess = this.PerformBulkUpdate(surfaceItem, fields);
                                            break;
                                        }
                                    }
                                }
                            }

                            // Stops scanning this repeater's rows once a selected row leaves
                            // blnSuccess false, e.g. rows A checked and updated, B unchecked, C
                            // checked and failing: the loop ends after C.
                            if (blnCheckedAny && !blnSuccess)
                                break;
                        }
                    }
                }

                this.pnlBulkUpdateResult.Visible = true;

                // Chooses one of three messages: nothing checked, every update succeeded, or the
                // last attempted update failed.
                if (!blnCheckedAny)
                    this.lblBulkUpdateResult.Text = "No items have been selected.";
                else {
                    if (blnSuccess) {
                        // The bulk inputs are cleared only after a successful run, using the same
                        // field list that was applied.
                        this.ClearBulkUpdate(fields);
                        this.lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
                    } else
                        this.lblBulkUpdateResult.Text = "Bulk update failed.";
                }

                // Flash result message
                this.upBulkUpdate.Update();

                // Refresh grid
                int pageNumber = 0;
                // The grid is rebound at the current page and size so rows show their updated
                // values.
                int.TryParse(this.txbPageNumber.Value, out pageNumber);
                int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
                this.BindSurfaceGrid(pageNumber, pageSize);
                this.BindSurfaceGridColumnFilters(true);

                this.TogglePanels("pnlSurfaceGrid");

                // Removes any leftover modal backdrop and the modal-open body class before showing
                // the modal again, so the reopened modal does not stack a second backdrop after
                // the partial postback.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
            } else {
                // The grid panel is still selected and the modal is reopened, this time with the
                // "No fields to update." message.
                this.TogglePanels("pnlSurfaceGrid");

                this.pnlBulkUpdateResult.Visible = true;
                this.lblBulkUpdateResult.Text = "No fields to update.";

                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Works out the repeater row from the button's grandparent, so the edit link must sit one
    /// container below the RepeaterItem. Otherwise the cast throws and the request goes to the
    /// error page.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                LinkButton lnk = (LinkButton)sender;
                RepeaterItem itm = (RepeaterItem)lnk.Parent.Parent;
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                if (recId > 0) {
                    // EditSurface receives the row, and KeepSelectedGridTab then receives the
                    // Repeater that owns that row.
                    EditSurface(recId, itm);
                    KeepSelectedGridTab((Repeater)itm.Parent);
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Stores the item id in Session["userLinkItemId"], reloads the userLink control so it can read
    /// that id, and opens the user links modal.
    /// </summary>
    protected void lnkUserLink_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                LinkButton lnk = (LinkButton)sender;
                RepeaterItem itm = (RepeaterItem)lnk.Parent.Parent;
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                if (recId > 0) {
                    Session["userLinkItemId"] = recId;
                    // If no userLink control is found, the cast yields null and ReloadControl
                    // throws, which ends in the catch block.
                    IControlBase userLink = (IControlBase)this.FindControl("userLink");
                    userLink.ReloadControl();

                    // The modal id is "modUserLinks" followed by the surface name, so each
                    // surface's modal is opened separately.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + this.SurfaceApp.name + "').modal();", true);
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Same as lnkUserLink_Click, except that here the button's direct parent must be the
    /// RepeaterItem.
    /// </summary>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                LinkButton lnk = (LinkButton)sender;
                RepeaterItem itm = (RepeaterItem)lnk.Parent;
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                if (recId > 0) {
                    Session["userLinkItemId"] = recId;
                    IControlBase userLink = (IControlBase)this.FindControl("userLink");
                    userLink.ReloadControl();

                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + this.SurfaceApp.name + "').modal();", true);
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Loads the clicked item, makes it the control's current item, clears ActiveTabPanel and sends
    /// the same parcel fields as btnNew_Click to form mode.
    /// </summary>
    protected void btnViewEdit_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                LinkButton lnk = (LinkButton)sender;
                int recId = int.Parse(((LinkButton)sender).CommandArgument);
                if (recId > 0) {
                    // At most one item is expected for a recId lookup. When none is found, no
                    // parcel is stored and no redirect happens.
                    foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", recId.ToString(), "")) {
                        this.SurfaceAppItem = item;
                        this.SurfaceAppItemId = item.recId;

                        this.ActiveTabPanel = string.Empty;

                        oSurfaceControlParcel surfaceParcel = new oSurfaceControlParcel();
                        surfaceParcel.SurfaceApp = this.SurfaceApp;
                        surfaceParcel.SurfaceAppItem = item;
                        surfaceParcel.ParentSurfaceId = this.ParentSurfaceId;
                        surfaceParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        surfaceParcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        surfaceParcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        surfaceParcel.IsChildSurface = this.IsChildSurface;
                        surfaceParcel.IsSubChildSurface = this.IsSubChildSurface;
                        surfaceParcel.IsClone = this.IsClone;

                        Session["SurfaceControlParcel"] = surfaceParcel;

                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                    }
                }
            }

            // Runs whether or not a redirect was queued, because the redirect does not end the
            // response.
            this.upSurface.Update();
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Like btnViewEdit_Click, but it redirects to view mode with wizard display turned off. It
    /// also feeds an embedded enquiryUC control, when present, with the item's account and note
    /// field.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);
                if (recId > 0) {
                    foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", recId.ToString(), "")) {
                        this.SurfaceAppItem = item;
                        this.SurfaceAppItemId = item.recId;

                        this.ActiveTabPanel = string.Empty;
                        // The flag is changed on the SurfaceApp object stored in the parcel, so
                        // view mode receives the non-wizard setting.
                        this.SurfaceApp.isWizzard = false; // force to false to view full surface

                        oSurfaceControlParcel surfaceParcel = new oSurfaceControlParcel();
                        surfaceParcel.SurfaceApp = this.SurfaceApp;
                        surfaceParcel.SurfaceAppItem = item;
                        surfaceParcel.ParentSurfaceId = this.ParentSurfaceId;
                        surfaceParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        surfaceParcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        surfaceParcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        surfaceParcel.IsChildSurface = this.IsChildSurface;
                        surfaceParcel.IsSubChildSurface = this.IsSubChildSurface;
                        surfaceParcel.IsClone = this.IsClone;

                        Session["SurfaceControlParcel"] = surfaceParcel;

                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }

                    // Handle notes
                    dynamic objDebtormaster = FindControl("enquiryUC");
                    // FindControl returns null when the page has no enquiryUC control, and then
                    // the notes setup is skipped. The dynamic type lets ReloadControl be called
                    // without a cast.
                    if (objDebtormaster != null) {
                        // Get user
                        oUser user = new oUser();
                        // Falls back to an empty oUser when the session check fails, so
                        // SetAccountItem always receives a user object.
                        if (utils.verifySession("user"))
                            user = (oUser)Session["user"];

                        // Get special surface field for notes
                        string noteSurfaceFieldName = "";
                        // Takes the name of the first active Note-type field of this surface. When
                        // there is none, an empty string is stored.
                        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + "," + (int)eSurfaceControlType.Note + ",1", "")) {
                            noteSurfaceFieldName = field.surfaceFieldName;
                            break;
                        }

                        Session["noteSurfaceFieldName"] = noteSurfaceFieldName;

                        // Set account object
                        Session["account"] = xDebtors.SetAccountItem(recId, this.SurfaceApp.recId, user);
                        // The account, note field name and load type are all in the session before
                        // ReloadControl runs, which is the order that control receives them in.
                        Session["loadType"] = "Embedded";
                        objDebtormaster.ReloadControl();
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Soft-deletes an item by setting isDeleted, after first soft-deleting child items that link
    /// back to it, then rebinds the grid.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                // delete linked child items
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", ""))
                    foreach (oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", field.recId + "," + recId, "")) {
                        // A child is an item whose ParentSurfaceItemId field holds this item's id
                        // as its numeric value. The field-name lookup is not restricted to one
                        // surface.
                        foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", fieldData.surfaceItemId.ToString(), "")) {
                            childItem.isDeleted = true;
                            // The child is removed from the query table only when its update
                            // succeeds.
                            if (xData.UpdateTyped("recId", childItem.recId.ToString(), typeof(oSurfaceItem), childItem)) xData.DeleteSurfaceItemFromQueryTable(childItem.surfaceId, childItem.recId);
                        }
                    }

                // delete surface item
                foreach (oSurfaceItem delItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", recId.ToString(), "")) {
                    // The item is removed from the query table and the published data, and the
                    // grid is rebound, only after the soft delete is saved.
                    delItem.isDeleted = true;
                    if (xData.UpdateTyped("recId", delItem.recId.ToString(), typeof(oSurfaceItem), delItem)) {
                        xData.DeleteSurfaceItemFromQueryTable(delItem.surfaceId, delItem.recId);
                        xData.DeletePublishedSurfaceItem(delItem.surfaceId, delItem.recId);

                        // Paging
                        int pageNumber = 0;
                        int.TryParse(this.txbPageNumber.Value, out pageNumber);
                        int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
                        this.BindSurfaceGrid(pageNumber, pageSize);
                        this.BindSurfaceGridColumnFilters(true);
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Clones the clicked item through CloneSurface when its id is positive.
    /// </summary>
    protected void lnkClone_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                LinkButton lnk = (LinkButton)sender;
                RepeaterItem itm = (RepeaterItem)lnk.Parent.Parent;
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                if (recId > 0) {
                    this.CloneSurface(recId);
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the header checkbox state to each row's chkBulkUpdate in every Repeater directly
    /// under pnlSurfaceGrid.
    /// </summary>
    protected void chkBulkUpdateAll_OnCheckedChanged(object sender, EventArgs e) {
        try {
            CheckBox updateAll = (CheckBox)sender;
            // The direct cast above throws for a sender that is not a CheckBox, so this check only
            // guards against a null sender.
            if (updateAll != null) {
                // Loop through pnlSurfaceGrid
                foreach (Control masterControl in pnlSurfaceGrid.Controls) {
                    if (masterControl.GetType() == typeof(System.Web.UI.WebControls.Repeater)) {
                        System.Web.UI.WebControls.Repeater outerRepeater = (System.Web.UI.WebControls.Repeater)masterControl;
                        foreach (RepeaterItem item in outerRepeater.Items) {
                            CheckBox chkBulkUpdate = (CheckBox)item.FindControl("chkBulkUpdate");
                            if (chkBulkUpdate != null) chkBulkUpdate.Checked = updateAll.Checked;
                        }
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// ItemCreated runs for every repeater item on each request, postbacks included, so the Click
    /// handlers are attached again each time and the report buttons' events can fire.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e) {
        // hook the report link buttons to the PostBackTriggers of the updatepanel
        ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
        // FindControl returns null for items without the button, such as headers and footers, so
        // those items are skipped.
        LinkButton myButton = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;
        if (myButton != null) {
            myButton.Click += new EventHandler(this.surfaceButton_Click);
            // Registering the button for a full postback lets the PDF be sent as a normal
            // response, which a partial update panel response could not carry.
            scriptManager.RegisterPostBackControl((Control)myButton);
        }
        myButton = e.Item.FindControl("ProfileHeader_SBFCandidateReport") as LinkButton;
        if (myButton != null) {
            myButton.Click += new EventHandler(this.surfaceButton_Click);
            scriptManager.RegisterPostBackControl((Control)myButton);
        }
    }
    #endregion
}
