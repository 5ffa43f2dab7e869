/*
 * Runs the server side of a surface form's tab strip. It decides which tab list items are shown,
 * hidden or active, moves a wizard one step forward or back, and sets the Previous, Next, Finish
 * and Cancel buttons for that step. It also clears dependent fields when a checkbox switches them
 * off. ActiveTabPanel holds the client ID of the tab on screen: MaintainActiveTab reads it to
 * restore that tab, while SetNextTab and SetPreviousTab read it to find the current step and then
 * replace it with the step they move to. Tab state reaches the browser in three ways: inline style
 * and class attributes, setCurrentTab or jQuery tab('show') startup scripts registered on
 * postbacks, and the master page's hfTabIndex field on first load.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Collections;
using System.Collections.Generic;
using framework_business;
using framework_library;

public partial class controls_surface_surface_form : ISurfaceBase
{
    #region "Methods"

    /// <summary>
    /// Maintain active tab
    /// </summary>
    /// <param name="fieldTabs">ArrayList </param>
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        // i is incremented before the missing-control check, so i - 1 is always the item's
        // zero-based position in the full fieldTabs list, skipped items included.
        int i = 0;
        // Makes sure that, when no active tab is recorded, only the first eligible tab is picked
        // as the default; later eligible tabs fall through to the ActiveTabPanel comparison.
        bool setTabFirstTime = false;
        string prefix = isView ? "v" : "f";
        oUser objUser = new oUser();

        // Without a session user the freshly constructed oUser is used for every access check
        // below.
        if (utils.verifySession("user"))
        {
            objUser = (oUser)Session["user"];
        }

        foreach (oSurfaceField surfaceField in fieldTabs)
        {
            i = i + 1;
            HtmlGenericControl liItem = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + prefix + surfaceField.surfaceFieldName);
            if (liItem == null)
            {
                continue;
            }

            // && binds tighter than ||, so this reads as (userType >= accessLevel and userType is
            // not 5) or (mimicUserType >= accessLevel and userType is 5). A user of type 5 is
            // always judged by mimicUserType. The same test is repeated in every method of this
            // class.
            if (objUser.userType >= surfaceField.accessLevel && objUser.userType != 5 || objUser.mimicUserType >= surfaceField.accessLevel && objUser.userType == 5)
            {
                // Applies only to a wizard tab not hidden from the wizard. A tab hidden from the
                // wizard goes to the else-if, which treats it as a normal tab only once the item's
                // wizard is completed, and hides it otherwise.
                if (SurfaceApp.isWizzard && !surfaceField.isHiddenFromWizzard)
                {
                    // A tab counts when it is shown on the form, or, in view mode, when it is not
                    // hidden from the view.
                    if (!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView))
                    {

                        // The first qualifying tab becomes the starting step. Previous is hidden
                        // and Cancel is shown because there is no earlier step.
                        if (string.IsNullOrEmpty(ActiveTabPanel) && !setTabFirstTime)
                        {
                            setTabFirstTime = true;
                            liItem.Attributes.Remove("style"); //Make sure control is visible
                            // Example: the third item in fieldTabs gives i = 3, so the script is
                            // setCurrentTab(2,'fsurfaceTabs' followed by the app name).
                            string script = "setCurrentTab(" + (i - 1).ToString() + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                            // Scripts are only registered on postbacks. RegisterStartupScript
                            // keeps one script per type and key, so a later registration under the
                            // same key in this request is ignored.
                            if (Page.IsPostBack)
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", script, true);

                            btnPrevious.Visible = false;
                            btnCancelWizzard.Visible = true;
                        }
                        else if (liItem.ClientID == ActiveTabPanel)
                        {
                            // On a postback, the tab recorded in ActiveTabPanel is made visible
                            // again and its class is reset to plain tb-item before the script
                            // reselects it.
                            liItem.Attributes.Remove("style"); //Make sure control is visible

                            liItem.Attributes.Remove("class"); //Make sure control is inactive
                            liItem.Attributes.Add("class", "tb-item"); //Make sure control is inactive

                            string script = "setCurrentTab(" + (i - 1).ToString() + ",'fsurfaceTabs" + SurfaceApp.name + "');";
                            if (Page.IsPostBack)
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setCurrentTab1", script, true);
                        }
                    }
                }
                else if (!SurfaceApp.isWizzard || (SurfaceAppItem != null && SurfaceAppItem.isWizardCompleted))
                {
                    // Plays the same roles as the wizard branch for a form without a wizard or
                    // with a completed wizard. Here the tab is selected through the jQuery
                    // tab('show') call instead of setCurrentTab.
                    if (string.IsNullOrEmpty(ActiveTabPanel) && (!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView)) && !setTabFirstTime)
                    {
                        setTabFirstTime = true;
                        liItem.Attributes.Remove("style"); //Make sure control is visible
                        // Example: in view mode with i = 2, the script is $('#vsurfaceTabs
                        // li:eq(1) a').tab('show'), because :eq is zero-based.
                        string script = "$('#" + prefix + "surfaceTabs li:eq(" + (i - 1).ToString() + ") a').tab('show');";
                        if (Page.IsPostBack)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", script, true);

                        // On first load the index goes into the master page's hfTabIndex instead
                        // of a script. On postback the field is emptied, because the registered
                        // script selects the tab.
                        var hfTabIndex = Page.Master.FindControl("hfTabIndex") as HiddenField;
                        if (!Page.IsPostBack)
                        {
                            hfTabIndex.Value = (i - 1).ToString();
                        }
                        else
                            hfTabIndex.Value = "";
                    }
                    else if (liItem.ClientID == ActiveTabPanel)
                    {
                        // Restores the tab recorded in ActiveTabPanel. It uses its own script key,
                        // so it is not swallowed by a default registration made earlier in the
                        // loop.
                        string script = "$('#" + prefix + "surfaceTabs li:eq(" + (i - 1).ToString() + ") a').tab('show');";
                        if (Page.IsPostBack)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickActiveTab", script, true);

                        var hfTabIndex = Page.Master.FindControl("hfTabIndex") as HiddenField;
                        if (!Page.IsPostBack)
                        {
                            hfTabIndex.Value = (i - 1).ToString();
                        }
                        else
                            hfTabIndex.Value = "";
                    }
                }
                else
                {
                    // Reached when the wizard is still in progress and the tab is hidden from the
                    // wizard: the tab is reset and hidden.
                    liItem.Attributes.Remove("style"); //Make sure control is visible
                    liItem.Attributes.Remove("class"); //Make sure control is inactive
                    liItem.Attributes.Add("class", "tb-item"); //Make sure control is inactive
                    liItem.Attributes.Add("style", "display: none");
                }

            }
            else
            {
                // The user fails the access test, so the tab is reset to an inactive class and
                // hidden with an inline style.
                liItem.Attributes.Remove("style"); //Make sure control is visible
                liItem.Attributes.Remove("class"); //Make sure control is inactive
                liItem.Attributes.Add("class", "tb-item"); //Make sure control is inactive
                liItem.Attributes.Add("style", "display: none");
            }
        }

    }

    /// <summary>
    /// Set Wizard Interface to next Tab 
    /// </summary>
    /// <param name="fieldTabs">ArrayList</param>
    private void SetNextTab(ArrayList fieldTabs)
    {

        // Any exception is logged with the session user and the response is redirected to /error.
        // Passing false does not end the response at once, so the rest of the request still runs.
        try
        {
            // This holds the one-based position of the last wizard tab the user can reach. For
            // example, with five tabs where the last reachable one sits at index 3, the value is
            // 4. It is compared with tabPosition, which is also one-based.
            int fieldTabLastId = 0;

            // Each reachable tab overwrites the value, so the loop ends with the highest one. If
            // no tab is reachable the value stays 0 and never equals tabPosition, so Finish is
            // never shown.
            for (int idx = 0; idx < fieldTabs.Count; idx++)
            {
                oSurfaceField tabField = (oSurfaceField)fieldTabs[idx];

                if (!tabField.isHiddenFromWizzard)
                {
                    if (User.userType >= tabField.accessLevel && User.userType != 5 || User.mimicUserType >= tabField.accessLevel && User.userType == 5)
                        fieldTabLastId = idx + 1;
                }
            }

            // tabPosition is incremented before tabs hidden from the wizard are skipped, so
            // tabPosition - 1 is the zero-based index in the full list used by setCurrentTab.
            int tabPosition = 0;
            // numActiveTabs is the "of N" in the step heading. It counts reachable wizard tabs
            // even when their list item is not found.
            int numActiveTabs = 0;
            // curTabId counts reachable tabs whose list item exists, up to and including the tab
            // being shown, which gives the step number.
            int curTabId = 0;
            // setLiNext becomes true once the loop passes the currently active tab, so the next
            // reachable tab is the one to show.
            bool setLiNext = false;

            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                if (!surfaceField.isHiddenFromWizzard)
                {
                    if (User.userType >= surfaceField.accessLevel && User.userType != 5 || User.mimicUserType >= surfaceField.accessLevel && User.userType == 5)
                        numActiveTabs++;
                }
            }

            // Example with four reachable tabs and the second one active. Tab 1 gives curTabId 1
            // and nothing happens. Tab 2 gives curTabId 2; it is hidden and setLiNext is set. Tab
            // 3 gives curTabId 3 and is shown with setCurrentTab(2,...). Since 3 is not 4, Next is
            // shown and the heading reads "(Step 3 of 4)".
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                tabPosition = tabPosition + 1;
                HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);

                if (surfaceField.isHiddenFromWizzard)
                    continue;

                if (User.userType >= surfaceField.accessLevel && User.userType != 5 || User.mimicUserType >= surfaceField.accessLevel && User.userType == 5)
                {
                    //Continue to next data entry tab
                    if (li != null)
                    {
                        curTabId = curTabId + 1;
                        // Runs for the first reachable tab after the active one; the break below
                        // stops the loop there.
                        if (setLiNext)
                        {
                            btnPrevious.Visible = true;
                            btnCancelWizzard.Visible = false;

                            li.Attributes.Remove("style"); //Make sure control is visible

                            // Recording the new tab here lets the next call to SetNextTab or
                            // SetPreviousTab start from it.
                            ActiveTabPanel = li.ClientID;
                            string script = "setCurrentTab(" + (tabPosition - 1).ToString() + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                            if (Page.IsPostBack)
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickNextTabTrigger", script, true);

                            // Both values are one-based positions in the full list, so they match
                            // only on the last reachable wizard tab.
                            if (tabPosition == fieldTabLastId)
                            {
                                //Last Surface Field - Show Save Button
                                btnFinish.Visible = true;
                                if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                {
                                    btnFinish.ValidationGroup = "none"; //Disable in Edit Mode
                                }
                                else
                                {
                                    // Stripping "li_" leaves the prefixed field name, for example
                                    // "fAddress" from "li_fAddress", which is used as that tab's
                                    // validation group.
                                    btnFinish.ValidationGroup = li.ID.Replace("li_", "");
                                }
                                btnNext.Visible = false;
                            }
                            else
                            {
                                //Show Next Button
                                btnFinish.Visible = false;
                                btnNext.Visible = true;
                                if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                {
                                    btnNext.ValidationGroup = "none"; //Disable in Edit Mode
                                }
                                else
                                {
                                    btnNext.ValidationGroup = li.ID.Replace("li_", "");
                                }
                            }
                            // Add wizard headings count to the wizard header dynamically
                            if ((Label)pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName) != null)
                            {
                                Label lblHeading = (Label)pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName);

                                if (!lblHeading.Text.Contains("(Step "))
                                    lblHeading.Text = lblHeading.Text + " (Step " + (curTabId).ToString() + " of " + numActiveTabs.ToString() + ")";
                            }

                            // The recId of the tab just moved to is stored as lastTabCompleted,
                            // and the item is saved by its recId.
                            SurfaceAppItem.lastTabCompleted = surfaceField.recId;
                            xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);
                            // Only one step is advanced per call.
                            break;
                        }
                        else if (ActiveTabPanel == li.ClientID)
                        {
                            // The active tab is hidden and the flag is set. If it is the last
                            // reachable tab, the loop ends without showing another, and the
                            // buttons stay as they were.
                            li.Attributes.Remove("style");
                            li.Attributes.Remove("class");
                            li.Attributes.Add("class", "tb-item");
                            li.Attributes.Add("style", "display: none");
                            setLiNext = true;
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Set Wizard Interface to Previous Tab 
    /// </summary>
    /// <param name="fieldTabs">ArrayList</param>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        // Uses the same error handling as SetNextTab: log the error, then redirect to /error
        // without ending the response.
        try
        {
            // The loop runs from the end, so its last assignment is the smallest reachable index.
            // The result is the zero-based index of the first reachable wizard tab, or Count when
            // none is reachable.
            int fieldTabFirstId = fieldTabs.Count; //Initializes to no next button visibility

            for (int idx = fieldTabs.Count - 1; idx >= 0; idx--)
            {
                oSurfaceField tabField = (oSurfaceField)fieldTabs[idx];

                if (!tabField.isHiddenFromWizzard)
                {
                    //Reverse Order
                    if (User.userType >= tabField.accessLevel && User.userType != 5 || User.mimicUserType >= tabField.accessLevel && User.userType == 5)
                        fieldTabFirstId = idx;
                }
            }

            // curTabId starts one above numTabs and is decremented for each reachable tab found
            // from the end, so it holds that tab's one-based step number.
            int curTabId = 0;
            int numTabs = 0;

            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                if (!surfaceField.isHiddenFromWizzard)
                {
                    if (User.userType >= surfaceField.accessLevel && User.userType != 5 || User.mimicUserType >= surfaceField.accessLevel && User.userType == 5)
                        numTabs++;
                }
            }

            curTabId = numTabs + 1;

            // The list is walked in reverse, so tabIndex starts at Count and is decremented before use.
            // It then holds each tab's zero-based index in the original order.
            int tabIndex = fieldTabs.Count;
            bool setLiUp = false;

            //Reverse Order to Find Prev Tab
            fieldTabs.Reverse();

            // ArrayList.Reverse reorders the list passed in, in place, so the caller's fieldTabs
            // is left reversed after this method. Example with four reachable tabs and the third
            // active: index 3 gives step 4; index 2 gives step 3, is hidden and sets setLiUp;
            // index 1 gives step 2 and is shown with setCurrentTab(1,...). Since 1 is not the
            // first index 0, Previous stays visible.
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                tabIndex = tabIndex - 1;
                if (!surfaceField.isHiddenFromWizzard)
                {
                    //Only process if access to that field
                    if (User.userType >= surfaceField.accessLevel && User.userType != 5 || User.mimicUserType >= surfaceField.accessLevel && User.userType == 5)
                    {
                        // Only the form ("f") tab items are looked up here; view tabs play no part
                        // in wizard navigation.
                        HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);

                        if (li != null)
                        {
                            curTabId = curTabId - 1;
                            if (setLiUp)
                            {
                                //Correct tab found to show. Show tab.
                                li.Attributes.Remove("style");
                                // tabIndex is already in original order, so it can be passed
                                // straight to setCurrentTab, as on the way forward.
                                string script = "setCurrentTab(" + (tabIndex).ToString() + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickPreviousTabTrigger", script, true);

                                // Finish is hidden because an earlier step can never be the last
                                // one.
                                btnFinish.Visible = false;
                                btnNext.Visible = true;

                                ActiveTabPanel = li.ClientID;

                                // Back on the first reachable step, Cancel takes the place of
                                // Previous, as when the wizard first opens.
                                if (tabIndex == fieldTabFirstId)
                                {
                                    btnCancelWizzard.Visible = true;
                                    btnPrevious.Visible = false;
                                }
                                else
                                {
                                    btnCancelWizzard.Visible = false;
                                    btnPrevious.Visible = true;
                                }

                                // Going back always leaves a later step, so Next is always shown.
                                // As on the way forward, it validates the tab now being displayed
                                // unless required fields are disabled for an existing item.
                                if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                {
                                    btnNext.ValidationGroup = "none"; //Disable in Edit Mode
                                }
                                else
                                {
                                    btnNext.ValidationGroup = li.ID.Replace("li_", "");
                                }

                                //Sets wizard header value dynamically
                                if ((Label)pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName) != null)
                                {
                                    // Adds the step count the same way as SetNextTab. A label that
                                    // already carries "(Step " keeps its existing text.
                                    Label lblHeading = (Label)pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName);

                                    if (!lblHeading.Text.Contains("(Step "))
                                        lblHeading.Text = lblHeading.Text + " (Step " + (curTabId).ToString() + " of " + numTabs.ToString() + ")";
                                }

                                // Only one step is moved back per call.
                                break;
                            }
                            else if (ActiveTabPanel == li.ClientID)
                            {
                                // The active tab is hidden and setLiUp is set, so the next
                                // reachable tab in reverse order, the previous step, is shown.
                                li.Attributes.Remove("style"); //Make sure control is visible
                                li.Attributes.Remove("class"); //Make sure control is inactive
                                li.Attributes.Add("class", "tb-item"); //Make sure control is inactive
                                li.Attributes.Add("style", "display: none");
                                setLiUp = true;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Set Surface Tabs to Only Show Appropriate Tabs for Wizzard
    /// </summary>
    /// <param name="fieldTabs">ArrayList of Tabs Performance</param>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        // Exceptions are logged and the response redirected to /error without ending it.
        try
        {
            oUser objUser = new oUser();

            if (utils.verifySession("user"))
                objUser = (oUser)Session["user"];

            // The setup code read here decides which visibility rule applies to tabs hidden from
            // the wizard.
            oSetup objSetup = handler.ReturnSetup(false);
            string prefix = isView ? "v" : "f";
            int actualTabCount = 0;
            int totalTabCount = 0;
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                if (!surfaceField.isHiddenFromWizzard)
                    totalTabCount++;
            }

            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                // Tabs without a rendered list item under the chosen prefix are left alone.
                HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + prefix + surfaceField.surfaceFieldName);
 
                //Skip if control does not exist
                if (li == null)
                    continue;

                // With these two setup codes, tabs hidden from the wizard are not simply dropped.
                // They are shown to users who pass both the SuperUser level and the tab's own
                // access level.
                if (objSetup.code == "SHOU-1" || objSetup.code == "GLOB-1")
                {
                    if (surfaceField.isHiddenFromWizzard)
                    {
                        // Both tests follow the type-5 rule: a user of type 5 is compared by
                        // mimicUserType.
                        if ((objUser.userType >= (int)pNums.UserType.SuperUser && objUser.userType != 5 || objUser.mimicUserType >= (int)pNums.UserType.SuperUser && objUser.userType == 5) &&
                            (objUser.userType >= surfaceField.accessLevel && objUser.userType != 5 || objUser.mimicUserType >= surfaceField.accessLevel && objUser.userType == 5))
                        {
                            li.Attributes.Remove("style"); //Make sure control is visible
                        }
                        else
                        {
                            if (!li.Attributes.ToString().Contains("style")) li.Attributes.Add("style", "display: none");
                        }
                    }
                    else
                    {
                        // An ordinary wizard tab is shown when it is visible on the form (or in
                        // the view, in view mode) and the user passes its access level.
                        if ((!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView)) &&
                            (objUser.userType >= surfaceField.accessLevel && objUser.userType != 5 || objUser.mimicUserType >= surfaceField.accessLevel && objUser.userType == 5))
                        {
                            li.Attributes.Remove("style"); //Make sure control is visible

                            actualTabCount++;
                        }
                        else
                        {
                            if (!li.Attributes.ToString().Contains("style")) li.Attributes.Add("style", "display: none");
                        }
                    }
                }
                else
                {
                    // For any other setup code isHiddenFromWizzard plays no part; only form or
                    // view visibility and access decide.
                    if ((!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView)) &&
                        (objUser.userType >= surfaceField.accessLevel && objUser.userType != 5 || objUser.mimicUserType >= surfaceField.accessLevel && objUser.userType == 5))
                    {
                        li.Attributes.Remove("style"); //Make sure control is visible
                    }
                    else
                    {
                        if (!li.Attributes.ToString().Contains("style")) li.Attributes.Add("style", "display: none");
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Set Surface Tabs to Only Show Appropriate Tabs for No Wizzard
    /// </summary>
    /// <param name="fieldTabs">ArrayList of Tabs Performance</param>
    /// <param name="isPageLoad">Flag tp determine when this function is being called</param>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad)
    {
        try
        {
            // Only form tabs take part in this tab strip without a wizard.
            string prefix = "f";
            int activeTabIndex = 0;
            string controlname = "";
            oUser objUser = new oUser();

            if (utils.verifySession("user"))
            {
                objUser = (oUser)Session["user"];
            }

            // Starting at -1 makes totalVisible the zero-based index of the last accessible tab.
            // It counts every accessible field in fieldTabs, whether or not its controls exist.
            int totalVisible = -1;
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                if ((objUser.userType >= surfaceField.accessLevel && objUser.userType != 5 || objUser.mimicUserType >= surfaceField.accessLevel && objUser.userType == 5))
                    totalVisible++;
            }

            // challengeVisible is the zero-based running index of accessible tabs whose four
            // controls were all found.
            int challengeVisible = -1;
            int tabIndex = -1;
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                // tabIndex is the zero-based position in the full list, skipped items included.
                tabIndex = tabIndex + 1;
                HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + prefix + surfaceField.surfaceFieldName);
                // Example: a field named "Notes" with recId 12 looks up the element
                // "fNotesHidden12".
                HtmlGenericControl hiddenControl = (HtmlGenericControl)pnlSurfaceForm.FindControl(prefix + surfaceField.surfaceFieldName + "Hidden" + surfaceField.recId.ToString());
                HtmlAnchor leftAnchor = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + surfaceField.surfaceFieldName + "Left");
                HtmlAnchor rightAnchor = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + surfaceField.surfaceFieldName + "Right");
                // A tab is processed only when its list item, hidden element and both arrow
                // anchors all exist.
                if (li == null || hiddenControl == null || leftAnchor == null || rightAnchor == null)
                    continue;

                // Setting Visible to false drops the item from the rendered page entirely, unlike
                // the display:none style used by the wizard methods.
                if (objUser.userType >= surfaceField.accessLevel && objUser.userType != 5 || objUser.mimicUserType >= surfaceField.accessLevel && objUser.userType == 5)
                    li.Visible = true; //Make sure control is visible  
                else
                {
                    li.Visible = false;
                    continue;
                }

                if (controlname == "" && !isPageLoad)
                    controlname = "." + prefix + surfaceField.surfaceFieldName + "Hidden" + surfaceField.recId.ToString();

                //Hidden field for control name rendered dynamically is being used to set value 
                if (li.Attributes["class"].Contains("active"))
                    activeTabIndex = tabIndex;

                challengeVisible++;
                // The hidden element's text holds the tab's zero-based index among accessible
                // tabs.
                hiddenControl.InnerText = (challengeVisible).ToString();

                // Example with three accessible tabs (totalVisible 2): index 0 shows only the
                // right arrow, index 1 shows both, and index 2 shows only the left arrow.
                if (challengeVisible == 0)
                {
                    leftAnchor.Visible = false;
                    rightAnchor.Visible = true;
                }
                else if (challengeVisible == totalVisible)
                {
                    leftAnchor.Visible = true;
                    rightAnchor.Visible = false;
                }
                else
                {
                    leftAnchor.Visible = true;
                    rightAnchor.Visible = true;
                }
            }
        }
        catch (System.Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Set action views for checkbox visibility settings; OnCheckedChanged for Checkbox.
    /// </summary>
    /// <param name="chkBox">
    /// CheckBox sent to get control values in sender;
    /// </param>

    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        string controlName = string.Empty;
        // The field name comes from the checkbox's parent ID. When the parent has no ID, the
        // grandparent's ID is used.
        if (chkBox.Parent.ID != null)
            controlName = chkBox.Parent.ID;
        else
            controlName = chkBox.Parent.Parent.ID;
        // Only the first field with that name is used. If none is found, nothing is changed and
        // the panel is not updated.
        ArrayList surfaceFieldLst = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", controlName, "", "pal_", false);

        if (surfaceFieldLst != null && surfaceFieldLst.Count > 0)
        {
            oSurfaceField sfield = (oSurfaceField)surfaceFieldLst[0];

            string visibleActionId = "";
            // Each matching action overwrites visibleActionId, so the recId of the last action of
            // type 3 named "Visible" is used.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", "3,Visible", "", "pal_", false))
                visibleActionId = surfaceAction.recId.ToString();

            // Criteria values are joined by commas in the order of the column list. For example,
            // surface 7, action 12 and field 45 give "7,3,12,45", which selects fields whose
            // visibility is driven by this field.
            ArrayList visibleActions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + ",3," + visibleActionId + "," + sfield.recId, "", "pal_", false);

            foreach (oSurfaceField actionField in visibleActions)
            {
                // Only dependent fields whose actionValue equals the checkbox's text react, so
                // each option of the list can reveal its own fields.
                if (chkBox.Text == actionField.actionValue)
                {
                    Control toggleviewcontrol = pnlSurfaceForm.FindControl("divToggleView" + actionField.surfaceFieldName);

                    // The wrapper div follows the checkbox's state; a dependent field without a
                    // wrapper is still cleared below.
                    if (toggleviewcontrol != null) toggleviewcontrol.Visible = chkBox.Checked;

                    // When the checkbox is cleared, the dependent field's input is blanked as well
                    // as hidden.
                    if (!chkBox.Checked)
                    {
                        // Enum.ToObject accepts values that the enum does not define; those reach
                        // the default case and leave the field unchanged.
                        pNums.FieldType fldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId);

                        switch (fldType)
                        {
                            case pNums.FieldType.TextField:
                            case pNums.FieldType.TextArea:
                            case pNums.FieldType.Currency:
                            case pNums.FieldType.Percentage:
                            case pNums.FieldType.MultiEntryDate:
                                TextBox txtField = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                txtField.Text = "";
                                break;
                            case pNums.FieldType.DropDownList:
                                DropDownList selField = (DropDownList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                selField.ClearSelection();
                                break;
                            case pNums.FieldType.MultiSelect:
                                ListBox selFieldMultiple = (ListBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                selFieldMultiple.ClearSelection();
                                break;
                            case pNums.FieldType.YesNo:
                                CheckBox chkField = (CheckBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                chkField.Checked = false;
                                break;
                            case pNums.FieldType.YesNoRadio:
                                RadioButtonList rblField = (RadioButtonList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                rblField.ClearSelection();
                                break;
                            case pNums.FieldType.MultiTextField:
                                bool multiFound = false;
                                int i = 0;
                                // Multi-text fields are numbered controls, name1, name2 and so on.
                                // Clearing stops at the first missing number or after 50 controls.
                                do
                                {
                                    multiFound = false;
                                    i = i + 1;
                                    TextBox txtField1 = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName + i.ToString());
                                    if (txtField1 != null)
                                    {
                                        txtField1.Text = "";
                                        multiFound = true;
                                    }
                                } while (multiFound && i < 50);
                                break;
                            case pNums.FieldType.Checkbox:
                                // alternateView decides whether the options are a CheckBoxList or
                                // a Panel of separate CheckBoxes.
                                if (actionField.alternateView)
                                {
                                    CheckBoxList cbxField = (CheckBoxList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                    if (cbxField != null)
                                    {
                                        // A SelectedIndex of -1 clears every selected item of the
                                        // list.
                                        cbxField.SelectedIndex = -1;
                                    }
                                }
                                else
                                {
                                    Panel cbxField = (Panel)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                    if (cbxField != null)
                                    {
                                        // The exact type comparison skips controls of types
                                        // derived from CheckBox.
                                        foreach (Control c in cbxField.Controls)
                                            if (c.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox cbx = (CheckBox)c;
                                                cbx.Checked = false;
                                                // Each option may have a companion text box with the
                                                // checkbox's ID plus "Text". That box is emptied and
                                                // disabled along with the option.
                                                TextBox txt = (TextBox)c.Parent.FindControl(cbx.ID + "Text");
                                                if (txt != null)
                                                {
                                                    txt.Text = "";
                                                    txt.Enabled = false;
                                                }
                                            }
                                    }
                                }
                                break;
                            case pNums.FieldType.MultiEntryBoolean:
                            default: break;
                        }
                    }
                }
            }
            // Update runs once, after every dependent control has been changed, and only when the
            // source field was found.
            upSurface.Update();
        }
    }

    #endregion
}
