/*
 * Handles the postbacks that open, view, edit, clone, remove, save and cancel child surface
 * records, and the note and attachment buttons of a surface form. To open a child, the handlers
 * load its oSurface definition and generate the .ascx with BuildControl if the file is missing.
 * They then load it as an ISurfaceBase, pass it the parent ids and the item, and hide its own
 * field modal. Next they put it in the containing control's placeholder, call ReloadControl,
 * refresh the UpdatePanel and register a script that shows the modal. Edit and clone go through
 * EditChild, which picks user-control, row or grid editing from the child surface's grid options.
 * ChildAppItem, ChildIsView, ChildIsNew and ChildIsClone record which child is open and in which
 * mode. Attachment fields are rendered as HTML link lists with an inline icon per file.
 */
using System;
using framework_business;
using System.Collections;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// The child surface id sits in the button ID between a prefix and the first underscore after
    /// it. For example, "btnNewChild_Compare42_3" becomes "42_3" and then "42". A new child needs a
    /// parent item, so an unsaved parent is saved first.
    /// </summary>
    protected void btnNewChild_Click(object sender, EventArgs e)
    {
        try {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceId = 0;
                LinkButton lb = ((LinkButton)sender);
                string strItemId = "";
                // The longer prefixes are tested first because both of them also contain
                // "btnNewChild_". Stripping only that part from "btnNewChild_Compare42_3" would
                // leave "Compare42", which does not parse.
                if (lb.ID.Contains("btnNewChild_Compare")) 
                    strItemId = lb.ID.Replace("btnNewChild_Compare", "");
                else if (lb.ID.Contains("btnNewChild_Form"))
                    strItemId = lb.ID.Replace("btnNewChild_Form", "");
                else
                    strItemId = lb.ID.Replace("btnNewChild_", "");
                // Keeps the text before the first underscore. If there is no underscore, IndexOf
                // returns -1 and Remove throws, which the catch below turns into a redirect to
                // /error.
                strItemId = strItemId.Remove(strItemId.IndexOf("_"));  

                // A failed parse leaves surfaceId at 0, so the block below is skipped and nothing
                // opens.
                Int32.TryParse(strItemId, out surfaceId);
                if (SurfaceAppItemId == 0)
                {
                    // When PerformSave reports failure, the handler returns before any child
                    // control is built, so a child is never opened against a parent that failed to
                    // save.
                    if (PerformSave(false, false) == false) { return; }
                } 
                if (surfaceId > 0)
                {
                    ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false);
                    foreach (oSurface surface in arrObj)
                    {
                        // The new item is never loaded from storage. Only surfaceId is set, and
                        // whatever recId it holds is handed on as SurfaceAppItemId.
                        oSurfaceItem item = new oSurfaceItem();
                        item.surfaceId = surfaceId; 
                        // Generated controls are built on first use. The file is looked up under
                        // surfacePath by the surface name, so the name must match the file
                        // BuildControl writes.
                        if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                        {
                            BuildControl(surface);
                        }
                        ISurfaceBase childApp = (ISurfaceBase) LoadControl(surfacePath + surface.name + ".ascx");
                        // No record id exists yet, so a literal 0 is appended. For a surface named
                        // "orders" the ID becomes "orders0", while view and edit use the record id
                        // instead.
                        childApp.ID = surface.name + 0;
                        childApp.SurfaceApp = surface;
                        childApp.ParentSurfaceItemId = SurfaceAppItemId;
                        childApp.ParentSurfaceId = SurfaceApp.recId;
                        childApp.SurfaceAppItem = item;
                        childApp.SurfaceAppItemId = item.recId;
                        //turn off modals
                        childApp.IsChildSurface = true;
                        // FindControl returns null when the generated control has no such panel,
                        // hence the check before hiding it.
                        Panel pnlModal = (Panel)childApp.FindControl("pnlSurfaceFieldModal");
                        if (pnlModal != null) pnlModal.Visible = false;
                       
                        String extSub = String.Empty;
                        // When this surface is itself a child, the second-level targets with the
                        // "Sub" suffix are used. For example, "plcChildApp" becomes
                        // "plcChildAppSub" and the modal becomes "#modChildAppSub", so a
                        // grandchild does not replace its parent's modal content.
                        if (IsChildSurface) { extSub = "Sub"; childApp.IsSubChildSurface = true; }
                        // These are looked up on Parent, so they must live in the containing
                        // control. Only the placeholder is null-checked, so the label and
                        // UpdatePanel must exist wherever it does.
                        PlaceHolder plcChildApp = (PlaceHolder)Parent.FindControl("plcChildApp" + extSub);
                        Label lblChildAppTitle = (Label)Parent.FindControl("lblChildAppTitle" + extSub);
                        UpdatePanel upChildApp = (UpdatePanel)Parent.FindControl("upChildApp" + extSub);
                        if (plcChildApp != null) { 
                            // Clearing first keeps at most one child surface in the placeholder.
                            plcChildApp.Controls.Clear(); 
                            plcChildApp.Controls.Add(childApp); 
                            lblChildAppTitle.Text = surface.surface; 
                            ChildAppItem = item;
                            // New mode: editable and new. ReloadControl receives the same two
                            // flags that are stored here.
                            ChildIsView = false;
                            ChildIsNew = true;
                            childApp.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew);
                            // The UpdatePanel refresh sends the newly placed child back in the
                            // partial postback.
                            upChildApp.Update();
                        }

                        // The modal script is registered even when the placeholder was not found.
                        // ScriptManager keeps only one script per type and key, so looping over
                        // several surfaces still adds it once.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + extSub + "').modal();", true);
                    }

                }
            }
        } catch(Exception ex) {
            // Passing false to Redirect lets the request finish instead of aborting the thread, so
            // code after the catch still runs.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// CommandArgument carries the child item's recId. int.Parse throws on a non-numeric value, and
    /// the catch handles it. The item is loaded first, then its surface definition, and the child
    /// opens read-only.
    /// </summary>
    protected void lnkViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                
                if (itemId > 0)
                {
                    ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false);
                    foreach (oSurfaceItem item in arrObj)
                    {
                        ArrayList arrChildApp = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_", false);
                        foreach (oSurface surface in arrChildApp)
                        {
                            if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                            {
                                BuildControl(surface);
                            }
                            ISurfaceBase childApp = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                            // Appending the record id gives each child control a distinct ID, for
                            // example "orders" plus 17 gives "orders17".
                            childApp.ID = surface.name + item.recId;
                            childApp.SurfaceApp = surface;
                            childApp.ParentSurfaceItemId = SurfaceAppItemId;
                            childApp.ParentSurfaceId = SurfaceApp.recId;
                            childApp.SurfaceAppItem = item;
                            childApp.SurfaceAppItemId = item.recId;
                            //turn off modals
                            childApp.IsChildSurface = true;
                            Panel pnlModal = (Panel)childApp.FindControl("pnlSurfaceFieldModal");
                            if (pnlModal != null) pnlModal.Visible = false;

                            String extSub = String.Empty;
                            if (IsChildSurface) { extSub = "Sub"; childApp.IsSubChildSurface = true; }
                            PlaceHolder plcChildApp = (PlaceHolder)Parent.FindControl("plcChildApp" + extSub);
                            Label lblChildAppTitle = (Label)Parent.FindControl("lblChildAppTitle" + extSub);
                            UpdatePanel upChildApp = (UpdatePanel)Parent.FindControl("upChildApp" + extSub);

                            if (plcChildApp != null)
                            {
                                plcChildApp.Controls.Clear();
                                plcChildApp.Controls.Add(childApp);
                                lblChildAppTitle.Text = surface.surface;
                                ChildAppItem = item;
                                // View mode: read-only and not new.
                                ChildIsView = true;
                                ChildIsNew = false;
                                childApp.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew);
                                upChildApp.Update();
                            }
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + extSub + "').modal();", true);
                        }
                    }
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
    /// The dropdown ID comes from the link ID, for example "lnkEdit5" becomes "ddlCompare5". The
    /// selected value is taken as an item recId. No repeater row is passed, so only user-control
    /// editing takes effect in EditChild.
    /// </summary>
    protected void lnkEditCompareChild_Click(Object sender, EventArgs e)
    {
        LinkButton lnkBtn = ((LinkButton)sender);
        String ddlCompareId = lnkBtn.ID.Replace("lnkEdit", "ddlCompare");
        if (pnlSurfaceView.FindControl(ddlCompareId) != null)
        {
            DropDownList ddlCompare = (DropDownList)pnlSurfaceView.FindControl(ddlCompareId);
            Int32 selectedCompareId = Convert.ToInt32(ddlCompare.SelectedValue);

            EditChild(selectedCompareId, null);
        }
    }
    /// <summary>
    /// Opens the chosen row's child item for editing. The link is expected two levels below its
    /// RepeaterItem, and a different layout makes the cast throw, which is then caught.
    /// </summary>
    protected void lnkEditChild_Click(object sender, EventArgs e)
    {
        //edit
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    RepeaterItem rptItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                    EditChild(itemId, rptItem);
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
    /// Each grid options record of the child surface is handled in turn by its edit type. With a
    /// null rptItem, the row and grid cases do nothing. isClone leaves the item as the existing
    /// record; it is only passed on as a flag to the child and to ChildIsClone.
    /// </summary>
    protected void EditChild(int itemId, RepeaterItem rptItem = null, bool isClone = false)
    {
        ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false);
        foreach (oSurfaceItem item in arrObj)
        {
            ArrayList arrGridOptions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", item.surfaceId.ToString(), "", "pal_", false);
            foreach (oSurfaceGridOptions go in arrGridOptions)
            {
                // Enum.ToObject accepts numbers with no named member without throwing. Such values
                // reach the default branch and nothing is shown.
                pNums.SurfaceGridEditType editType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), go.surfaceGridEditTypeId);
                switch (editType)
                {
                    case pNums.SurfaceGridEditType.UserControl:
                        //load child page web user control
                        ArrayList arrChildApp = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_", false);
                        foreach (oSurface surface in arrChildApp)
                        {
                            if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                            {
                                BuildControl(surface);
                            }
                            ISurfaceBase childApp = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                            childApp.ID = surface.name + item.recId;
                            childApp.SurfaceApp = surface;
                            childApp.ParentSurfaceItemId = SurfaceAppItemId;
                            childApp.ParentSurfaceId = SurfaceApp.recId;
                            childApp.SurfaceAppItem = item;
                            childApp.SurfaceAppItemId = item.recId;
                            // IsClone is set before ReloadControl so the child already knows it is
                            // a clone when it loads the item.
                            childApp.IsClone = isClone;
                            //turn off modals
                            childApp.IsChildSurface = true;
                            Panel pnlModal = (Panel)childApp.FindControl("pnlSurfaceFieldModal");
                            if (pnlModal != null) pnlModal.Visible = false;

                            String extSub = String.Empty;
                            if (IsChildSurface) { extSub = "Sub"; childApp.IsSubChildSurface = true; }
                            PlaceHolder plcChildApp = (PlaceHolder)Parent.FindControl("plcChildApp" + extSub);
                            Label lblChildAppTitle = (Label)Parent.FindControl("lblChildAppTitle" + extSub);
                            UpdatePanel upChildApp = (UpdatePanel)Parent.FindControl("upChildApp" + extSub);

                            if (plcChildApp != null)
                            {
                                plcChildApp.Controls.Clear();
                                plcChildApp.Controls.Add(childApp);
                                lblChildAppTitle.Text = surface.surface;
                                ChildAppItem = item;
                                ChildIsView = false;
                                // Edit mode: editable and not new. The clone flag is stored
                                // alongside so later postbacks see it.
                                ChildIsNew = false;
                                ChildIsClone = isClone;
                                childApp.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew);
                                upChildApp.Update();
                            }

                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + extSub + "').modal();", true);
                        }
                        break;
                    case pNums.SurfaceGridEditType.GridRow:
                        //display edit - row
                        if (rptItem != null)
                        {
                            // Switches only this repeater row to its inline edit inputs.
                            ToggleRowEdit(itemId, item, true, rptItem);
                        }
                        break;
                    case pNums.SurfaceGridEditType.GridEdit:
                        //display edit - grid
                        if (rptItem != null)
                        {
                            // The row's parent is the Repeater itself. The whole grid goes into
                            // edit mode for the item and its surface.
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, item.surfaceId);
                        }
                        break;
                    default: break;
                }
            }
        }
    }
    /// <summary>
    /// Same as lnkEditCompareChild, but "lnkClone5" becomes "ddlCompare5" and EditChild is called
    /// with isClone true.
    /// </summary>
    protected void lnkCloneCompareChild_Click(Object sender, EventArgs e)
    {
        LinkButton lnkBtn = ((LinkButton)sender);
        String ddlCompareId = lnkBtn.ID.Replace("lnkClone", "ddlCompare");
        if (pnlSurfaceView.FindControl(ddlCompareId) != null)
        {
            DropDownList ddlCompare = (DropDownList)pnlSurfaceView.FindControl(ddlCompareId);
            Int32 selectedCompareId = Convert.ToInt32(ddlCompare.SelectedValue);

            EditChild(selectedCompareId, null, true);
        }
    }
    protected void lnkCloneChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    // Here the link's direct Parent is cast to RepeaterItem, so the clone link
                    // must sit directly in the row template. A deeper placement throws and is
                    // caught below.
                    RepeaterItem rptItem = (RepeaterItem)((LinkButton)sender).Parent;
                    EditChild(itemId, rptItem, true);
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
    /// Marks the item as deleted and updates it; nothing is removed from storage. The grid is
    /// rebound and the message shown only when the update reports success. An unknown id yields an
    /// empty list and no change.
    /// </summary>
    protected void lnkRemoveChild_Click(object sender, EventArgs e)
    {
        try {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false);
                foreach (oSurfaceItem item in arrObj)
                {
                    item.isDeleted = true;
                    // Rebinding uses the deleted item's surfaceId, so only that child grid is
                    // refreshed.
                    if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
                    {
                        BindChildGrid(item.surfaceId);
                        pnlResult.Visible = true;
                        lblResult.Text = "the selected item was deleted successfully.";
                    }
                }
            }
        } catch(Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves an inline edit. In grid-edit mode the whole repeater is saved at once; otherwise the
    /// single row is saved. If no item matches, item stays a fresh oSurfaceItem and its surfaceId
    /// is used for the grid options lookup.
    /// </summary>
    protected void lnkSaveRowChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lb = (LinkButton)sender;
                RepeaterItem rptItem = (RepeaterItem)lb.Parent.Parent;

                oSurfaceItem item = new oSurfaceItem();
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (itemId > 0)
                {
                    ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false);
                    foreach (oSurfaceItem i in arrObj)
                    {
                        // Only the first matching record is used.
                        item = i;
                        break;
                    }

                    ArrayList arrGridOptions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", item.surfaceId.ToString(), "", "pal_", false);
                    foreach (oSurfaceGridOptions go in arrGridOptions)
                    {
                        if (go.surfaceGridEditTypeId == (Int32)pNums.SurfaceGridEditType.GridEdit)
                        {
                            // Grid mode saves every row of the repeater that holds this row, under
                            // the current parent item id.
                            SaveSurfaceGrid((Repeater)rptItem.Parent, item.surfaceId, SurfaceAppItemId);
                        }
                        else
                        {
                            ArrayList surfaceData = new ArrayList();
                            // SaveSurfaceRow fills the item from the row's inputs and collects
                            // field data rows in surfaceData.
                            SaveSurfaceRow(ref item, ref surfaceData, rptItem);
                            // Field data is written only after the item update succeeds, and the
                            // row then returns to display mode. If the update fails, the row stays
                            // in edit mode.
                            if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
                            {
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);
                                ToggleRowEdit(item.recId, item, false, rptItem);
                            }
                        }
                        // The grid is rebound after either path, once per grid options record, so
                        // the shown rows reflect what was stored.
                        BindChildGrid(item.surfaceId);
                    }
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
    /// Discards an inline edit. Grid mode rebinds the whole grid from storage, and row mode
    /// switches just this row back to display.
    /// </summary>
    protected void lnkCancelChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                oSurfaceItem item = new oSurfaceItem();
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false);
                    foreach (oSurfaceItem i in arrObj)
                    {
                        item = i;
                        break;
                    }

                    ArrayList arrGridOptions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", item.surfaceId.ToString(), "", "pal_", false);
                    foreach (oSurfaceGridOptions go in arrGridOptions)
                    {
                        if (go.surfaceGridEditTypeId == (Int32)pNums.SurfaceGridEditType.GridEdit)
                        {
                            BindChildGrid(item.surfaceId);
                        }
                        else
                        {
                            LinkButton lb = (LinkButton)sender;
                            // As in the clone handler, the link's direct Parent is cast to
                            // RepeaterItem, unlike the save handler, which goes up two levels.
                            RepeaterItem rptItem = (RepeaterItem)lb.Parent;

                            // The toggle is skipped when the loaded item has no positive record
                            // id.
                            if (item.recId > 0) { ToggleRowEdit(item.recId, item, false, rptItem); }
                        }
                    }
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
    /// The note link ID is "lnkNote_" followed by the field id, for example "lnkNote_12" gives 12.
    /// CommandArgument holds the item id. Without an item id, the current SurfaceAppItemId is used.
    /// </summary>
    protected void btnNotes_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            oSurfaceFieldData nfd = new oSurfaceFieldData();

            Int32 surfaceItemId = 0;
            Int32 nestedSurfaceFieldId = 0;
            String nestedSurfaceLink = "lnkNote_";
            if (sender.GetType() == typeof(LinkButton))
            {
               Int32.TryParse(((LinkButton)sender).CommandArgument, out surfaceItemId);
               // Substring takes everything after the first eight characters whether or not the ID
               // starts with the prefix. A non-numeric remainder leaves the field id at 0.
               Int32.TryParse(((LinkButton)sender).ID.Substring(nestedSurfaceLink.Length), out nestedSurfaceFieldId);
            }

            if (surfaceItemId == 0)
            {
                if (SurfaceAppItemId > 0) surfaceItemId = SurfaceAppItemId;
            }
            // The record here is new and unsaved. It only carries field, item and surface ids to
            // the notes control as the context to load.
            if (nfd.surfaceFieldID == 0)
            {
                nfd.surfaceFieldID = nestedSurfaceFieldId;
                nfd.surfaceItemId = surfaceItemId;
                nfd.surfaceId = SurfaceApp.recId;
            }

            // Notes open only for an existing item. With no item id from the link or the form,
            // nothing is shown.
            if (surfaceItemId > 0)
            {
                // Declared dynamic, so the ReloadControl(nfd) call is bound at run time. A control
                // without a matching method throws RuntimeBinderException.
                dynamic nt = FindControl("notes");
                if(nt != null)
                {
                    nt.ReloadControl(nfd);
                    // The modal ID includes the surface name, for example "#modNotesorders", so
                    // each surface on the page opens its own notes modal.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNotesModal", "$('#modNotes" + SurfaceApp.name +  "').modal();", true);
                }
            }
        }
    }
    /// <summary>
    /// Passes the attachment context through Session, setting the module, the item id and the full
    /// link ID as field name before reloading the files control. An item id from CommandArgument
    /// takes precedence over SurfaceAppItemId.
    /// </summary>
    protected void btnAttachments_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            Int32 surfaceItemId = 0;
            string fieldNameFile = string.Empty;
            if (sender.GetType() == typeof(LinkButton))
            {
                Int32.TryParse(((LinkButton)sender).CommandArgument, out surfaceItemId);
                fieldNameFile = ((LinkButton)sender).ID;
            }

            if (surfaceItemId == 0)
            {
                if (SurfaceAppItemId > 0) surfaceItemId = SurfaceAppItemId;
            }
            if (surfaceItemId > 0)
            {
                Session["moduleId"] = (Int32)pNums.Module.SurfaceApp;
                Session["entityId"] = surfaceItemId;
                Session["fieldNameFile"] = fieldNameFile;
                IControlBase at = (IControlBase)FindControl("files");
                at.ReloadControl();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalFiles", "$('#modFiles" + SurfaceApp.name + "').modal();", true);
            }
        }
    }
    /// <summary>
    /// Fills each active Notes field of this surface in sequence order. The criteria are parallel
    /// comma lists, so "surfaceId,isActive,surfaceFieldTypeId" pairs with values such as
    /// "7,1,&lt;type&gt;". Edit mode targets the "fNotes" panel and view mode the "vNotes" panel.
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView)
    {
        try
        {
            ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + (Int32)pNums.SurfaceFieldType.Notes, "sequence", "pal_", false);
            foreach (oSurfaceField sf in arrObj)
            {
                if (!isView)
                {
                    HtmlGenericControl pnlSurfaceFieldNotes = ((HtmlGenericControl)pnlSurfaceForm.FindControl(sf.surfaceFieldName + "fNotes"));
                    if (pnlSurfaceFieldNotes != null) 
                        BindNotes(itemId, pnlSurfaceFieldNotes);
                }
                else
                {
                    HtmlGenericControl pnlSurfaceFieldNotes = ((HtmlGenericControl)pnlSurfaceForm.FindControl(sf.surfaceFieldName + "vNotes"));
                    if (pnlSurfaceFieldNotes != null) 
                        BindNotes(itemId, pnlSurfaceFieldNotes);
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
    /// Same lookup for Attachment fields, using the "fAttachments" or "vAttachments" panels. The
    /// field name is passed so each field lists only its own attachments.
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView)
    {
        try
        {
            ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + (Int32)pNums.SurfaceFieldType.Attachment, "sequence", "pal_", false);
            foreach (oSurfaceField sf in arrObj)
            {
                if (!isView)
                {
                    HtmlGenericControl pnlSurfaceFieldAtt = ((HtmlGenericControl)pnlSurfaceForm.FindControl(sf.surfaceFieldName + "fAttachments"));
                    if (pnlSurfaceFieldAtt != null) 
                        BindAttachments(itemId, pnlSurfaceFieldAtt, sf.surfaceFieldName);
                }
                else
                {
                    HtmlGenericControl pnlSurfaceFieldAtt = ((HtmlGenericControl)pnlSurfaceForm.FindControl(sf.surfaceFieldName + "vAttachments"));
                    if (pnlSurfaceFieldAtt != null) 
                        BindAttachments(itemId, pnlSurfaceFieldAtt, sf.surfaceFieldName);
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
    /// Returns a PNG data URI of the icon the system associates with the file. Any exception, such
    /// as a missing file, is swallowed and the default "/images/doc.png" is returned.
    /// </summary>
    private string GetFileTypeImage(string fileLocation)
    {
        string imgSrc = "/images/doc.png";
        try
        {

            using (System.Drawing.Icon ic = System.Drawing.Icon.ExtractAssociatedIcon(fileLocation))
            if (ic != null)
            {
                byte[] imageBytes;
                using (System.Drawing.Image img = ic.ToBitmap())
                using (var ms = new MemoryStream())
                {
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Close();
                    // MemoryStream.ToArray still returns the contents after Close, so reading the
                    // bytes after closing works.
                    imageBytes = ms.ToArray();
                }
                var base64String = Convert.ToBase64String(imageBytes);
                imgSrc = string.Format("data:image/png;base64,{0}", base64String);
            }
        }
        catch
        {
        }
        return imgSrc;
    }
    /// <summary>
    /// Lists the attachments for this module, item and field, newest first, as a list-group of
    /// links. With no attachments, InnerHtml is set to an empty string, which clears earlier
    /// content.
    /// </summary>
    private void BindAttachments(int itemId, HtmlGenericControl parentControl, string fieldName)
    {
        try
        {
            oSetup setup = handler.ReturnSetup(false);
            StringBuilder sbAttachments = new StringBuilder();
            ArrayList arrObj = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,fieldName", (Int32)pNums.Module.SurfaceApp + "," + itemId + "," + fieldName, "dateSaved DESC", "pal_", false);
            if (arrObj.Count > 0)
            {
                sbAttachments.AppendLine("<div class=\"list-group\">");
                foreach (oAttachment att in arrObj)
                {
                    String name = "";
                    // The saver's name comes from the first matching ovUserShared and stays empty
                    // if there is none.
                    ArrayList arrUsers = xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", att.userIdSaved.ToString(), "", "pal_", false);
                    foreach (ovUserShared u in arrUsers)
                    {
                        name = u.name;
                        break;
                    }
                    // For example "(name - date)"; it is used only as the caption of image
                    // previews.
                    String savedInfo = "(" + name + " - " + utils.fixDate(att.dateSaved) + ")";
                    string filePath = "";
                    string shareFilePath = "";
                    string linkHtml = "";
                    if (att.typeId == (Int32)pNums.AttachmentType.File)
                    {   //file attachment
                        filePath = Server.MapPath("~/upload/" + att.folderName + "/file/" + att.fileName);
                        shareFilePath = att.sourcePath + "/upload/" + att.folderName + "/file/" + att.fileName;
                        // If the file is not in the "file" subfolder, each "/file" is removed from
                        // both paths. For example, "upload/abc/file/x.pdf" becomes
                        // "upload/abc/x.pdf".
                        if (!File.Exists(filePath)) { filePath = filePath.Replace("/file", ""); shareFilePath = shareFilePath.Replace("/file", ""); }                        
                        // File attachments open in a new tab. Display text and URL are
                        // HTML-encoded, and the icon comes from the local path.
                        linkHtml = "<a class=\"list-group-item\" href=\"" + Server.HtmlEncode(shareFilePath) + "\" target=\"_blank\">"
                                         + "<img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(filePath) + "\" />"
                                         + Server.HtmlEncode(att.display) +  "</a>";

                    }
                    else
                    {   //image attachment
                        filePath = Server.MapPath("~/upload/" + att.folderName + "/image/" + att.fileName);
                        shareFilePath = att.sourcePath + "/upload/" + att.folderName + "/image/" + att.fileName;
                        // Image attachments open the image-preview modal through data attributes
                        // instead of a direct link. The image path has no fallback folder.
                        linkHtml = "<a class=\"palette-preview list-group-item\" href=\"#\" data-toggle=\"modal\" data-title=\"" + Server.HtmlEncode(att.display) + "\""
                                       + " data-caption=\"" + Server.HtmlEncode(savedInfo) + "\""
                                       + " data-target=\"#image-preview\" data-image=\"" + Server.HtmlEncode(shareFilePath) + "\">"
                                       + "<img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(filePath) + "\" />" 
                                       + Server.HtmlEncode(att.display) + "</a>";
                    }

                    sbAttachments.AppendLine(linkHtml);
                }
                sbAttachments.AppendLine("</div>");
            }
            parentControl.InnerHtml = sbAttachments.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Task:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
