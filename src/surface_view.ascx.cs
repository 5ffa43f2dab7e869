/*
 * Code-behind for a user control that shows a saved surface item in read-only view mode and fills
 * any child grids nested inside it. ReloadControl renders the item through the custom or the
 * standard view, depending on whether the app surface is published, and then switches to the view
 * panel. BindChildGrid finds parent-child fields on the current app surface that point at a given
 * surface and loads their rows through stored procedures. It binds those rows to repeaters, zeroes
 * the shared aggregate dictionaries through SetAggregates before each bind, and may swap in a
 * compare panel, open the first row for editing or render a single-item form. SetActiveTabForChild
 * climbs two field levels to record which tab holds that child. Each private method logs any
 * exception and redirects to /error.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.Expressions;
using Telerik.Web.UI;

public partial class controls_surface_surface_view : controls_surface_surface
{
    #region global variables and properties

    /// <summary>
    /// ASP.NET assigns each of these protected control fields from the markup control whose ID
    /// matches the field name.
    /// </summary>
    protected Label lblPanelHeading;
    protected Label lblSurfaceName;
    protected LinkButton btnNew;
    protected LinkButton btnEdit;
    protected LinkButton lnkCompareView;
    protected LinkButton lnkGridView;
    protected LinkButton lnkRefresh;
    protected LinkButton lnkBack;
    //protected Surface controls
    protected UpdatePanel upHeading;
    protected Panel pnlSurfaceCompare;
    protected Button btnCancelView;
    protected Panel pnlSurfaceView;
    protected UpdatePanel upSurface;
    protected controls_module_userLink userLink;
    //Protected Attachment Controls
    protected RadAsyncUpload radUpload;
    protected RadProgressManager radProgress;
    protected Panel pnlFiles;
    protected HiddenField hfFieldNameFile;
    protected Button btnCloseFileModal;
    protected UpdatePanel upAddFile;
    protected controls_admin_attachments files;
    //protected Notes controls
    protected controls_module_surfacenotes notes;
    protected RadEditor radNewNote;
    protected RadAsyncUpload radUploadNotes;
    protected RadProgressManager radProgressNotes;
    protected Label lblNoteTypeCustom;
    protected DropDownList ddNoteCustom;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divNoteCustom;
    protected Panel pnlNotes;
    protected HiddenField hfFieldNameNote;
    protected Button btnCancelNote;
    protected Button btnSaveNote;
    protected UpdatePanel upAddNote;
    protected controls_admin_imageUpload imageUpload;
    protected ValidationSummary sumBulkUpdate;
    protected Label lblBulkUpdateResult;
    protected Panel pnlBulkUpdateResult;
    protected Panel pnlBulkUpdate;
    protected UpdatePanel upBulkUpdate;
    protected Button btnSaveBulkUpdate;
    protected Label lblModCleanTitle;
    protected Literal litModCleanBody;

    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";


    /// <summary>
    /// Casts the request's profile to DefaultProfile, so a differently typed configured profile
    /// makes this getter throw.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    #endregion


    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        #region
        oUser u = handler.ReturnUser();
        // A persisting reload leaves the current display as it is, and nothing is repopulated.
        if (!isPersisting)
        {
            // Only saved items (recId above zero) are rendered; an item with recId 0 leaves the
            // panels untouched.
            if (item.recId > 0)
            {
                // Published app surfaces render through the custom layout, and unpublished ones
                // through the standard field view.
                if (base.SurfaceApp.isPublished)
                {
                    PopulateSurfaceViewCustom(item, false);
                }
                else
                {
                    PopulateSurfaceView(item, false);
                }
                // Runs after populating, so the panel made visible already holds the item's
                // content.
                TogglePanels("pnlSurfaceView");
            }
        }
        #endregion
    }

    /// <summary>
    /// View mode has nothing to save, so this override does no work.
    /// </summary>
    public override void SaveControl(bool finish, bool draft, bool closing)
    {
    }

    /// <summary>
    /// Zeroes the running totals and averages for every field that has an aggregate defined on the
    /// surface, then sums the given table into them. This happens only when one of the surface's
    /// grid-options records has showAggregate set, and it runs once for each such record.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        #region
        try
        {
            // Reads the dictionaries from the SurfaceGridTotals and SurfaceGridAverages properties
            // and assigns them back after the loop, so the zeroed entries go through the setters.
            Dictionary<string, decimal> allTotals = SurfaceGridTotals;
            Dictionary<string, decimal> avgTotals = SurfaceGridAverages;
            foreach (oSurfaceGridOptions o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false))
            {
                if (o.showAggregate)
                {
                    //Aggregate
                    foreach (oSurfaceGridAggregate a in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false))
                    {
                        foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", a.surfaceFieldId.ToString(), "", "pal_", false))
                        {
                            // Removing first and then adding sets the key to 0 whether or not it
                            // existed. Add alone would throw on a field already present, for
                            // example from an earlier bind or a second options record.
                            if (allTotals.ContainsKey(sf.surfaceFieldName)) allTotals.Remove(sf.surfaceFieldName);
                            allTotals.Add(sf.surfaceFieldName, 0);

                            if (avgTotals.ContainsKey(sf.surfaceFieldName)) avgTotals.Remove(sf.surfaceFieldName);
                            avgTotals.Add(sf.surfaceFieldName, 0);
                        }
                    }
                }
            }
            SurfaceGridTotals = allTotals;
            SurfaceGridAverages = avgTotals;

            // sumDataTable runs only after every aggregated field starts at 0, so an old total
            // such as 50 cannot carry into this bind.
            sumDataTable(surfaceData);
        }
        catch (Exception ex)
        {
            // Logs the failure with the method name and the session user, then redirects with
            // endResponse false, so the request is not aborted at this point.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        #endregion
    }

    /// <summary>
    /// Binds the child field on the current app surface whose relationalSurface equals the name of
    /// the surface with recId surfaceId. For each matching field it loads rows, fills the grid,
    /// compare and form panels it finds, and refreshes one update panel.
    /// </summary>
    private void BindChildGrid(int surfaceId)
    {
        #region
        try
        {
            //we know we only have one, so grab it.
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                //we are looking for grid fields and templates, they are both type 11
                ArrayList childFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + (int)States.FieldType.ParentChild, "sequence", "pal_", false);
                // Child fields come from SurfaceApp, not from surfaceId. surfaceId only decides
                // which child fields are handled, by matching their relationalSurface to that
                // surface's name.
                foreach (oSurfaceField childField in childFields)
                {
                    // up is reset for each child field. The parent field's update panel sets it,
                    // and a date field's panel found later can replace it.
                    UpdatePanel up = null;
                    foreach (oSurfaceField parentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", childField.parentId.ToString(), "", "pal_", false))
                    {
                        //do we have a relational for that field, otherwise, skip it
                        if (childField.relationalSurface == surface.name)
                        {
                            // Controls are found by IDs built from names. For app recId 7 and
                            // field Tasks these are divvTasks, pnlSurfaceGrid_v7_Tasks,
                            // pnlSurfaceCompare_v7_Tasks and pnlSurfaceForm_v7_Tasks; any that are
                            // missing stay null.
                            HtmlGenericControl divField = null;
                            Panel viewGridField = null;
                            Panel viewCompareField = null;
                            Panel viewFormField = null;
                            if (pnlSurfaceView.FindControl("divv" + childField.surfaceFieldName) != null) divField = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + childField.surfaceFieldName);
                            if (pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + childField.surfaceFieldName) != null) viewGridField = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + childField.surfaceFieldName);
                            if (pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId + "_" + childField.surfaceFieldName) != null) viewCompareField = (Panel)pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId + "_" + childField.surfaceFieldName);
                            if (pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId + "_" + childField.surfaceFieldName) != null) viewFormField = (Panel)pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId + "_" + childField.surfaceFieldName);
                            // The update panel is keyed on the parent field's name, not the
                            // child's.
                            if (pnlSurfaceView.FindControl("upv" + parentField.surfaceFieldName) != null) up = (UpdatePanel)pnlSurfaceView.FindControl("upv" + parentField.surfaceFieldName);

                            // Without its wrapper div the field is skipped entirely, and its
                            // update panel is not refreshed either.
                            if (divField != null)
                            {
                                DataTable surfaceData = new DataTable();
                                int childSurfaceId = 0;
                                oSurface childSurface = new oSurface();
                                // The child surface is looked up by name, and only the first match
                                // is used.
                                foreach (oSurface a in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", childField.relationalSurface, "", "pal_", false))
                                {
                                    childSurfaceId = a.recId;
                                    childSurface = a;
                                    break;
                                }

                                // childSurfaceId stays 0 when no surface has that name, and then
                                // nothing is bound.
                                if (childSurfaceId > 0)
                                {
                                    int itemLimit = 0;
                                    // relationalValues serves as the row limit, and a non-numeric
                                    // value leaves itemLimit at 0. The same text equal to "1"
                                    // later selects the single-item form.
                                    int.TryParse(childField.relationalValues, out itemLimit);

                                    // Controlled fields call sp_GetChildSurfaceDataSummarized, and
                                    // other fields call sp_GetChildSurfaceData, each with the
                                    // child surface id, the parent item id and the row limit.
                                    if (childField.isControlled)
                                    {
                                        List<oDynamicParam> paramList1 = new List<oDynamicParam>();
                                        paramList1.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = childSurfaceId });
                                        paramList1.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = SurfaceAppItemId });
                                        paramList1.Add(new oDynamicParam() { paramDisplayName = "RowLimit", paramObject = itemLimit });
                                        surfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", paramList1, "pal_", false);
                                    }
                                    else
                                    {
                                        List<oDynamicParam> paramList2 = new List<oDynamicParam>();
                                        paramList2.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = childSurfaceId });
                                        paramList2.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = SurfaceAppItemId });
                                        paramList2.Add(new oDynamicParam() { paramDisplayName = "RowLimit", paramObject = itemLimit });
                                        surfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList2, "pal_", false);
                                        //we want to default to the first row of the reference table.
                                        if (surfaceData.Rows.Count == 0 && childField.defaultToCurrent)
                                        {
                                            // Fallback for defaultToCurrent when the parent item
                                            // has no child rows: it queries again with the
                                            // surfaceId surface, ParentSurfaceItemId 0 and no
                                            // RowLimit parameter.
                                            int userId = 0;
                                            if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
                                            List<oDynamicParam> paramList3 = new List<oDynamicParam>();
                                            paramList3.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = surface.recId });
                                            paramList3.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = 0 });
                                            surfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList3, "pal_", false);
                                        }
                                    }

                                    // Grid binding, comparison and row editing apply only when the
                                    // grid panel exists.
                                    if (viewGridField != null)
                                    {
                                        Repeater childRepeater = null;
                                        // Every Repeater placed directly in the grid panel is
                                        // bound. childRepeater keeps the last one found, and the
                                        // aggregates are zeroed again before each bind.
                                        foreach (Control c in viewGridField.Controls)
                                        {
                                            if (c.GetType() == typeof(Repeater))
                                            {
                                                childRepeater = (Repeater)c;
                                                SetAggregates(surfaceData, surface.recId);
                                                childRepeater.DataSource = surfaceData;
                                                childRepeater.DataBind();
                                            }
                                        }

                                        // A comparable field swaps the grid for the compare panel,
                                        // after its dropdowns are filled from the child surface.
                                        if (childField.isComparable && viewCompareField != null)
                                        {
                                            BindCompareDropdowns(childSurface, childField.surfaceFieldName);
                                            viewCompareField.Visible = true;
                                            viewGridField.Visible = false;
                                        }
                                        else
                                        {
                                            // Opening the first row for editing needs a repeater
                                            // with items, at least one data row, an itemId column,
                                            // and a field that is neither read-only nor
                                            // controlled.
                                            if (childRepeater != null && childRepeater.Items.Count > 0 && surfaceData.Rows.Count > 0 && surfaceData.Columns["itemId"] != null && !childField.isReadOnly && !childField.isControlled)
                                            {
                                                // Only the first grid-options record of the child
                                                // surface is checked, because of the break. In
                                                // single-row edit mode, an itemId of 42 in data row
                                                // 0 is passed along with repeater item 0.
                                                foreach (oSurfaceGridOptions so in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_", false))
                                                {
                                                    if (so.allowEdit && so.surfaceGridEditTypeId == (int)States.GridEditType.SingleRow)
                                                    {
                                                        int childItemId = int.Parse(surfaceData.Rows[0]["itemId"].ToString());
                                                        RepeaterItem ri = childRepeater.Items[0];
                                                        EditChild(childItemId, ri, false);
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // A relationalValues of exactly "1" means a single child item,
                                    // shown as a form. The form panel becomes visible even when no
                                    // rows came back.
                                    if (childField.relationalValues == "1" && viewFormField != null)
                                    {
                                        viewFormField.Visible = true;
                                        //load up first/only data item
                                        if (surfaceData.Rows.Count > 0)
                                        {
                                            // Field<int> throws when the itemID value is DBNull,
                                            // so each returned row is expected to carry an item
                                            // id.
                                            int itemId = surfaceData.Rows[0].Field<int>("itemID");
                                            oSurfaceItem si = new oSurfaceItem();
                                            // If several items match, the last one wins; if none
                                            // match, si stays a new empty oSurfaceItem.
                                            foreach (oSurfaceItem x in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
                                            {
                                                si = x;
                                            }
                                            PopulateSurfaceView(si, true);
                                            // A date field of the surface may have its own update
                                            // panel, named upv plus surfaceId plus the field name.
                                            // The last one found replaces the parent field's panel
                                            // as the one refreshed.
                                            foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surface.recId.ToString() + "," + (int)States.FieldType.Date, "", "pal_", false))
                                            {
                                                if (pnlSurfaceView.FindControl("upv" + surfaceId + f.surfaceFieldName) != null)
                                                    up = (UpdatePanel)pnlSurfaceView.FindControl("upv" + surfaceId + f.surfaceFieldName);
                                            }
                                        }
                                    }

                                    // Refreshes the chosen update panel so the newly bound content
                                    // is sent back on a partial postback.
                                    if (up != null)
                                        up.Update();
                                }
                            }
                            // The match does not depend on parentField, so the first parent record
                            // is enough and any later ones are skipped.
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        #endregion
    }

    /// <summary>
    /// Records the tab that holds the child field pointing at the surface with recId surfaceId. It
    /// follows that field to its parent and then to the parent's parent, and stores the ClientID of
    /// that grandparent's tab element in ActiveTabPanel. Only the first matching child, parent and
    /// grandparent are used. When no tab element is found, ActiveTabPanel keeps its previous value.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        #region
        try
        {
            foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                //we are looking for grid fields and templates, they are both type 11
                ArrayList childFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + (int)States.FieldType.ParentChild, "sequence", "pal_", false);
                foreach (oSurfaceField childField in childFields)
                {
                    if (childField.relationalSurface == s.name)
                    {
                        foreach (oSurfaceField parentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", childField.parentId.ToString(), "", "pal_", false))
                        {
                            foreach (oSurfaceField parentOfParent in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", parentField.parentId.ToString(), "", "pal_", false))
                            {
                                // The tab element ID is li_v plus the grandparent field's name, so
                                // a field named Details gives li_vDetails. The ClientID stored is
                                // the ID as rendered in the page.
                                HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceView.FindControl("li_v" + parentOfParent.surfaceFieldName);
                                if (li != null)
                                    ActiveTabPanel = li.ClientID;
                                break;
                            }
                            break;
                        }
                        // Stops after the first child field that points at this surface, even when
                        // no tab was found for it.
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        #endregion
    }
}
