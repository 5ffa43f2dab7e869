/*
 * Drives a configurable "surface" control that lists items in a paged, filterable grid and opens
 * them in a form, a read-only view, a compare view or a child modal. On the first request
 * Page_Load resets the current item, binds the grid and its filters, then picks one panel from the
 * surface's settings and from one-shot session keys ("surfaceItemId", "Inline", "ChildInline",
 * "referItem"), each removed once used. On postbacks it only restores the active wizard tab, while
 * the grid, bulk-update, edit, clone and user-link handlers act on item ids taken from link
 * CommandArguments. SurfaceApp, SurfaceAppItem, SurfaceAppItemId, ActiveTabPanel and the grid
 * totals are shared by all of these methods. Handlers log any exception and redirect to "/error".
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.CSharp;
using Telerik.Web.UI;
using System.Reflection;
using System.IO;
using framework_library;
using framework_business;

public partial class controls_surface_surface : ISurfaceBase
{

    /// <summary>
    /// Opens the child surface linked to an item in the parent page's child modal, called from
    /// Page_Load for the "ChildInline" session id. It looks up the item, then the grid options of
    /// the item's surface, and acts only when the edit type is child. The child control is then
    /// loaded, given its parent ids, placed in the placeholder and reloaded as an edit of the
    /// existing item. Finally a startup script opens the modal.
    /// </summary>
    private void PersistChildEdit(int itemId)
    {
        // Zero or negative ids do nothing, so an unparsed session value is ignored.
        if (itemId > 0)
        {
            foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                // Every grid-options row for the surface is processed. For edit types other than
                // child the switch does nothing.
                foreach (oSurfaceGridOptions sgo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", si.surfaceId.ToString(), "", "pal_", false))
                {
                    // Enum.ToObject also accepts an int with no named member, and such a value
                    // simply matches no case.
                    pNums.SurfaceGridEditType setType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), sgo.surfaceGridEditTypeId);
                    switch (setType)
                    {
                        case pNums.SurfaceGridEditType.child:
                            foreach (oSurface sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", si.surfaceId.ToString(), "", "pal_", false))
                            {
                                // The .ascx is generated on demand when it is absent from disk, so
                                // the LoadControl call below can find it.
                                if (!File.Exists(Server.MapPath(surfacePath + sf.name + ".ascx")))
                                {
                                    BuildControl(sf);
                                }
                                ISurfaceBase subChild = (ISurfaceBase)LoadControl(surfacePath + sf.name + ".ascx");
                                // The id joins the surface name and the item recId, so a surface
                                // named "Notes" and item 12 give "Notes12".
                                subChild.ID = sf.name + si.recId.ToString();
                                subChild.SurfaceApp = sf;
                                // The child is tied to the item this surface is currently editing
                                // and to this surface's recId.
                                subChild.ParentSurfaceItemId = SurfaceAppItemId;//set the current object item as the parent
                                subChild.ParentSurfaceId = SurfaceApp.recId;
                                subChild.SurfaceAppItem = si;
                                subChild.SurfaceAppItemId = si.recId;
                                subChild.IsChildSurface = true;
                                // The child's own field modal is hidden while it is hosted inside
                                // this modal.
                                Panel pnlSurfaceFieldModal = (Panel)subChild.FindControl("pnlSurfaceFieldModal");
                                if (pnlSurfaceFieldModal != null) pnlSurfaceFieldModal.Visible = false;
                                string childNesting = string.Empty;
                                // A surface that is itself a child targets the "Sub" controls
                                // ("plcChildAppSub", "modChildAppSub"), so a second level of
                                // nesting opens in its own modal instead of replacing the first.
                                if (IsChildSurface)
                                {
                                    childNesting = "Sub";
                                    subChild.IsSubChildSurface = true;
                                }
                                // The placeholder, title and UpdatePanel are looked up on this
                                // control's parent, not inside this control.
                                PlaceHolder plcChild = this.Parent.FindControl("plcChildApp" + childNesting) as PlaceHolder;
                                Label lblChild = this.Parent.FindControl("lblChildAppTitle" + childNesting) as Label;
                                UpdatePanel upChildApp = this.Parent.FindControl("upChildApp" + childNesting) as UpdatePanel;
                                if (plcChild != null)
                                {
                                    // Clearing first keeps a single child control in the
                                    // placeholder at a time.
                                    plcChild.Controls.Clear();
                                    plcChild.Controls.Add(subChild);
                                    lblChild.Text = sf.surface;
                                    ChildAppItem = si;
                                    ChildIsView = false;
                                    ChildIsNew = false;
                                    // ChildAppItem and the two flags are stored before the reload.
                                    // False for view and new means the child is reloaded to edit
                                    // the existing item.
                                    subChild.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, false);
                                    upChildApp.Update();
                                }
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + childNesting + "').modal();", true);

                            }

                            break;
                    }

                }
            }
        }
    }
    #region surfaceGrid Footers

    /// <summary>
    /// TryGetValue leaves the value at 0 when the field has no entry, so an unknown field formats
    /// as zero. For example, "N2" gives "0.00".
    /// </summary>
    protected string getTotalFor(string field, string formatString) {
        decimal value;
        SurfaceGridTotals.TryGetValue(field, out value);
        return value.ToString(formatString);
    }

    /// <summary>
    /// Behaves like getTotalFor, but reads the averages dictionary, and a missing field also yields
    /// zero.
    /// </summary>
    protected string getAverageFor(string field, string formatString) {
        decimal value;
        SurfaceGridAverages.TryGetValue(field, out value);
        return value.ToString(formatString);
    }

    /// <summary>
    /// Adds each row's value into every field already keyed in SurfaceGridTotals, then sets each
    /// average to its running total divided by the row count. Totals are added to, not reset, so
    /// any values held before the call are included. An empty table leaves both dictionaries
    /// unchanged, which also avoids dividing by zero.
    /// </summary>
    protected void sumDataTable(DataTable dt) {
        try {
            if (dt.Rows.Count > 0) {
                // The keys are copied to a list because assigning through the indexer while
                // enumerating Keys directly makes the enumerator throw.
                List<string> fieldTotals = new List<string>(SurfaceGridTotals.Keys);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    foreach (string field in fieldTotals) {
                        // Fields with no matching column are skipped. A DBNull cell makes
                        // Convert.ToDecimal throw, which ends up in the catch below.
                        if (dt.Columns.Contains(field)) SurfaceGridTotals[field] += Convert.ToDecimal(dt.Rows[i][field]);
                    }

                }
                // Every averages key must also be a totals key, or the lookup throws. For example,
                // a total of 150 over 3 rows gives an average of 50.
                List<string> fieldAverages = new List<string>(SurfaceGridAverages.Keys);
                foreach (string field in fieldAverages) {
                    SurfaceGridAverages[field] = (SurfaceGridTotals[field] / dt.Rows.Count);
                }
            }
        }
        catch (Exception ex) {
            // Redirect with false does not end the response, so the page lifecycle keeps running
            // after the catch.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion    

    /// <summary>
    /// When a surface is set but no item is, a blank item for this surface is passed to
    /// PopulateSurfaceFormContentType. Running in Init puts whatever it builds in place before
    /// Page_Load and the postback event handlers.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            if (SurfaceAppItem == null)
            {
                oSurfaceItem si = new oSurfaceItem();
                si.surfaceId = SurfaceApp.recId;
                PopulateSurfaceFormContentType(si);
            }
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Set by SetFormButtons. On postback it decides whether the wizard tab is restored.
        bool wizardCompleted = false;
        try
        {
            oUser u = handler.ReturnUser();


            /* Visibility */
            PersistChildApp();


            if (SurfaceApp != null)
            {
                // Button panels are set on every request, first load and postback alike.
                wizardCompleted = SetFormButtons(u);


                /* Form Build */
                if (!this.Page.IsPostBack)
                {
                    // The first request clears the current item, the edit type and the active tab,
                    // so later steps start from no selection.
                    pnlSurfaceForm.Enabled = true;
                    pnlSurfaceGrid.Enabled = true;
                    btnNew.Enabled = true; //to cater for reactivation after cancelling a form
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;
                    ActiveTabPanel = string.Empty;
                    int startInt = 0;
                    // The page size defaults to R50 and is overridden by a positive pagingCount.
                    // The dropdown only follows when it has that value: with pagingCount 25 and no
                    // "25" item, the grid binds 25 rows while the dropdown keeps its default.
                    int noR = (int)pNums.SurfacePageResults.R50;
                    if (MainGridOptions.pagingCount > 0)
                    {
                        noR = MainGridOptions.pagingCount;
                        if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null) ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
                    }
                    // The New button is shown only to user types at or above the grid's
                    // addAccessType.
                    btnNew.Visible = u.userType >= MainGridOptions.addAccessType;
                    BindSurfaceGrid(startInt, noR);
                    BindSurfaceGridColumnFilters(false);

                    oSurface s = SurfaceApp;
                    bool tabledSurface = false;
                    // A "surfaceItemId" in session preselects that item, taking the first match
                    // only. The key is removed so it applies to a single load.
                    if (utils.verifySession("surfaceItemId"))
                    {
                        //Edit the item if surface item id id passed in
                        foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["surfaceItemId"].ToString(), "", "pal_", false))
                        {
                            SurfaceAppItem = si;
                            SurfaceAppItemId = si.recId;
                            tabledSurface = true;
                            break;
                        }
                        utils.disposeSession("surfaceItemId");
                    }

                    // For admins, an existing active, non-deleted item linked to the user sends
                    // them to the grid. Otherwise cancel and new are disabled, and the newest
                    // active item linked to the user is loaded without regard to its deleted flag,
                    // or a blank item if there is none. Non-admins always get the form for a blank
                    // item of this surface.
                    if (s.isDefaultToForm) //only supports one form for now uses datasource table
                    {
                        oSurfaceItem si = new oSurfaceItem();
                        si.surfaceId = s.recId;
                        bool editingExisting = false;
                        if (u.userType == (int)pNums.UserType.Admin)
                        {
                            // The criteria values line up with the field list. Surface 7 and user
                            // 42 give "7,1,0,42" for surfaceId, isActive, isDeleted and userLink,
                            // newest first.
                            if (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,isDeleted,userLink", s.recId.ToString() + ",1,0," + u.recId.ToString(), "dateCreated Desc", "pal_", false).Count > 0)
                            {
                                TogglePanels("pnlSurfaceGrid");
                                editingExisting = true;
                            }
                            else
                            {
                                btnCancel.Enabled = false;
                                btnNew.Visible = false;
                                btnCancelWizzard.Enabled = false;
                                foreach (oSurfaceItem siLink in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,userLink", s.recId.ToString() + ",1," + u.recId.ToString(), "dateCreated Desc", "pal_", false))
                                {
                                    SurfaceAppItem = siLink;
                                    SurfaceAppItemId = siLink.recId;
                                    si = siLink;
                                    break;
                                }
                            }
                        }
                        if (!editingExisting)
                        {
                            // This is reached by non-admins and by admins with no live linked
                            // item; si is either the blank item or the linked one found above.
                            TogglePanels("pnlSurfaceForm");
                            PopulateSurfaceForm(si, true);
                            CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                            CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        }
                    }
                    else if (s.isComparable)
                    {
                        // Compare surfaces show the compare panel with its dropdowns, and a link
                        // back to the grid view.
                        BindCompareDropdowns(s, "");
                        lnkGridView.Visible = true;
                        TogglePanels("pnlSurfaceCompare");
                    }
                    else if ((RowLimit == 1 | tabledSurface) && SurfaceAppItem != null)
                    {
                        //Redirect to edit if not default form but only one line listed
                        PopulateSurfaceView(SurfaceAppItem, false);
                        // Reached when RowLimit is 1 or a session item was picked, and an item is
                        // set. The single | evaluates both sides. The read-only view then replaces
                        // the grid.
                        TogglePanels("pnlSurfaceView");
                    }
                    else
                    {
                        // This is the fallback whenever none of the cases above applies.
                        TogglePanels("pnlSurfaceGrid");
                    }

                    /* Build Drop downs except if admin forms for editing... */
            if (u.userType > (int)pNums.UserType.SuperUser)
            {
                // User types above SuperUser get the designer dropdowns and the layout toggle.
                BindFieldTypes();
                BindSequence();
                BindLookupCategories();
                BindSurfaceApps();
                BindContent();
                BindComposite();
                BindActionTypes();
                CheckBox ChK = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                if (ChK != null) ChK.Visible = true;
						//Use the inilne form
						if (utils.verifySession("Inline"))
						{
							//Edit the item if surface item id id passed in
							oSurfaceItem si = new oSurfaceItem();
							// A blank item of this surface is used when the "Inline" id matches no
							// record.
							si.surfaceId = s.recId;
							foreach (oSurfaceItem siEdt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["Inline"].ToString(), "", "pal_", false))
							{
								si = siEdt;
								break;
							}
							SurfaceAppItem = si;
							SurfaceAppItemId = si.recId;
							PopulateSurfaceForm(si, true);
							TogglePanels("pnlSurfaceForm");
							// Inline buttons are enabled and the layout toggle is checked to match
							// the inline form.
							EnableInlineButtons(true);
							ChK.Checked = true;
							// The key is removed so the inline form opens once.
							utils.disposeSession("Inline");
							//edit child
						  if (utils.verifySession("ChildInline"))
						  {
							  // "ChildInline" is only read inside the "Inline" case. A value that
							  // does not parse stays 0 and is skipped.
							  int childId = 0;
							  int.TryParse(Session["ChildInline"].ToString(), out childId);
							  if (childId > 0) {
								  PersistChildEdit(childId);
							  }
							  utils.disposeSession("ChildInline");
						  }
						}
						
                    }
                    else
                    {
                        //hide the toggle layout button
                        chkToggleLayout.Visible = false;
                        // Everyone else loses the layout toggle, the inline buttons and the parent
                        // surface options.
                        EnableInlineButtons(false);
                        pnlParentSurfaceOptions.Visible = false;
                    }

                    //redirect to surface item for editing advance search, calendar links, etc
                    if (utils.verifySession("referItem"))
                    {
                        // int.Parse throws on a non-numeric value, which is then handled by the
                        // outer catch. The key is removed only after EditSurface returns.
                        int itemId = int.Parse(Session["referItem"].ToString());
                        EditSurface(itemId);
                        utils.disposeSession("referItem");
                    }

                }
                else
                {





                    /* Wizzard Tab Persistent State Control */
                    //we no longer have viewstate on the tabs this control the tab displayed base on active tab stored in viewstate
                    //this is only relevant after post back so our first boolean check
                    if (!wizardCompleted && SurfaceApp.isWizzard)
                    {
                        // The tabs are restored from the active top-level html fields of the
                        // surface, in sequence order. This happens only while an unfinished wizard
                        // has a tab recorded.
                        if (ActiveTabPanel != null && ActiveTabPanel != string.Empty)
                        {
                            // The criteria give surfaceId, isActive=1, parentId=0 and the html
                            // field type id.
                            ArrayList tabfields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1,0," + ((int)pNums.SurfaceFieldType.html).ToString(), "sequence", "pal_", false);
                            MaintainActiveTab(tabfields);
                        }
                    }
                }
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    // An edit type cleared to 0 on first load, or never set, falls back to the
                    // grid options' type. This runs on first load and on postbacks.
                    SurfaceAppGridEditTypeId = MainGridOptions.surfaceGridEditTypeId;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Chooses the wizard's step buttons or the form's buttons and tabs for the current item, and
    /// tells whether its wizard is completed. PopulateSurfaceForm chooses again for the item it
    /// opens, which Page_Load does not yet know when the grid's Edit or New is clicked.
    /// </summary>
    private bool SetFormButtons(oUser u)
    {
        bool wizardCompleted = false;
        //Show only the required tabs for form processing
        if (SurfaceApp.isWizzard)
        {
            // The setup's code chooses between the site-specific button layouts below. It is
            // compared only against the literal codes shown.
            oSetup st = handler.ReturnSetup(false);
            ArrayList af = new ArrayList();
            if (SurfaceAppItem != null)
            {
                wizardCompleted = SurfaceAppItem.isWizardCompleted;
            }
            // Wizard steps apply only to an item whose wizard is not completed, and only for
            // admins or the "GLOB-1" setup. The completed flag stays false when no item is set.
            if (!wizardCompleted && (u.userType == (int)pNums.UserType.Admin || st.code == "GLOB-1" ))
            {
                // The extra isHiddenFromWizzard=0 criterion counts only the tabs shown as wizard
                // steps.
                af = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId,isHiddenFromWizzard", SurfaceApp.recId.ToString() + ",1,0," + ((int)pNums.SurfaceFieldType.html).ToString()+",0", "sequence", "pal_", false);
                // Two or more visible tabs give the step buttons. With one tab the wizard falls
                // back to a single form's save buttons.
                if (af.Count > 1)
                {
                    pnlWizzardButtons.Visible = true;
                    pnlFormButtons.Visible = false;
                    pnlFormButtonsSingleItem.Visible = false;
                    lnkSave.Visible = false;
                    lnkRefresh.Visible = false;
                    lnkBack.Visible = false;
                }
                else
                {
                    // For the "SHOU-1" setup, users below SuperUser get the single save button
                    // instead of the usual set.
                    if (st.code == "SHOU-1" && u.userType < (int)pNums.UserType.SuperUser)
                    {
                        pnlFormButtons.Visible = false;
                        pnlFormButtonsSingleItem.Visible = true;
                        pnlWizzardButtons.Visible = false;
                        lnkSave.Visible = false;
                        lnkRefresh.Visible = false;
                        lnkBack.Visible = false;
                        // With the validation group emptied, checking goes through
                        // ValidateSurfaceWizardTabs across all tabs. If the script returns false,
                        // the postback is cancelled.
                        btnSaveSingle.ValidationGroup = "";
                        btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                    }
                    else
                    {
                        pnlFormButtons.Visible = true;
                        pnlFormButtonsSingleItem.Visible = false;
                        pnlWizzardButtons.Visible = false;
                        lnkSave.Visible = true;
                        lnkRefresh.Visible = true;
                        lnkBack.Visible = true;
                        btnSave.ValidationGroup = "";
                        btnSaveAndNew.ValidationGroup = "";
                        btnSaveBack.ValidationGroup = "";
                        btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                    }
                }
            }
            else
            {
                // A completed wizard, or a user outside the wizard rule, gets the top-level html
                // tabs through SetTabsVisible with false.
                af = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1,0," + ((int)pNums.SurfaceFieldType.html).ToString(), "sequence", "pal_", false);
                SetTabsVisible(af, false);
                if (st.code == "SHOU-1" && u.userType < (int)pNums.UserType.SuperUser)
                {
                    pnlFormButtons.Visible = false;
                    pnlFormButtonsSingleItem.Visible = true;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = false;
                    lnkRefresh.Visible = false;
                    lnkBack.Visible = false;
                    btnSaveSingle.ValidationGroup = "";
                    btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                }
                else
                {
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;
                    btnSave.ValidationGroup = "";
                    btnSaveAndNew.ValidationGroup = "";
                    btnSaveBack.ValidationGroup = "";
                    btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                    btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                    btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                }
            }
        }
        else
        {
            // Non-wizard surfaces always get the standard buttons, and their tabs go through
            // SetTabsVisibleNoWizard.
            pnlFormButtons.Visible = true;
            pnlFormButtonsSingleItem.Visible = false;
            pnlWizzardButtons.Visible = false;
            lnkSave.Visible = true;
            lnkRefresh.Visible = true;
            lnkBack.Visible = true;
            ArrayList af = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1,0," + ((int)pNums.SurfaceFieldType.html).ToString(), "sequence", "pal_", false);
            SetTabsVisibleNoWizard(af, true);
        }
        // This stays false for non-wizard surfaces and whenever no item is set.
        return wizardCompleted;
    }

    #region Grid functions

    /// <summary>
    /// The grid rebinds at the page held in txbPageNumber, with 0 if that value does not parse,
    /// using the new page size. int.Parse assumes every dropdown value is numeric.
    /// </summary>
    protected void ddSurfaceEntries_SelectedIndexChanged(object sender, EventArgs e)
    {
        int startInt = 0;
        int.TryParse(txbPageNumber.Value, out startInt);
        int noR = int.Parse(ddSurfaceEntries.SelectedValue);
        BindSurfaceGrid(startInt, noR);
    }

    /// <summary>
    /// The total row count is parsed from lblCount's text, so it must hold a bare number. The grid
    /// is bound with the page number read before txbPageNumber is advanced.
    /// </summary>
    protected void btnPageNext_Click(object sender, EventArgs e)
    {
        int nR = 0;
        int.TryParse(lblCount.Text, out nR);
        int cPage = 0;
        int.TryParse(txbPageNumber.Value, out cPage);
        int noR = int.Parse(ddSurfaceEntries.SelectedValue);
        // Past page 1 the page count uses integer division: 120 rows at 50 per page gives 2, so
        // the page can move from 2 to 3 but not from 3 to 4. From page 1 the fraction counts, so
        // 12 rows at 10 per page reach page 2. With no rows counted, nothing happens.
        if (nR > 0)
        {
            if (cPage > 1)
            {
                if ((cPage - 1) < (nR / noR))
                {
                    txbPageNumber.Value = (cPage + 1).ToString();
                    BindSurfaceGrid(cPage, noR);
                }
            }
            else
            {
                if (cPage < ((decimal)nR / noR))
                {
                    txbPageNumber.Value = (cPage + 1).ToString();
                    BindSurfaceGrid(cPage, noR);
                }
            }
        }
    }

    /// <summary>
    /// Back moves only from page 2 upward. As with Next, the grid is bound with the page number
    /// read before the decrement.
    /// </summary>
    protected void btnPageBack_Click(object sender, EventArgs e)
    {
        int cPage = 0;
        int noR = int.Parse(ddSurfaceEntries.SelectedValue);
        int.TryParse(txbPageNumber.Value, out cPage);
        if (cPage > 1)
        {
            txbPageNumber.Value = (cPage - 1).ToString();
            BindSurfaceGrid(cPage, noR);
        }
    }

    /// <summary>
    /// Rebinds the current page and rebinds the column filters with true.
    /// </summary>
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        int cPage = 0;
        int.TryParse(txbPageNumber.Value, out cPage);
        int noR = int.Parse(ddSurfaceEntries.SelectedValue);
        BindSurfaceGrid(cPage, noR);
        BindSurfaceGridColumnFilters(true);
    }

    #region Grid column filters
    /// <summary>
    /// Rebinds the column filters with true without rebinding the grid.
    /// </summary>
    protected void lnkRefreshFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            BindSurfaceGridColumnFilters(true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebinds the column filters with false, the same call the first load makes.
    /// </summary>
    protected void lnkRemoveFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            BindSurfaceGridColumnFilters(false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Does the same as btnSearch_Click, but inside a catch that logs and redirects.
    /// </summary>
    protected void lnkFilterSurfaceGrid_Click(object sender, EventArgs e)
    {
        try
        {
            int cPage = 0;
            int.TryParse(txbPageNumber.Value, out cPage);
            int noR = int.Parse(ddSurfaceEntries.SelectedValue);
            BindSurfaceGrid(cPage, noR);
            BindSurfaceGridColumnFilters(true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Does nothing when no surface is set.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
            {
                NewItem();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the grid and opens the bulk-update modal, clearing any result from an earlier run.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");
        lblBulkUpdateResult.Text = "";
        pnlBulkUpdateResult.Visible = false;
        upBulkUpdate.Update();
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }

    /// <summary>
    /// pnlBulkUpdate having no controls means there are no bulk fields, and only a message is
    /// shown. Otherwise every checked row in the grid's repeaters is updated through
    /// PerformBulkUpdate. The grid and filters are then rebound, and the modal is reopened with the
    /// outcome.
    /// </summary>
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            if (pnlBulkUpdate.Controls.Count > 0)
            {
                bool success = false;
                bool isSelected = false;
                ArrayList af = null;
                // Only repeaters that are direct children of pnlSurfaceGrid are scanned.
                foreach (Control c in pnlSurfaceGrid.Controls)
                {
                    if (c.GetType() == typeof(Repeater))
                    {
                        Repeater r = (Repeater)c;
                        foreach (RepeaterItem ri in r.Items)
                        {
                            CheckBox chkBulkUpdate = (CheckBox)ri.FindControl("chkBulkUpdate");
                            if (chkBulkUpdate != null && chkBulkUpdate.Checked)
                            {
                                isSelected = true;
                                LinkButton lnkEdit = (LinkButton)ri.FindControl("lnkEdit");
                                if (lnkEdit != null)
                                {
                                    // The row's item id comes from its edit link's
                                    // CommandArgument.
                                    int itemId = int.Parse(lnkEdit.CommandArgument);
                                    if (itemId > 0)
                                    {
                                        foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
                                        {
                                            // The bulk-enabled fields are loaded once, from the
                                            // first selected item's surface, and reused for every
                                            // later row.
                                            if (af == null) af = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,enableBulkUpdate", si.surfaceId.ToString() + ",1,1", "sequence", "pal_", false);
                                            success = PerformBulkUpdate(si, af);
                                            break;
                                        }
                                    }

                                }
                            }
                            // A selected row that did not update stops this repeater's loop. This
                            // includes a row with no edit link or no matching item.
                            if (isSelected && !success) { break; }
                        }
                    }
                }
                pnlBulkUpdateResult.Visible = true;
                // The messages are checked in order: nothing selected, then success, then failure.
                if (!isSelected) lblBulkUpdateResult.Text = "No items have been selected.";
                else if (success)
                {
                    // Bulk fields are cleared only after a fully successful run.
                    ClearBulkUpdate(af);
                    lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
                }
                else lblBulkUpdateResult.Text = "Bulk update failed.";
                upBulkUpdate.Update();
                int startInt = 0;
                int.TryParse(txbPageNumber.Value, out startInt);
                int noR = int.Parse(ddSurfaceEntries.SelectedValue);
                BindSurfaceGrid(startInt, noR);
                BindSurfaceGridColumnFilters(true);
                TogglePanels("pnlSurfaceGrid");
                // The old backdrop and modal-open class are removed before reopening, so a second
                // backdrop does not stack over the page.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
            }
            else
            {
                TogglePanels("pnlSurfaceGrid");
                pnlBulkUpdateResult.Visible = true;
                lblBulkUpdateResult.Text = "No fields to update.";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens a grid row's item for editing. The row is the link's grandparent, so this depends on
    /// the markup nesting, and a cast failure goes to the catch. A non-numeric CommandArgument also
    /// throws there.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton a = (LinkButton)sender;
                RepeaterItem ri = (RepeaterItem)a.Parent.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    EditSurface(itemId, ri);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The dropdown id comes from the link id, so "lnkEdit2" becomes "ddlCompare2". Its selected
    /// value is the item id to edit.
    /// </summary>
    protected void lnkEditCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton a = (LinkButton)sender;
                string ctlDropDownCompare = a.ID.Replace("lnkEdit", "ddlCompare");
                if (pnlSurfaceView.FindControl(ctlDropDownCompare) != null)
                {
                    DropDownList ddl = (DropDownList)pnlSurfaceView.FindControl(ctlDropDownCompare);
                    int itemId = System.Convert.ToInt32(ddl.SelectedValue);
                    EditSurface(itemId);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Clones the item whose recId is in the link's CommandArgument. Ids of zero or less are
    /// ignored.
    /// </summary>
    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton a = (LinkButton)sender;
                RepeaterItem ri = (RepeaterItem)a.Parent.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    CloneSurface(itemId);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Uses the same id mapping as lnkEditCompare_Click, with "lnkClone" swapped for "ddlCompare",
    /// then clones the selected item.
    /// </summary>
    protected void lnkCloneCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton a = (LinkButton)sender;
                string ctlDropDownCompare = a.ID.Replace("lnkClone", "ddlCompare");
                if (pnlSurfaceView.FindControl(ctlDropDownCompare) != null)
                {
                    DropDownList ddl = (DropDownList)pnlSurfaceView.FindControl(ctlDropDownCompare);
                    int itemId = System.Convert.ToInt32(ddl.SelectedValue);
                    CloneSurface(itemId);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The item id is stored in session before ReloadControl is called on the userLink control. The
    /// modal id includes the surface name, so each surface on a page opens its own modal.
    /// </summary>
    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton a = (LinkButton)sender;
                RepeaterItem ri = (RepeaterItem)a.Parent.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    Session["userLinkItemId"] = itemId;
                    IControlBase userLink = (IControlBase)this.FindControl("userLink");
                    userLink.ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// This works like lnkUserLink_Click, but here the RepeaterItem is the link's direct parent,
    /// matching the child markup.
    /// </summary>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton a = (LinkButton)sender;
                RepeaterItem ri = (RepeaterItem)a.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    Session["userLinkItemId"] = itemId;
                    IControlBase userLink = (IControlBase)this.FindControl("userLink");
                    userLink.ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Switches from the read-only view to the form for the item in the link's CommandArgument.
    /// </summary>
    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton a = (LinkButton)sender;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
                    {
                        SurfaceAppItem = si;
                        SurfaceAppItemId = si.recId;
                        // Clearing the tab means Page_Load's postback tab restore is skipped until
                        // a tab is chosen again.
                        ActiveTabPanel = string.Empty;
                        PopulateSurfaceForm(si,false);
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");

                        if (SurfaceApp.isWizzard)
                        {
                            //to nullify pressing the wrong button when pressed from grid e.g. clicked next from form then clicks edit from grid
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                        }
                        TogglePanels("pnlSurfaceForm");

                        // Modal surfaces show the form in the dialog named after the surface.
                        if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                    }
                }
            }
            // The UpdatePanel is refreshed even when no item matched.
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
