/*
 * Shows or hides the tabs of the surface form and the dependent questions that appear as answers
 * change. Tab list items are found in pnlSurfaceForm by name: "li_", then "f" for the form or "v"
 * for the view, then the field's surfaceFieldName. Each tab method shows or hides them by the
 * field's flags and by the user's type compared with the field's accessLevel. ActiveTabPanel, the
 * ClientID of the current tab, is shared state: MaintainActiveTab restores it, and SetNextTab and
 * SetPreviousTab move it one eligible tab and set the wizard buttons. Every tab switch reaches the
 * browser as a startup script registered only on postback. The change handler passes a CheckBox,
 * RadioButtonList or DropDownList to a method that loads the fields tied to it by the "Visible"
 * action, shows or hides their divToggleView containers and clears hidden answers.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;


using framework_business;
using framework_library;
using static framework_business.pNums;

public partial class controls_surface_surface : ISurfaceBase
{
    #region FORM

    /// <summary>
    /// Re-applies tab visibility after a postback and tells the browser which tab to open. If
    /// ActiveTabPanel is empty, the first displayable tab is opened; otherwise the tab whose
    /// ClientID matches it is opened. When isView is true, it works on the "v" tab set.
    /// </summary>
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        // One-based position in fieldTabs. It is raised before the panel lookup, so fields without
        // a rendered panel still count, and script indexes follow list positions, not rendered
        // tabs.
        int currentTab = 0;
        bool found = false;

        string pre = (isView) ? "v" : "f";

        // Without a "user" session value, access checks run against a freshly constructed oUser.
        oUser thisUser = new oUser();

        if (utils.verifySession("user"))
        {
            thisUser = (oUser)Session["user"];
        }

        foreach (oSurfaceField field in fieldTabs)
        {
            currentTab++;

            HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + pre + field.surfaceFieldName);

            if (tabPanel == null) { continue; }

            // The branches are tried in order. A user below the field's accessLevel is always
            // hidden. A wizard field not hidden from the wizard goes to the wizard branch. A
            // non-wizard app, or a field hidden from the wizard once the item's wizard is
            // completed, goes to the plain tab branch. Anything else, such as a wizard-hidden
            // field of an unfinished or missing item, falls to the final hide.
            if (thisUser.userType < field.accessLevel)
            {   // keep hidden
                // Removing both attributes before adding them leaves the item with exactly class
                // "tb-item" and style "display: none", whatever it carried before.
                tabPanel.Attributes.Remove("style");
                tabPanel.Attributes.Remove("class");
                tabPanel.Attributes.Add("class", "tb-item");
                tabPanel.Attributes.Add("style", "display: none");
            }
            else if (SurfaceApp.isWizzard && !field.isHiddenFromWizzard)
            {
                // A wizard tab is only opened when it shows on the form, or when it shows in the
                // view and the view is being built.
                if (!field.isHiddenFromForm || (isView && !field.isHiddenFromView))
                {
                    // found makes sure that only the first displayable tab is opened when nothing
                    // is active yet.
                    if ((ActiveTabPanel == null || ActiveTabPanel == String.Empty) && !found)
                    {
                        found = true;
                        tabPanel.Attributes.Remove("style");
                        // The script index is zero-based, so the one-based counter is reduced by
                        // one. With three tabs, reaching the second gives currentTab 2 and the
                        // script receives index 1. Each tab script ends its statement: Mono writes a
                        // page's startup scripts one after another in a single block.
                        string jstr = "setCurrentTab(" + (currentTab - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "');";
                        // Register the JavaScript.
                        if (IsPostBack)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(),
                                  "clickDefaultTrigger", jstr, true);

                        // The first wizard step has nothing before it, so Previous is hidden and
                        // Cancel takes its place.
                        btnPrevious.Visible = false;
                        btnCancelWizzard.Visible = true;
                    }
                    else if (tabPanel.ClientID == ActiveTabPanel)
                    {
                        // The active tab keeps class "tb-item" with no inline style, so it is
                        // displayed again after the postback.
                        tabPanel.Attributes.Remove("style");
                        tabPanel.Attributes.Remove("class");
                        tabPanel.Attributes.Add("class", "tb-item");

                        // Unlike the first-tab script, this call passes only the index, without
                        // the tab container's name.
                        string jstr = "setCurrentTab(" + (currentTab - 1) + ");";
                        // Register the JavaScript.
                        if (IsPostBack)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(),
                                  "setCurrentTab1", jstr, true);
                    }
                }
            }
            else if (!SurfaceApp.isWizzard
                || (SurfaceAppItem != null
                && SurfaceAppItem.isWizardCompleted))
            {
                // Outside wizard flow, the first tab that shows on the form (or in the view) opens
                // when no tab is active yet. Later tabs are left as they are.
                if ((ActiveTabPanel == null || ActiveTabPanel == String.Empty)
                    && (!field.isHiddenFromForm || (isView && !field.isHiddenFromView)) && !found)
                {
                    found = true;
                    tabPanel.Attributes.Remove("style");

                    // Opens the tab through jQuery's zero-based :eq selector. For example, a view
                    // tab at position 3 gives "$('#vsurfaceTabs li:eq(2) a').tab('show');".
                    string jstr = "$('#" + pre + "surfaceTabs li:eq(" + (currentTab - 1) + ") a').tab('show');";
                    // Register the JavaScript.
                    if (IsPostBack)
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(),
                              "clickDefaultTrigger", jstr, true);
                }
                else if (tabPanel.ClientID == ActiveTabPanel)
                {
                    // Matches the active tab by ClientID without checking its hidden flags, so a
                    // remembered tab is reopened even if it was not the default choice.
                    string jstr = "$('#" + pre + "surfaceTabs li:eq(" + (currentTab - 1) + ") a').tab('show');";
                    // Register the JavaScript.
                    if (IsPostBack)
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(),
                              "clickActiveTab", jstr, true);
                }
            }
            else
            {   // keep hidden
                // Same reset as the access-level hide: the class becomes "tb-item" and the style
                // becomes "display: none".
                tabPanel.Attributes.Remove("style");
                tabPanel.Attributes.Remove("class");
                tabPanel.Attributes.Add("class", "tb-item");
                tabPanel.Attributes.Add("style", "display: none");
            }
        }
    }

    /// <summary>
    /// Moves the wizard one eligible tab forward. An eligible tab is one not hidden from the wizard
    /// whose accessLevel the user meets. The tab matching ActiveTabPanel is hidden, and the next
    /// eligible panel is shown and made active. The method sets Finish or Next, labels the step and
    /// stores the new tab's recId on the item.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            // Ends as the one-based position of the last eligible field, or 0 if there is none.
            // For eligible flags A yes, B no, C yes, D no, it ends at 3. Reaching that position
            // shows Finish instead of Next.
            int currTabStart = 0;
            int currentTab = 0;

            bool found = false;

            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField thisField = (oSurfaceField)fieldTabs[i];
                if (!thisField.isHiddenFromWizzard && !(User.userType < thisField.accessLevel))
                    currTabStart = i + 1;
            }

            int activeTab = 0;

            // Number of eligible fields, whether or not their panels exist; this is the "of"
            // number in the step label.
            int tabCount = 0;
            foreach (oSurfaceField thisField in fieldTabs)
            {
                if (!thisField.isHiddenFromWizzard && !(User.userType < thisField.accessLevel))
                    tabCount++;
            }

            // currentTab counts every field, so it stays comparable with currTabStart and with the
            // script index. activeTab counts only eligible fields that have a panel.
            foreach (oSurfaceField field in fieldTabs)
            {
                currentTab++;

                HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);

                if (field.isHiddenFromWizzard || User.userType < field.accessLevel) { continue; }

                if (tabPanel != null)
                {
                    activeTab++;

                    // found was set by the previously matched active tab, so this is the first
                    // eligible panel after it. That panel becomes the new active tab.
                    if (found)
                    {
                        // Any step after the first can go back, so Previous replaces Cancel.
                        btnPrevious.Visible = true;
                        btnCancelWizzard.Visible = false;

                        tabPanel.Attributes.Remove("style");
                        ActiveTabPanel = tabPanel.ClientID;

                        // Zero-based script index of the newly opened tab, counted over all
                        // fields, as in MaintainActiveTab.
                        string jstr = "setCurrentTab(" + (currentTab - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "');";
                        if (IsPostBack)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickNextTabTrigger", jstr, true);

                        // The last eligible tab shows Finish instead of Next. Both buttons
                        // validate the group named after the panel ID without "li_", so
                        // "li_fAddress" validates group "fAddress".
                        if (currentTab == currTabStart)
                        {
                            btnFinish.Visible = true;
                            btnFinish.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            btnNext.Visible = false;
                        }
                        else
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            btnNext.ValidationGroup = tabPanel.ID.Replace("li_", "");
                        }

                        // Adds the step once. With A, B and C eligible and A active, B's label
                        // gets " (Step 2 of 3)". A label that already contains "(Step " is left
                        // alone on later visits.
                        if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                        {
                            Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                            if (!lbl.Text.Contains("(Step "))
                                lbl.Text += " (Step " + activeTab + " of " + tabCount + ")";
                        }

                        // The item records the recId of the tab just opened and is saved by recId.
                        // SurfaceAppItem must be set here; a null item throws into the catch
                        // below.
                        SurfaceAppItem.lastTabCompleted = field.recId;
                        xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem);
                        break;
                    }

                    // The match is tested after the found check, so the current tab is hidden
                    // first and the loop then opens the following eligible panel.
                    if (ActiveTabPanel == tabPanel.ClientID)
                    {
                        tabPanel.Attributes.Add("style", "display: none");
                        found = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged with the method name and the session user. The browser is sent
            // to /error, and false lets the current request end normally instead of aborting the
            // thread.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Mirror of SetNextTab that walks backwards: it hides the active tab and opens the nearest
    /// eligible panel before it. It sets Cancel or Previous depending on whether that tab is the
    /// first eligible one, and it saves nothing to the item.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            // After the backward loop this holds the zero-based index of the first eligible field.
            // For flags A no, B yes, C yes, it is 1. With no eligible field it stays at Count.
            int currTabStart = fieldTabs.Count;
            int currentTab = fieldTabs.Count;


            for (int i = fieldTabs.Count - 1; i >= 0; i--)
            {
                oSurfaceField thisField = (oSurfaceField)fieldTabs[i];
                if (!thisField.isHiddenFromWizzard && !(User.userType < thisField.accessLevel))
                    currTabStart = i;
            }

            int activeTab = 0;

            int tabCount = 0;
            foreach (oSurfaceField thisField in fieldTabs)
            {
                if (!thisField.isHiddenFromWizzard && !(User.userType < thisField.accessLevel))
                    tabCount++;
            }

            // Starts one past the count and drops by one for each eligible panel met from the end.
            // With three eligible panels, the last one met from the end is step 3 and the first
            // one is step 1.
            activeTab = tabCount + 1;

            bool found = false;
            // ArrayList.Reverse works in place, so the caller's list stays reversed after this
            // method returns.
            fieldTabs.Reverse();
            foreach (oSurfaceField field in fieldTabs)
            {
                // Counting down from Count gives each field its original zero-based index. With 3
                // fields, the first one visited (originally last) gets 2. The script below
                // therefore uses currentTab without subtracting one.
                currentTab--;
                if (field.isHiddenFromWizzard || User.userType < field.accessLevel) continue;

                HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);

                if (tabPanel != null)
                {
                    activeTab--;

                    if (found)
                    {
                        tabPanel.Attributes.Remove("style");

                        // currentTab is already zero-based here, so it goes into the script
                        // unchanged.
                        string jstr = "setCurrentTab(" + currentTab + ",'fsurfaceTabs" + SurfaceApp.name + "');";

                        if (IsPostBack)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickPreviousTabTrigger", jstr, true);

                        btnFinish.Visible = false;
                        btnNext.Visible = true;

                        ActiveTabPanel = tabPanel.ClientID;

                        // Reaching the first eligible tab brings back Cancel and hides Previous,
                        // as on the wizard's opening step.
                        if (currentTab == currTabStart)
                        {
                            btnCancelWizzard.Visible = true;
                            btnPrevious.Visible = false;
                        }
                        else
                        {
                            btnCancelWizzard.Visible = false;
                            btnPrevious.Visible = true;
                        }

                        // Going back always leaves a later step, so Next is shown and validates
                        // the group of the tab now active.
                        btnNext.ValidationGroup = tabPanel.ID.Replace("li_", "");

                        if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                        {
                            Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                            if (!lbl.Text.Contains("(Step "))
                                lbl.Text += " (Step " + activeTab + " of " + tabCount + ")";
                        }

                        break;
                    }

                    // As in SetNextTab, the active tab is hidden before found is set, so the panel
                    // opened is the nearest eligible one before it.
                    if (ActiveTabPanel == tabPanel.ClientID)
                    {
                        tabPanel.Attributes.Add("style", "display: none");

                        found = true;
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

    /// <summary>
    /// Shows or hides every tab panel at once, without choosing an active tab. When isView is true
    /// it uses the view tab set and the view flags.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            oUser thisUser = new oUser();

            if (utils.verifySession("user"))
                thisUser = (oUser)Session["user"];

            // The setup code decides which rule set applies below.
            oSetup s = handler.ReturnSetup(false);

            string pre = (isView) ? "v" : "f";

            int activeTab = 0;

            int tabCount = 0;
            foreach (oSurfaceField field in fieldTabs)
            {
                if (!field.isHiddenFromWizzard)
                    tabCount++;
            }


            foreach (oSurfaceField field in fieldTabs)
            {
                HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + pre + field.surfaceFieldName);

                // Fields without a rendered panel are skipped.
                if (tabPanel == null) { }
                else if (s.code == "SHOU-1" || s.code == "GLOB-1")
                {
                    // Under these setup codes, tabs hidden from the wizard are shown only to users
                    // at SuperUser level or above.
                    if (field.isHiddenFromWizzard)
                    {
                        // UserType.SuperUser comes from pNums and is compared as an int against
                        // userType.
                        if (thisUser.userType >= (int)pNums.UserType.SuperUser)
                            tabPanel.Attributes.Remove("style");
                        else
                        {
                            if (!tabPanel.Attributes.ToString().Contains("style"))
                                tabPanel.Attributes.Add("style", "display: none");
                        }
                    }
                    else
                    {
                        // The other tabs follow the usual rule: they show on the form (or in the
                        // view), and the user meets the field's accessLevel.
                        if ((!field.isHiddenFromForm || (isView && !field.isHiddenFromView)) && !(thisUser.userType < field.accessLevel))
                        {
                            tabPanel.Attributes.Remove("style");
                            activeTab++;
                        }
                        else
                        {
                            if (!tabPanel.Attributes.ToString().Contains("style"))
                                tabPanel.Attributes.Add("style", "display: none");
                        }
                    }
                }
                else
                    if ((!field.isHiddenFromForm || (isView && !field.isHiddenFromView)) && !(thisUser.userType < field.accessLevel))
                {
                    // For any other setup code, the wizard flag plays no part; only the form or
                    // view flags and the access level decide.
                    tabPanel.Attributes.Remove("style");
                }
                else
                {
                    if (!tabPanel.Attributes.ToString().Contains("style"))
                        tabPanel.Attributes.Add("style", "display: none");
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
    /// Sets up plain tabs with left and right arrows when there is no wizard. Tabs below the user's
    /// level are removed from rendering. Each remaining tab gets its zero-based order written into
    /// its "Hidden" element, and its arrows are hidden at either end of the row.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad)
    {
        try
        {
            string pre = "f";
            int currentTab = 0;
            string lastTab = "";
            oUser thisUser = new oUser();
            if (utils.verifySession("user"))
            {
                thisUser = (oUser)Session["user"];
            }

            // Starts at -1, so it ends as the zero-based index of the last tab the user may
            // access. With four fields and three accessible, it is 2. A field without rendered
            // controls still counts here.
            int countAll = -1;
            foreach (oSurfaceField field in fieldTabs)
            {
                if (thisUser.userType >= field.accessLevel)
                    countAll++;
            }

            int count = -1;
            int currentx = -1;
            foreach (oSurfaceField field in fieldTabs)
            {
                currentx++;
                // A tab takes part only if all four of its controls exist: the list item, the
                // "Hidden" element and the "Left" and "Right" anchors. Otherwise it is skipped
                // without being counted.
                HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + pre + field.surfaceFieldName);
                HtmlGenericControl hidden = (HtmlGenericControl)pnlSurfaceForm.FindControl(pre + field.surfaceFieldName + "Hidden");
                HtmlAnchor btnLeft = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Left");
                HtmlAnchor btnRight = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Right");

                if (tabPanel == null || hidden == null || btnLeft == null || btnRight == null)
                {
                    continue;
                }
                else
                {
                    // Visible false keeps the tab out of the rendered page entirely, rather than
                    // hiding it with a style.
                    if (thisUser.userType >= field.accessLevel)
                    {
                        tabPanel.Visible = true;
                    }
                    else
                    {
                        tabPanel.Visible = false;
                        continue;
                    }

                    if (lastTab == "" && !isPageLoad)
                    {
                        lastTab = "." + pre + field.surfaceFieldName + "Hidden";
                    }

                    // A panel with no class attribute makes this throw, and the catch below
                    // handles it.
                    if (tabPanel.Attributes["class"].Contains("active"))
                    {
                        currentTab = currentx;
                    }

                    // count is the zero-based position among accessible tabs that have all four
                    // controls. It is written into the tab's "Hidden" element for the page to
                    // read.
                    count++;
                    hidden.InnerText = count.ToString();
                    // With three tabs indexed 0, 1 and 2, tab 0 shows only its right arrow, tab 2
                    // only its left, and tab 1 both. With a single tab, 0 also equals countAll,
                    // but this first branch wins, so only the right arrow shows.
                    if (count == 0)
                    {
                        btnLeft.Visible = false;
                        btnRight.Visible = true;
                    }
                    else if (count == countAll)
                    {
                        btnLeft.Visible = true;
                        btnRight.Visible = false;
                    }
                    else
                    {
                        btnLeft.Visible = true;
                        btnRight.Visible = true;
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

    #region FORM -> onCheckChanged

    /// <summary>
    /// The change event of an answer that posts back (surfaceHandler gives a field with
    /// isAutoPostback this handler): its dependent questions are shown or hidden.
    /// </summary>
    protected void surfaceToggleView_Changed(object sender, EventArgs e)
    {
        // Any other sender type is ignored. A CheckBox is tested first because the checkbox method
        // handles single boxes.
        if (sender is CheckBox) SetToggleViewActionVisibilityCheckboxList((CheckBox)sender);
        else if (sender is RadioButtonList) SetToggleViewActionVisibilityRadioButtonList((RadioButtonList)sender);
        else if (sender is DropDownList) SetToggleViewActionVisibilityPicklist((DropDownList)sender);
    }

    /// <summary>
    /// Shows or hides the questions that depend on one checkbox. A question reacts only when its
    /// actionValue equals the box's Text. Its container follows the box's state, and its answer is
    /// cleared when the box is unchecked. Dependents whose value names a different box are left
    /// untouched.
    /// </summary>
    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        // hide/show all action source questions when chk
        string fieldName = string.Empty;
        // The field name comes from the box's parent. If the parent has no ID, it comes from the
        // grandparent instead, which covers boxes wrapped in an unnamed container.
        if (chkBox.Parent.ID != null)
            fieldName = chkBox.Parent.ID;
        else
            fieldName = chkBox.Parent.Parent.ID;

        // Only the first field with this name is used. With no match, nothing changes and the
        // update panel is not refreshed.
        ArrayList q = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", fieldName);
        if (q != null && q.Count > 0)
        {
            oSurfaceField fld = (oSurfaceField)q[0];
            string actionSource = "";

            // Queries actions with actionType 3 and action "Visible". actionSource ends as the
            // recId of the last action returned, and stays empty when none is found. def only
            // supplies the 3 to the first criteria string.
            int def = 3;
            foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", def + ",Visible"))
            {
                def = sa.recId;
                actionSource = def.ToString();
            }

            //display block only for enabled   
            foreach (oSurfaceField fldActions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + ",3," + actionSource + "," + fld.recId))
            {
                // The loop's query joins surfaceId, actionType 3, the action's recId and this
                // field's recId with commas. For surface 12, action 7 and field 45, the criteria
                // are "12,3,7,45".
                if (chkBox.Text == fldActions.actionValue)
                {
                    // The container is looked up as "divToggleView" plus the dependent's name. If
                    // it is missing, only the clearing below still runs.
                    Control tp = pnlSurfaceForm.FindControl("divToggleView" + fldActions.surfaceFieldName);
                    if (tp != null) tp.Visible = chkBox.Checked;
                    if (!chkBox.Checked)
                    {
                        // Clearing the hidden answer keeps a stale value from being kept for a
                        // question that no longer applies. Each case needs the control to exist in
                        // pnlSurfaceForm under the dependent's name, because these casts are not
                        // null-checked.
                        switch ((FieldType)Enum.ToObject(typeof(FieldType), fldActions.surfaceFieldTypeId))
                        {
                            case FieldType.TextBox:
                            case FieldType.TependableList:
                            case FieldType.UrlList:
                            case FieldType.TextList:
                                TextBox fieldField = (TextBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                fieldField.Text = "";
                                break;
                            case FieldType.PickList:
                                DropDownList ddlField = (DropDownList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                ddlField.ClearSelection();
                                break;
                            case FieldType.MultiSelect:
                                ListBox ddlMultiField = (ListBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                ddlMultiField.ClearSelection();
                                break;
                            case FieldType.CheckBox:
                                CheckBox chkField = (CheckBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                chkField.Checked = false;
                                break;
                            case FieldType.RadioButton:
                                RadioButtonList rblField = (RadioButtonList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                rblField.ClearSelection();
                                break;
                            case FieldType.RichTextBox:
                                HtmlTextArea rtbField = (HtmlTextArea)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                rtbField.Value = "";
                                break;
                            case FieldType.DynLinkList:
                                {
                                    // Boxes are named with the field name plus 1, 2, 3 and so on.
                                    // They are cleared until a number is missing or 50 is reached.
                                    // With boxes 1 to 3, box 4 is not found and the loop stops.
                                    bool boxFound = false;
                                    int t = 0;

                                    do
                                    {
                                        boxFound = false;
                                        t++;
                                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName + t);
                                        if (txt != null)
                                        {
                                            txt.Text = "";
                                            boxFound = true;
                                        }
                                    }
                                    while (boxFound == true && t < 50);
                                }
                                break;
                            case FieldType.CheckBoxList:
                                // In the alternate view, setting SelectedIndex to -1 clears every
                                // item of a real CheckBoxList.
                                if (fldActions.alternateView)
                                {
                                    CheckBoxList cblField = (CheckBoxList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                    if (cblField != null)
                                    {
                                        cblField.SelectedIndex = -1;
                                    }
                                }
                                else
                                {
                                    // Otherwise the field is a panel of separate checkboxes. Only
                                    // its direct children of exact type CheckBox are reset.
                                    Panel pnl = (Panel)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                    if (pnl != null)
                                    {
                                        foreach (Control ctrl in pnl.Controls)
                                        {
                                            if (ctrl.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkStar = (CheckBox)ctrl;
                                                chkStar.Checked = false;

                                                // Each box's companion text box, its ID plus "Text",
                                                // is emptied and disabled, because it is only used
                                                // alongside a checked box.
                                                TextBox txt = (TextBox)ctrl.Parent.FindControl(chkStar.ID + "Text");
                                                if (txt != null)
                                                {
                                                    txt.Text = "";
                                                    txt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            break;
                            // A RadioButtonList dependent keeps its value.
                            case FieldType.RadioButtonList:
                                break;
                        }
                    }
                }
            }

            // Marks the update panel for re-rendering, so the changed containers and cleared
            // values reach the browser in a partial postback.
            upSurface.Update();
        }
    }

    /// <summary>
    /// Shows the dependents whose actionValue equals the selected item's text. All others are
    /// hidden and cleared, including every dependent when nothing is selected. A dependent whose
    /// container is missing is neither hidden nor cleared.
    /// </summary>
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {
        // The list's own ID is the field name here, with no parent fallback.
        ArrayList q = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", rbl.ID);
        if (q != null && q.Count > 0)
        {
            oSurfaceField fld = (oSurfaceField)q[0];
            string actionSource = "";

            // Same action lookup as the checkbox method: actionSource becomes the recId of the
            // last "Visible" action of type 3.
            int def = 3;
            foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", def + ",Visible"))
            {
                def = sa.recId;
                actionSource = def.ToString();
            }

            //display block only for enabled 
            foreach (oSurfaceField fldActions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + ",3," + actionSource + "," + fld.recId))
            {
                Control tp = pnlSurfaceForm.FindControl("divToggleView" + fldActions.surfaceFieldName);
                if (tp != null)
                {
                    // "&nbsp;" is stripped before "&nbsp", so both entity forms are removed
                    // without leaving a stray semicolon. Item text "Yes&nbsp;" compares as "Yes".
                    if (rbl.SelectedItem != null && rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") == fldActions.actionValue)
                    {
                        tp.Visible = true;
                    }
                    else
                    {
                        // Hiding and clearing happen together, so a hidden question never keeps an
                        // answer from an earlier choice.
                        tp.Visible = false;
                        switch ((FieldType)Enum.ToObject(typeof(FieldType), fldActions.surfaceFieldTypeId))
                        {
                            case FieldType.TextBox:
                            case FieldType.UrlList:
                            case FieldType.TependableList:
                            case FieldType.TextList:
                                TextBox fieldField = (TextBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                fieldField.Text = "";
                                break;
                            case FieldType.PickList:
                                DropDownList ddlField = (DropDownList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                ddlField.ClearSelection();
                                break;
                            case FieldType.MultiSelect:
                                ListBox ddlMultiField = (ListBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                ddlMultiField.ClearSelection();
                                break;
                            case FieldType.CheckBox:
                                CheckBox chkField = (CheckBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                chkField.Checked = false;
                                break;
                            case FieldType.RadioButton:
                                RadioButtonList rblField = (RadioButtonList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                rblField.ClearSelection();
                                break;
                            case FieldType.RichTextBox:
                                HtmlTextArea rtbField = (HtmlTextArea)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                rtbField.Value = "";
                                break;
                            // Clears up to 50 numbered boxes, stopping at the first number that is
                            // missing, as in the checkbox method.
                            case FieldType.DynLinkList:
                                {
                                    bool boxFound = false;
                                    int t = 0;

                                    do
                                    {
                                        boxFound = false;
                                        t++;
                                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName + t);
                                        if (txt != null)
                                        {
                                            txt.Text = "";
                                            boxFound = true;
                                        }
                                    }
                                    while (boxFound == true && t < 50);
                                }
                                break;
                            // A CheckBoxList is cleared through the real list in the alternate
                            // view, and otherwise through the panel of separate boxes and their
                            // "Text" companions.
                            case FieldType.CheckBoxList:
                                if (fldActions.alternateView)
                                {
                                    CheckBoxList cblField = (CheckBoxList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                    if (cblField != null)
                                    {
                                        cblField.SelectedIndex = -1;
                                    }
                                }
                                else
                                {
                                    Panel pnl = (Panel)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                    if (pnl != null)
                                    {
                                        foreach (Control ctrl in pnl.Controls)
                                        {
                                            if (ctrl.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkStar = (CheckBox)ctrl;
                                                chkStar.Checked = false;

                                                TextBox txt = (TextBox)ctrl.Parent.FindControl(chkStar.ID + "Text");
                                                if (txt != null)
                                                {
                                                    txt.Text = "";
                                                    txt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case FieldType.RadioButtonList:
                                break;
                        }
                    }
                }
            }

            // Refreshes the update panel only when the trigger field was found.
            upSurface.Update();
        }
    }

    /// <summary>
    /// Same pattern for a drop-down, except that a dependent's actionValue may list several choices
    /// separated by semicolons. The dependent shows if the selected text is any one of them.
    /// </summary>
    private void SetToggleViewActionVisibilityPicklist(DropDownList ddl)
    {
        // As with the radio list, the drop-down's own ID is the field name.
        ArrayList q = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ddl.ID);
        if (q != null && q.Count > 0)
        {
            oSurfaceField fld = (oSurfaceField)q[0];
            string actionSource = "";

            // Same "Visible" action lookup. If several actions are returned, the last one decides
            // actionSource.
            int def = 3;
            foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", def + ",Visible"))
            {
                def = sa.recId;
                actionSource = def.ToString();
            }

            //display block only for enabled   
            foreach (oSurfaceField fldActions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + ",3," + actionSource + "," + fld.recId))
            {
                Control tp = (Control)pnlSurfaceForm.FindControl("divToggleView" + fldActions.surfaceFieldName);
                if (tp != null)
                {
                    // Wraps each choice in bars so that whole values are matched. "Red;Blue"
                    // becomes "|Red||Blue|", so "Blue" matches through "|Blue|" while "Re" does
                    // not match through "|Re|".
                    string val = "";
                    foreach (string t in fldActions.actionValue.Split(';'))
                    {
                        val += "|" + t + "|";
                    }

                    // The selected text is stripped of non-breaking space entities before being
                    // wrapped in bars for the lookup.
                    if (ddl.SelectedItem != null && val.Contains("|" + ddl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") + "|"))
                    {
                        tp.Visible = true;
                    }
                    else
                    {
                        // Any non-matching choice, or no selection at all, hides the container and
                        // clears the answer by field type.
                        tp.Visible = false;
                        switch ((FieldType)Enum.ToObject(typeof(FieldType), fldActions.surfaceFieldTypeId))
                        {
                            case FieldType.TextBox:
                            case FieldType.TependableList:
                            case FieldType.UrlList:
                            case FieldType.TextList:
                                TextBox fieldField = (TextBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                fieldField.Text = "";
                                break;
                            case FieldType.PickList:
                                DropDownList ddlField = (DropDownList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                ddlField.ClearSelection();
                                break;
                            case FieldType.MultiSelect:
                                ListBox ddlMultiField = (ListBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                ddlMultiField.ClearSelection();
                                break;
                            case FieldType.CheckBox:
                                CheckBox chkField = (CheckBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                chkField.Checked = false;
                                break;
                            case FieldType.RadioButton:
                                RadioButtonList rblField = (RadioButtonList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                rblField.ClearSelection();
                                break;
                            case FieldType.RichTextBox:
                                HtmlTextArea rtbField = (HtmlTextArea)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                rtbField.Value = "";
                                break;
                            // Numbered boxes are cleared in the same way as in the other two
                            // methods, up to 50 of them.
                            case FieldType.DynLinkList:
                                {
                                    bool boxFound = false;
                                    int t = 0;

                                    do
                                    {
                                        boxFound = false;
                                        t++;
                                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName + t);
                                        if (txt != null)
                                        {
                                            txt.Text = "";
                                            boxFound = true;
                                        }
                                    }
                                    while (boxFound == true && t < 50);
                                }
                                break;
                            // Same two CheckBoxList forms: a real list when alternateView is set,
                            // otherwise a panel of boxes with companion text boxes.
                            case FieldType.CheckBoxList:
                                if (fldActions.alternateView)
                                {
                                    CheckBoxList cblField = (CheckBoxList)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                    if (cblField != null)
                                    {
                                        cblField.SelectedIndex = -1;
                                    }
                                }
                                else
                                {
                                    Panel pnl = (Panel)pnlSurfaceForm.FindControl(fldActions.surfaceFieldName);
                                    if (pnl != null)
                                    {
                                        foreach (Control ctrl in pnl.Controls)
                                        {
                                            if (ctrl.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkStar = (CheckBox)ctrl;
                                                chkStar.Checked = false;

                                                TextBox txt = (TextBox)ctrl.Parent.FindControl(chkStar.ID + "Text");
                                                if (txt != null)
                                                {
                                                    txt.Text = "";
                                                    txt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case FieldType.RadioButtonList:
                                break;
                        }
                    }
                }
            }

            // Marks the update panel for re-rendering after all dependents of the drop-down are
            // handled.
            upSurface.Update();
        }
    }

    #endregion
}
