/*
 * Handles the postbacks of a configurable form control that shows either a paged grid of saved
 * items or a tabbed wizard for editing one item, and can itself be nested as a child or sub-child
 * inside another. Button handlers read the clicked control's ID, attributes or CommandArgument and
 * turn them into xData lookups. They then do one of four things: copy field values into form
 * controls, save and move between wizard tabs, store ids and objects in Session before redirecting
 * to another page, or register client scripts that open or close modals. State shared across
 * handlers lives in Session and in this class's properties, such as SurfaceApp, SurfaceAppItem,
 * SurfaceAppItemId and ActiveTabPanel. Child controls raise a save through OnBubbleEvent, which
 * reloads the grid and records a creation note. Repeater callbacks hide child grid columns by
 * comparing the user's type with per-column access levels.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Reflection;
using framework_library;
using framework_business;
using System.Security.Cryptography;

public partial class controls_surface_surface : framework_business.ISurfaceBase
{
    //*----------------------------------- EVENT HANDLERS -------------------------------------*//
    #region EVENT HANDLERS

    #region HEADING EVENT HANDLERS
    protected void surfaceImageEdit_Click(object sender, EventArgs e)
    {
        // Only a LinkButton sender writes its data-id and data-fieldId attributes into Session.
        // Any other sender still opens the upload modal, which then works with whatever item and
        // field ids Session already holds.
        if (sender is LinkButton)
        {
            LinkButton currentLink = (LinkButton)sender;
            Session["surfaceImageItemId"] = currentLink.Attributes["data-id"];
            Session["surfaceImageFieldId"] = currentLink.Attributes["data-fieldId"];
        }
        // A startup script runs once the full or partial response reaches the browser.
        // ScriptManager ignores a second registration with the same type and key in one request,
        // so the modal opens only once.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }
    #endregion

    #region SURFACE ACTION BUTTONS
    /// <summary>
    /// Runs the configured action of each field whose name matches the clicked button. Only the
    /// Copy action has a case. It fills the destination control either from the parent item's
    /// stored data or from another control on this form.
    /// </summary>
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        var action = (Button)sender;

        // The field name is the button ID minus its first three characters. For example, a button
        // with ID "btnAddress" targets the field "Address".
        string nextFieldName = action.ID.Substring(3);
        // Every field row with that name is handled in turn, so duplicate field names each apply
        // their own action.
        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", nextFieldName, "", "pal_", false);
        foreach (oSurfaceField field in fields)
        {
            // The field's numeric action id is resolved to its oSurfaceAction row, and the action
            // text is read from it. Any value other than "Copy" falls through the switch without
            // effect.
            string actionAbbr = ((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", field.action.ToString(), "", "pal_", false)[0]).action;
            
            switch(actionAbbr)
            {
                //SET VALUE
                case "Copy":
                    string fieldControlName = field.surfaceFieldName;
                    // The destination field's type id is converted to pNums.FieldType, and that
                    // type alone decides how the value is written. An id with no matching enum
                    // member lands in the default branch and nothing is copied.
                    pNums.FieldType CurrentFieldType = (pNums.FieldType)System.Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                    // The source field row is found by actionSource. The lookup indexes [0], so an
                    // empty result throws before anything is copied.
                    oSurfaceField surveyFieldSource = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), "", "pal_", false)[0];

                    // The value comes from the parent item's saved data only when this control is
                    // a child and the source field belongs to a different surface. In every other
                    // case it is read from a control on this form, in the else branch below.
                    if (surveyFieldSource.surfaceId != field.surfaceId && IsChildSurface == true)
                    {
                        // The two criteria columns take a comma-joined value list in the same
                        // order. For example, parent item 42 and source field 7 produce "42,7".
                        oSurfaceFieldData sfdCurrent = (oSurfaceFieldData)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", ParentSurfaceItemId.ToString()+","+surveyFieldSource.recId.ToString(), "", "pal_", false)[0];

                        switch (CurrentFieldType)
                        {
                            case pNums.FieldType.TextBox:
                                {
                                    // The destination is looked up by its field name inside
                                    // pnlSurfaceForm. A control with that name but of another type
                                    // makes the TextBox cast throw.
                                    if (pnlSurfaceForm.FindControl(fieldControlName) != null)
                                    {
                                        if (((TextBox)pnlSurfaceForm.FindControl(fieldControlName)) != null)
                                        {
                                            ((TextBox)pnlSurfaceForm.FindControl(fieldControlName)).Text = sfdCurrent.surfaceFieldValueChar;
                                        }
                                    }
                                    break;
                                }
                            // Numbers are written with the default ToString of
                            // surfaceFieldValueNum, so no grouping or fixed number of decimals is
                            // applied.
                            case pNums.FieldType.NumbersOnly:
                                {
                                    if (pnlSurfaceForm.FindControl(fieldControlName) != null)
                                    {
                                        if (((TextBox)pnlSurfaceForm.FindControl(fieldControlName)) != null)
                                        {
                                            ((TextBox)pnlSurfaceForm.FindControl(fieldControlName)).Text = sfdCurrent.surfaceFieldValueNum.ToString();
                                        }
                                    }
                                    break;
                                }
                            // Decimals go through utils.returnFormattedDecimal, so the text shown
                            // matches whatever formatting that helper applies.
                            case pNums.FieldType.DecimalBox:
                                {
                                    if (pnlSurfaceForm.FindControl(fieldControlName) != null)
                                    {
                                        if (((TextBox)pnlSurfaceForm.FindControl(fieldControlName)) != null)
                                        {
                                            ((TextBox)pnlSurfaceForm.FindControl(fieldControlName)).Text = utils.returnFormattedDecimal(Convert.ToString(sfdCurrent.surfaceFieldValueDecimal), false);
                                        }
                                    }
                                    break;
                                }
                            // In the dd/MM/yyyy pattern, day and month have two digits and the
                            // year has four. The "/" is replaced by the current culture's date
                            // separator.
                            case pNums.FieldType.DateTime:
                                {
                                    if (pnlSurfaceForm.FindControl(fieldControlName) != null)
                                    {
                                        if (((TextBox)pnlSurfaceForm.FindControl(fieldControlName)) != null)
                                        {
                                            ((TextBox)pnlSurfaceForm.FindControl(fieldControlName)).Text = sfdCurrent.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                    }
                                    break;
                                }
                            // Text areas are HtmlTextArea controls, so the value goes into Value
                            // rather than Text.
                            case pNums.FieldType.TextArea:
                                {
                                    if (pnlSurfaceForm.FindControl(fieldControlName) != null)
                                    {
                                        if (((HtmlTextArea)pnlSurfaceForm.FindControl(fieldControlName)) != null)
                                        {
                                            ((HtmlTextArea)pnlSurfaceForm.FindControl(fieldControlName)).Value = sfdCurrent.surfaceFieldValueChar;
                                        }
                                    }
                                    break;
                                }
                            // The stored value is split on "~|~" into parts numbered from 1. Part
                            // N goes to the control named fieldName followed by N. For example, a
                            // part "x3_abc" in third place puts "abc" into TextBox fieldName3.
                            case pNums.FieldType.FormattedDiagnosis:
                                {
                                    int cnt= 0;
                                    foreach (string item in sfdCurrent.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                    {
                                        cnt++;
                                        // Under setup code "STUD-1", part 2 goes to the
                                        // DropDownList fieldName2dd. The position-digit check used
                                        // for text boxes is not applied to it.
                                        if (cnt == 2 && handler.ReturnSetup().code == "STUD-1")
                                        {
                                            DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(fieldControlName + cnt.ToString() + "dd");
                                            if (ddl != null)
                                            {
                                               // The value is set only when the list holds an item
                                               // with that value, because assigning an unknown
                                               // SelectedValue can throw.
                                               if (ddl.Items.FindByValue(item.Substring(3)) != null)
                                                ddl.SelectedValue = item.Substring(3); 
                                            }
                                        }
                                        else
                                        {
                                            TextBox tb = (TextBox)pnlSurfaceForm.FindControl(fieldControlName + cnt.ToString());

                                            if (tb != null)
                                            {
                                                // A part is written only when its second character
                                                // equals its position. Because cnt.ToString() has
                                                // two digits from 10 onwards, parts in position 10
                                                // and later never match. A part shorter than two
                                                // characters makes Substring throw.
                                                if (item.Substring(1, 1) == cnt.ToString())
                                                {
                                                    tb.Text = item.Substring(3);
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                    else
                    {

                        // The source control's name is read from the same actionSource row as
                        // above. Both source and destination are controls inside pnlSurfaceForm.
                        string fieldControlNameSource = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), "", "pal_", false)[0]).surfaceFieldName;
                        switch (CurrentFieldType)
                        {
                            // These four types are all treated as TextBox, so the source Text is
                            // copied as typed, with no number or date reformatting.
                            case pNums.FieldType.TextBox:
                            case pNums.FieldType.NumbersOnly:
                            case pNums.FieldType.DecimalBox:
                            case pNums.FieldType.DateTime:
                                {
                                    // The copy happens only when both controls exist. The source
                                    // is also cast to TextBox, so a source of another control type
                                    // throws.
                                    if (pnlSurfaceForm.FindControl(fieldControlName) != null && pnlSurfaceForm.FindControl(fieldControlNameSource) != null)
                                    {
                                        if (((TextBox)pnlSurfaceForm.FindControl(fieldControlName)) != null)
                                        {
                                            ((TextBox)pnlSurfaceForm.FindControl(fieldControlName)).Text = ((TextBox)pnlSurfaceForm.FindControl(fieldControlNameSource)).Text;
                                        }
                                    }
                                    break;
                                }
                            case pNums.FieldType.TextArea:
                                {
                                    if (pnlSurfaceForm.FindControl(fieldControlName) != null && pnlSurfaceForm.FindControl(fieldControlNameSource) != null)
                                    {
                                        if (((HtmlTextArea)pnlSurfaceForm.FindControl(fieldControlName)) != null)
                                        {
                                            ((HtmlTextArea)pnlSurfaceForm.FindControl(fieldControlName)).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl(fieldControlNameSource)).Value; ;
                                        }
                                    }
                                    break;
                                }
                            // Parts 1 to 6 are copied pairwise between the controls sourceName+N
                            // and destName+N. Each pair is skipped independently when either
                            // control is missing, so a partial set still copies what it can.
                            case pNums.FieldType.FormattedDiagnosis:
                                {
                                    TextBox tbAlphaSource1 = (TextBox)pnlSurfaceForm.FindControl(fieldControlNameSource + "1");
                                    TextBox tbAlphaDestination1 = (TextBox)pnlSurfaceForm.FindControl(fieldControlName + "1");
                                    if (tbAlphaDestination1 != null && tbAlphaSource1 != null)
                                    {
                                        tbAlphaDestination1.Text = tbAlphaSource1.Text;
                                    }
                                    if (handler.ReturnSetup().code == "STUD-1")
                                    {
                                        DropDownList ddlSource = (DropDownList)pnlSurfaceForm.FindControl(fieldControlNameSource + "2dd");
                                        DropDownList ddlDestination = (DropDownList)pnlSurfaceForm.FindControl(fieldControlName + "2dd");
                                        if (ddlDestination != null && ddlSource != null)
                                        {
                                            // The index is copied, not the value, so the same
                                            // choice results only when both lists hold the same
                                            // items in the same order.
                                            ddlDestination.SelectedIndex = ddlSource.SelectedIndex;
                                        }
                                    }
                                    else
                                    {
                                        TextBox tbAlphaSource2 = (TextBox)pnlSurfaceForm.FindControl(fieldControlNameSource + "2");
                                        TextBox tbAlphaDestination2 = (TextBox)pnlSurfaceForm.FindControl(fieldControlName + "2");
                                        if (tbAlphaDestination2 != null && tbAlphaSource2 != null)
                                        {
                                            tbAlphaDestination2.Text = tbAlphaSource2.Text;
                                        }
                                    }
                                    TextBox tbAlphaSource3 = (TextBox)pnlSurfaceForm.FindControl(fieldControlNameSource + "3");
                                    TextBox tbAlphaDestination3 = (TextBox)pnlSurfaceForm.FindControl(fieldControlName + "3");
                                    if (tbAlphaDestination3 != null && tbAlphaSource3 != null)
                                    {
                                        tbAlphaDestination3.Text = tbAlphaSource3.Text;
                                    }

                                    TextBox tbAlphaSource4 = (TextBox)pnlSurfaceForm.FindControl(fieldControlNameSource + "4");
                                    TextBox tbAlphaDestination4 = (TextBox)pnlSurfaceForm.FindControl(fieldControlName + "4");
                                    if (tbAlphaDestination4 != null && tbAlphaSource4 != null)
                                    {
                                        tbAlphaDestination4.Text = tbAlphaSource4.Text;
                                    }

                                    TextBox tbAlphaSource5 = (TextBox)pnlSurfaceForm.FindControl(fieldControlNameSource + "5");
                                    TextBox tbAlphaDestination5 = (TextBox)pnlSurfaceForm.FindControl(fieldControlName + "5");
                                    if (tbAlphaDestination5 != null && tbAlphaSource5 != null)
                                    {
                                        tbAlphaDestination5.Text = tbAlphaSource5.Text;
                                    }

                                    TextBox tbAlphaSource6 = (TextBox)pnlSurfaceForm.FindControl(fieldControlNameSource + "6");
                                    TextBox tbAlphaDestination6 = (TextBox)pnlSurfaceForm.FindControl(fieldControlName + "6");
                                    if (tbAlphaDestination6 != null && tbAlphaSource6 != null)
                                    {
                                        tbAlphaDestination6.Text = tbAlphaSource6.Text;
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                    // This break ends the Copy case and moves on to the next matching field.
                    break;
            }
        }
    }
    #endregion

    #region SUFFACE FORM BUTTONS
    /// <summary>
    /// Saves with PerformSave(true), marks the item's wizard as completed, then decides by user
    /// type and setup code whether to return to the grid, close a child modal, or log the user out
    /// and show the registration-completion modal.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            // Everything below runs only when the save succeeds. On failure the method ends and
            // the wizard stays as it is.
            if (PerformSave(true))
            {
                // Setting lastTabCompleted to 0 together with isWizardCompleted is persisted in
                // one UpdateTyped call keyed on the item's recId.
                SurfaceAppItem.isWizardCompleted = true;
                SurfaceAppItem.lastTabCompleted = 0;
                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), (object)SurfaceAppItem, "pal_");

                // Without a "user" in Session, none of the navigation below runs. Only the
                // modal-closing check at the end of the method applies.
                if (utils.verifySession("user"))
                {
                    oUser currentUser = (oUser)Session["user"];
                    oSetup st = handler.ReturnSetup();

                    //LOGIN USERS ONLY
                    if (currentUser.userType >= (int)pNums.UserType.SuperUser || handler.ReturnSetup().code == "GLOB-1")
                    {
                        // This branch covers users at SuperUser level or above, and any user under
                        // setup code "GLOB-1". The edit state is cleared here, so a later open
                        // starts with no item and no active tab.
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = string.Empty;

                        if (IsChildSurface)
                        {
                                // The form panel's ClientID is passed to the page's forcePostBack
                                // script, so the call names the rendered element rather than the
                                // server ID.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);

                                // A sub-child closes the modal "modChildAppSub". A first-level
                                // child closes "modChildApp" and also clears ChildAppItem.
                                string subChildPart = string.Empty;
                                if (IsSubChildSurface)
                                {
                                    subChildPart = "Sub";
                                }
                                else
                                {
                                    ChildAppItem = null;
                                }
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildClose", "$('#modChildApp" + subChildPart + "').modal('toggle');", true);

                        }
                        else
                        {
                            // A top-level surface returns to its grid. A modal surface also
                            // registers "hideSurfaceModal" here. The same key is registered again
                            // at the end of the method, and ScriptManager ignores that repeat.
                            TogglePanels("pnlSurfaceGrid");
                            if(SurfaceApp.isModal)
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
                        }
                    }

                    //COMPLETE REGISTRATION PROCESS
                    else if (currentUser.userType == (int)pNums.UserType.Admin && st.code != "SHOU-1")
                    {
                        // Admins, when the setup code is not "SHOU-1", close the child modal or
                        // return to the grid in the same way as above. In this branch
                        // SurfaceAppItem, SurfaceAppItemId and ActiveTabPanel are left unchanged.
                        if (IsChildSurface)
                        {
                                string subChildPart = string.Empty;
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);

                                if (IsSubChildSurface)
                                {
                                    subChildPart = "Sub";
                                }
                                else
                                {
                                    ChildAppItem = null;
                                }
                                
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildClose", "$('#modChildApp" + subChildPart + "').modal('toggle');", true);
                        }
                        else
                        {
                            TogglePanels("pnlSurfaceGrid");
                        }
                    }
                    else
                    {
                        // Any other user has the "user" session removed and is shown the
                        // complete-registration modal instead of the grid.
                        utils.disposeSession("user");
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                // This runs for every successful save, including when there is no user session.
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception ex)
        {
            // Errors are passed to exception.HandleException with the method name. The redirect
            // uses endResponse false, so it does not abort the request thread with a
            // ThreadAbortException.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the current tab and moves forward only if the save succeeds. Otherwise the same tab is
    /// kept active.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            // The patient type is set from this fixed control name before PerformSave runs, so the
            // save sees the updated value.
            SetPatientType("PatientType_PatientType_PatientType");
            // The five criteria columns pair positionally with the value list. For example,
            // surface 12 gives "12,1,0,0," followed by the Tab enum number. That selects active,
            // non-readonly, top-level tabs, ordered by sequence.
            ArrayList afTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0,0," + (int)pNums.FieldType.Tab, "sequence", "pal_");
            // On success the tab advances and SetCustomVisible runs again for the new tab. On
            // failure MaintainActiveTab keeps the current tab, and its second argument is false.
            if (PerformSave())
            {
                SetNextTab(afTabs);
                SetCustomVisible();
                // The form modal's id is "modSurfaceForm" followed by the surface name. For
                // example, a surface named "Claims" reopens #modSurfaceFormClaims.
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
            }
            else
            {
                MaintainActiveTab(afTabs, false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Moves back one tab without saving.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            // Unlike Next, this query has no isReadonly criterion, so readonly tabs are included.
            // Next and Previous can therefore step through different tab lists.
            ArrayList afTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_");
            SetPreviousTab(afTabs);
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Leaves the wizard without saving. It clears the item and tab state and then either closes
    /// the child modal or returns to the grid.
    /// </summary>
    protected void btnCancelWizzard_Click(object sender, EventArgs e)
    {
        try
        {
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            ActiveTabPanel = string.Empty;

            if (IsChildSurface)
            {
                // The modal and placeholder names take the "Sub" suffix only for sub-children.
                // Unlike Finish, ChildAppItem is not cleared here.
                string subChildPart = string.Empty;
                if (IsSubChildSurface)
                {
                    subChildPart = "Sub";
                }
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildClose", "$('#modChildApp" + subChildPart + "').modal('toggle');", true);
                // The placeholder is looked up from this control's parent. Clearing its controls
                // removes the loaded child form, and a missing placeholder is simply skipped.
                PlaceHolder ph = this.Parent.FindControl("plcChildApp" + subChildPart) as PlaceHolder;

                if (ph != null)
                {
                    ph.Controls.Clear();
                }
            }
            else
            {
                TogglePanels("pnlSurfaceGrid");
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Opens the modal whose id is "modMediSwitchMSV" followed by the surface name.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }
    /// <summary>
    /// Builds an account from the clicked row's item id and stores it in Session, then redirects to
    /// the enquiry page.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            // CommandArgument must be an integer item id. No try block surrounds this, so a
            // non-numeric value throws.
            int itemIdLink = int.Parse(((LinkButton)sender).CommandArgument);

            // With no user in Session, an empty oUser is passed to SetAccountItem.
            oUser user = new oUser();
            if (utils.verifySession("user"))
            {
                user = (oUser)Session["user"];
            }

            string noteFieldName = "";
            // Only the first active MultiButtonNotes field's name is kept. If there is none, an
            // empty string is stored in Session.
            ArrayList notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId.ToString() + "," + (int)pNums.FieldType.MultiButtonNotes + ",1", "", "pal_", false);
            foreach (oSurfaceField note in notes)
            {
                noteFieldName = note.surfaceFieldName;
                break;
            }
            Session["noteSurfaceFieldName"] = noteFieldName;

            // Session "loadType" is set to "Redirected" together with the account before the
            // redirect, so both values are present when the enquiry page runs.
            Session["account"] = xDebtors.SetAccountItem(itemIdLink, SurfaceApp.recId, user);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }

    /// <summary>
    /// Finds the field whose name equals the clicked button's ID, takes its content row's name as
    /// the target page, and redirects to "/pages/" plus that name.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int itemIdLink = int.Parse(((LinkButton)sender).CommandArgument);

            string url = string.Empty;
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_", false))
            {
                // If several fields or content rows match, the last one read supplies the url.
                foreach (oCanvas content in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", field.contentId.ToString(), "", "pal_", false))
                {
                    url = content.name;
                }
            }

            // The item id is stored in Session even when no page is found. In that case there is
            // no redirect and the postback just re-renders.
            Session["surfaceItemId"] = itemIdLink;
            if (url != string.Empty)
                Response.Redirect("/pages/" + url, false);
        }

    }

    /// <summary>
    /// Reloads the current page without its query string. Everything from the first "?" onwards is
    /// dropped, for example "/pages/x?id=5" becomes "/pages/x".
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles commands bubbled up from child controls. A "SaveParentSurfaceItem" command saves
    /// that item's bubbled data, rebinds the grid, makes the item current and records a creation
    /// note.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            // A non-command event makes this cast throw InvalidCastException. That is caught below
            // and returns false, so such events keep bubbling.
            CommandEventArgs e = (CommandEventArgs)args;
            if (e.CommandName == "SaveParentSurfaceItem")
            {
                int id = int.Parse(e.CommandArgument.ToString());
                ArrayList al = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", id.ToString(), "", "pal_", false);
                // An unknown item id returns false, leaving the event to bubble further.
                if (al != null && al.Count > 0)
                {
                    oSurfaceItem surveyItem = (oSurfaceItem)(al[0]);
                    SaveBubbleData(surveyItem);

                    // The grid is rebound with the page number from the hidden field, which
                    // becomes 0 if it is not numeric, and the page size from the entries dropdown.
                    // The page size must parse, or the general catch handles it.
                    int pageNumber = 0;
                    int.TryParse(txbPageNumber.Value, out pageNumber);
                    int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
                    BindSurfaceGrid(pageNumber, pageSize);

                    // The saved item becomes the current item, so the note below and later
                    // handlers refer to it.
                    SurfaceAppItem = surveyItem;
                    SurfaceAppItemId = surveyItem.recId;

                    //NOTE
                    string noteNameType = "";
                    ArrayList notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId.ToString() + "," + (int)pNums.FieldType.MultiButtonNotes + ",1", "", "pal_", false);
                    foreach (oSurfaceField note in notes)
                    {
                        noteNameType = note.surfaceFieldName;
                        break;
                    }

                    // The note is linked to the item through entityId. It is attributed to the
                    // item's creator rather than the session user, and it is stamped with server
                    // local time.
                    oNote item = new oNote();
                    item.moduleId = 10; //ACCS
                    item.typeId = (int)pNums.NoteType.SurfaceNew; //SURFACE NOTE
                    item.entityId = SurfaceAppItemId;
                    item.title = "Surface Item Created";
                    item.caption = "A new surface item was created.";
                    item.dateSaved = DateTime.Now;
                    item.userIdSaved = surveyItem.createdBy;
                    item.isActive = true;
                    item.fieldName = noteNameType;
                    // SaveTyped returns the new record's id, which is written back onto the note.
                    item.recId = xData.SaveTyped("recId", typeof(oNote), item, "pal_");

                    Session["newItem"] = "saved";
                }
                else
                {
                    return false;
                }
            }
            // Every command event reaches this point unless it failed. Returning true stops it
            // bubbling further up, whatever its command name.
            return true;
        }
        catch (InvalidCastException)
        {
            return false;
        }
        catch (Exception ex)
        {
            // This call passes an extra true argument that the other handlers do not pass.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }

    /// <summary>
    /// Stores a sales contact for the clicked row in Session and redirects to the sales page. An
    /// empty CommandArgument does nothing.
    /// </summary>
    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            if (((LinkButton)sender).CommandArgument != "")
            {
                int itemIdLink = int.Parse(((LinkButton)sender).CommandArgument);

                Session["sales"] = xSales.SetSalesContact(itemIdLink);
                Response.Redirect("/pages/sales", false);
            }
        }
    }
    #endregion

    #region CHECK BOX EVENT HANDLERS
    /// <summary>
    /// Enables or disables the inline buttons according to the checkbox, then calls Update so that
    /// upSurface is included in the partial response.
    /// </summary>
    protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox currentSender = (CheckBox)sender;
        if (currentSender != null)
            EnableInlineButtons(currentSender.Checked);

        upSurface.Update();
    }
    #endregion

    #region CHECK COMPARE BUTTONS
    /// <summary>
    /// Switches to the grid and swaps the two links, so only the link to the other view is visible.
    /// </summary>
    protected void lnkGridView_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");
        lnkCompareView.Visible = true;
        lnkGridView.Visible = false;

        if (SurfaceApp.isModal)
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
    }

    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        // Shows the compare panel and fills its dropdowns for the current surface when one is
        // loaded.
        TogglePanels("pnlSurfaceCompare");
        lnkCompareView.Visible = false;
        lnkGridView.Visible = true;

        if (SurfaceApp != null)
        {
            BindCompareDropdowns(SurfaceApp, string.Empty);
        }
    }
    #endregion

    #region CHECKBOX FIX EVENT HANDLER
    /// <summary>
    /// Adds a click handler to the checkbox's parent Panel that posts back as the checkbox after a
    /// zero-delay setTimeout. For a UniqueID "ctl00$chk1" it emits
    /// setTimeout('__doPostBack(\'ctl00$chk1\',\'\')', 0). A parent that is not a Panel makes the
    /// cast throw.
    /// </summary>
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        CheckBox chk = (CheckBox)sender;
        Panel parent = (Panel)chk.Parent;
        parent.Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + chk.UniqueID + "\\',\\'\\')', 0)");
    }
    #endregion

    #region REFRESH TAB EVENT HANDLER
    /// <summary>
    /// Reloads the form fields from the current SurfaceAppItem and shows the form panel.
    /// </summary>
    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        PopulateSurfaceForm(SurfaceAppItem);
        TogglePanels("pnlSurfaceForm");
    }
    #endregion

    #region CHILD UPDATE PANEL
    /// <summary>
    /// Shows each header and footer column of a child grid only if the child surface's grid options
    /// allow it and the user's type is at least that column's access level. For example, with
    /// allowEdit true, editAccessType 2 and userType 1, the Edit column is hidden.
    /// </summary>
    protected void rptSurfaceChildGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            Repeater repeater = (Repeater)sender;
            // The child surface id is read through the repeater's first item, so that item must
            // already exist when any row is bound. The header is the first item created.
            HiddenField childSurfaceId = (HiddenField)repeater.Controls[0].Controls[0].FindControl("hfChildSurfaceId");
            oUser user = handler.ReturnUser();

            if (e.Item.ItemType == ListItemType.Header)
            {
                // The grid options are the first oSurfaceGridOptions row for the child surface.
                // The general catch handles the case where there is none.
                ArrayList permission = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurfaceId.Value.ToString(), "", "pal_", false);
                oSurfaceGridOptions gridOptions = (oSurfaceGridOptions)permission[0];

                if (e.Item.FindControl("thStatus") != null)
                {
                    HtmlTableCell hcStatus = (HtmlTableCell)e.Item.FindControl("thStatus");
                    hcStatus.Visible = gridOptions.showWizardStatus;
                }
                if (e.Item.FindControl("thEdit") != null)
                {
                    HtmlTableCell hcEdit = (HtmlTableCell)e.Item.FindControl("thEdit");
                    hcEdit.Visible = gridOptions.allowEdit && user.userType >= gridOptions.editAccessType;
                }
                if (e.Item.FindControl("thView") != null)
                {
                    HtmlTableCell hcView = (HtmlTableCell)e.Item.FindControl("thView");
                    hcView.Visible = gridOptions.allowView && user.userType >= gridOptions.viewAccessType;
                }
                if (e.Item.FindControl("thRemove") != null)
                {
                    HtmlTableCell hcRemove = (HtmlTableCell)e.Item.FindControl("thRemove");
                    hcRemove.Visible = gridOptions.allowRemove && user.userType >= gridOptions.removeAccessType;
                }
                if (e.Item.FindControl("thClone") != null)
                {
                    HtmlTableCell hcClone = (HtmlTableCell)e.Item.FindControl("thClone");
                    hcClone.Visible = gridOptions.allowClone && user.userType >= gridOptions.cloneAccessType;
                }
            }
            // The footer applies the same rules as the header, so that footer cells line up with
            // the visible header columns.
            if (e.Item.ItemType == ListItemType.Footer)
            {
                ArrayList footer = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurfaceId.Value.ToString(), "", "pal_", false);
                oSurfaceGridOptions gridFooter = (oSurfaceGridOptions)footer[0];

                if (e.Item.FindControl("tfStatus") != null)
                {
                    HtmlTableCell hcStatus = (HtmlTableCell)e.Item.FindControl("tfStatus");
                    hcStatus.Visible = gridFooter.showWizardStatus;
                }
                if (e.Item.FindControl("tfEdit") != null)
                {
                    HtmlTableCell hcEdit = (HtmlTableCell)e.Item.FindControl("tfEdit");
                    hcEdit.Visible = gridFooter.allowEdit && user.userType >= gridFooter.editAccessType;
                }
                if (e.Item.FindControl("tfView") != null)
                {
                    HtmlTableCell hcView = (HtmlTableCell)e.Item.FindControl("tfView");
                    hcView.Visible = gridFooter.allowView && user.userType >= gridFooter.viewAccessType;
                }
                if (e.Item.FindControl("tfRemove") != null)
                {
                    HtmlTableCell hcRemove = (HtmlTableCell)e.Item.FindControl("tfRemove");
                    hcRemove.Visible = gridFooter.allowRemove && user.userType >= gridFooter.removeAccessType;
                }
                if (e.Item.FindControl("tfClone") != null)
                {
                    HtmlTableCell hcClone = (HtmlTableCell)e.Item.FindControl("tfClone");
                    hcClone.Visible = gridFooter.allowClone && user.userType >= gridFooter.cloneAccessType;
                }
            }
            // Data rows get no per-row changes here.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {

            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void rptSurfaceChildGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows a child's grid panel and hides its compare panel. The panels are found by renaming the
    /// button ID, for example "btnGridViewChild_42" maps to "pnlSurfaceGrid_42" and
    /// "pnlSurfaceCompare_42".
    /// </summary>
    protected void btnGridViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            // Only a sender whose exact type is LinkButton passes this check. Subclasses fail it.
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btnGV = (LinkButton)sender;
                string gridName = btnGV.ID.Replace("btnGridViewChild_", "pnlSurfaceGrid_");
                string compareName = btnGV.ID.Replace("btnGridViewChild_", "pnlSurfaceCompare_");

                if (pnlSurfaceForm.FindControl(gridName) != null) ((Panel)pnlSurfaceForm.FindControl(gridName)).Visible = true;
                if (pnlSurfaceForm.FindControl(compareName) != null) ((Panel)pnlSurfaceForm.FindControl(compareName)).Visible = false;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Mirrors the grid view handler: "btnCompareViewChild_42" hides "pnlSurfaceGrid_42" and shows
    /// "pnlSurfaceCompare_42". Either panel is skipped if it is not found in pnlSurfaceForm.
    /// </summary>
    protected void btnCompareViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btnCV = (LinkButton)sender;
                string gridName = btnCV.ID.Replace("btnCompareViewChild_", "pnlSurfaceGrid_");
                string compareName = btnCV.ID.Replace("btnCompareViewChild_", "pnlSurfaceCompare_");

                if (pnlSurfaceForm.FindControl(gridName) != null) ((Panel)pnlSurfaceForm.FindControl(gridName)).Visible = false;
                if (pnlSurfaceForm.FindControl(compareName) != null) ((Panel)pnlSurfaceForm.FindControl(compareName)).Visible = true;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #endregion
}
