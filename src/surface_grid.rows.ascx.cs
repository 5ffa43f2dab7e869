/*
 * Partial code-behind for a surface grid control that shows or hides repeater columns by user
 * level and grid options, and handles the grid's button postbacks. While the repeater binds,
 * header and footer cells are shown or hidden, and each data row gets a user-link tooltip and two
 * status buttons whose classes come from the surface query table. Save and cancel either rebind
 * the whole grid or end editing of one row, depending on SurfaceAppGridEditTypeId. Other handlers
 * store ids in Session and redirect, open Bootstrap modals through startup scripts, or switch
 * between the grid and compare panels. All of them read the shared SurfaceApp, SurfaceAppItem and
 * SurfaceAppItemId state from the base class.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.SqlTypes;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Telerik.Web.UI;
using Telerik.Web.UI.Chat.ItemPresenters;
using Microsoft.SqlServer.Server;

public partial class controls_surface_surface_grid : controls_surface_surface
{
    /// <summary>
    /// Runs once per repeater item. Header and footer items get the same visibility rules, so a
    /// column's th and tf cells stay in step with each other, and data items get per-row lookups.
    /// Any exception is logged and the user is sent to /error.
    /// </summary>
    protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {

            oUser user = handler.ReturnUser();
            if (e.Item.ItemType == ListItemType.Header)
            {
                if (e.Item.FindControl("thUserLink") != null)
                {
                    HtmlTableCell header;
                    header = (HtmlTableCell)e.Item.FindControl("thUserLink");
                    // The user-link column appears only when the surface has linkUser set and the
                    // user's userType equals 4.
                    if (SurfaceApp.linkUser && user.userType == 4)
                    {
                        header.Visible = true;
                    }
                    else
                    {
                        header.Visible = false;
                    }
                }

                // Takes the rows of MainFieldTable whose surfaceFieldTypeId equals the pagelink
                // enum value, turns them into oSurfaceField objects, and looks for a matching "th"
                // + surfaceFieldName cell for each one.
                foreach (oSurfaceField field in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)surfaceFieldType.pagelink, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                {
                    if (e.Item.FindControl("th" + field.surfaceFieldName) != null)
                    {
                        HtmlTableCell header;
                        header = (HtmlTableCell)e.Item.FindControl("th" + field.surfaceFieldName);
                        // Users of type 5 are checked through mimicUserType and all others through
                        // userType. For example, with accessLevel 3 a user of type 4 sees the
                        // cell, and a type 5 user with mimicUserType 2 does not.
                        if (user.userType >= field.accessLevel && user.userType != 5)
                        {
                            header.Visible = true;
                        }
                        else
                        {
                            if (user.mimicUserType >= field.accessLevel && user.userType == 5)
                            {
                                header.Visible = true;
                            }
                            else
                            {
                                header.Visible = false;
                            }
                        }
                    }


                }

                if (e.Item.FindControl("thStatus") != null)
                {
                    HtmlTableCell header;
                    header = (HtmlTableCell)e.Item.FindControl("thStatus");
                    // The status column depends only on the grid option and not on the user's
                    // level.
                    header.Visible = MainGridOptions.showWizardStatus;
                }

                if (e.Item.FindControl("thEdit") != null)
                {
                    HtmlTableCell header;
                    header = (HtmlTableCell)e.Item.FindControl("thEdit");
                    // Passing the level check does not force the cell to show, because allowEdit
                    // still decides. For example, editAccessType 2 with a user of type 3 and
                    // allowEdit false hides the column.
                    if ((user.userType >= MainGridOptions.editAccessType && user.userType != 5))
                    {
                        header.Visible = MainGridOptions.allowEdit;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == 5)
                        {
                            header.Visible = MainGridOptions.allowEdit;
                        }
                        else
                        {
                            header.Visible = false;
                        }
                    }
                }
                if (e.Item.FindControl("thView") != null)
                {
                    HtmlTableCell header;
                    header = (HtmlTableCell)e.Item.FindControl("thView");
                    // The view column uses the same two-step rule as edit: first the level check
                    // (mimic level for type 5), then the allowView option.
                    if ((user.userType >= MainGridOptions.viewAccessType && user.userType != 5))
                    {
                        header.Visible = MainGridOptions.allowView;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.viewAccessType && user.userType == 5)
                        {
                            header.Visible = MainGridOptions.allowView;
                        }
                        else
                        {
                            header.Visible = false;
                        }
                    }
                }
                if (e.Item.FindControl("thRemove") != null)
                {
                    HtmlTableCell header;
                    header = (HtmlTableCell)e.Item.FindControl("thRemove");
                    // The remove column uses the same two-step rule, gated by removeAccessType and
                    // then allowRemove.
                    if ((user.userType >= MainGridOptions.removeAccessType && user.userType != 5))
                    {
                        header.Visible = MainGridOptions.allowRemove;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.removeAccessType && user.userType == 5)
                        {

                            header.Visible = MainGridOptions.allowRemove;
                        }
                        else
                        {
                            header.Visible = false;
                        }
                    }
                }
                if (e.Item.FindControl("thClone") != null)
                {
                    HtmlTableCell header;
                    header = (HtmlTableCell)e.Item.FindControl("thClone");
                    // The clone column uses the same two-step rule, gated by cloneAccessType and
                    // then allowClone.
                    if ((user.userType >= MainGridOptions.cloneAccessType && user.userType != 5))
                    {
                        header.Visible = MainGridOptions.allowClone;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.cloneAccessType && user.userType == 5)
                        {
                            header.Visible = MainGridOptions.allowClone;
                        }
                        else
                        {
                            header.Visible = false;
                        }
                    }
                }
            }

            // The footer repeats every header rule with "tf" IDs. A change to one block needs the
            // same change in the other, or the footer cells will no longer line up with the
            // header.
            if (e.Item.ItemType == ListItemType.Footer)
            {
                if (e.Item.FindControl("tfUserLink") != null)
                {
                    HtmlTableCell footer;
                    footer = (HtmlTableCell)e.Item.FindControl("tfUserLink");
                    if (SurfaceApp.linkUser && user.userType == 4)
                    {
                        footer.Visible = true;
                    }
                    else
                    {
                        footer.Visible = false;
                    }
                }

                // Builds the same pagelink field list as the header block and applies it to the
                // "tf" + surfaceFieldName cells.
                foreach (oSurfaceField field in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)surfaceFieldType.pagelink, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                {
                    if (e.Item.FindControl("tf" + field.surfaceFieldName) != null)
                    {
                        HtmlTableCell footer;
                        footer = (HtmlTableCell)e.Item.FindControl("tf" + field.surfaceFieldName);
                        // Same level rule as the header pagelink cells, with mimicUserType checked
                        // for users of type 5.
                        if (user.userType >= field.accessLevel && user.userType != 5)
                        {
                            footer.Visible = true;
                        }
                        else
                        {
                            if (user.mimicUserType >= field.accessLevel && user.userType == 5)
                            {
                                footer.Visible = true;
                            }
                            else
                            {
                                footer.Visible = false;
                            }
                        }
                    }
                }


                if (e.Item.FindControl("tfStatus") != null)
                {
                    HtmlTableCell footer;
                    footer = (HtmlTableCell)e.Item.FindControl("tfStatus");
                    // Shown when the grid option showWizardStatus is set, whatever the user's
                    // level.
                    footer.Visible = MainGridOptions.showWizardStatus;
                }

                if (e.Item.FindControl("tfEdit") != null)
                {
                    HtmlTableCell footer;
                    footer = (HtmlTableCell)e.Item.FindControl("tfEdit");
                    // Edit footer: level check first, then allowEdit.
                    if ((user.userType >= MainGridOptions.editAccessType && user.userType != 5))
                    {
                        footer.Visible = MainGridOptions.allowEdit;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == 5)
                        {
                            footer.Visible = MainGridOptions.allowEdit;
                        }
                        else
                        {
                            footer.Visible = false;
                        }
                    }
                }
                if (e.Item.FindControl("tfView") != null)
                {
                    HtmlTableCell footer;
                    footer = (HtmlTableCell)e.Item.FindControl("tfView");
                    // View footer: level check first, then allowView.
                    if ((user.userType >= MainGridOptions.viewAccessType && user.userType != 5))
                    {
                        footer.Visible = MainGridOptions.allowView;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.viewAccessType && user.userType == 5)
                        {
                            footer.Visible = MainGridOptions.allowView;
                        }
                        else
                        {
                            footer.Visible = false;
                        }
                    }
                }
                if (e.Item.FindControl("tfRemove") != null)
                {
                    HtmlTableCell footer;
                    footer = (HtmlTableCell)e.Item.FindControl("tfRemove");
                    // Remove footer: level check first, then allowRemove.
                    if ((user.userType >= MainGridOptions.removeAccessType && user.userType != 5))
                    {
                        footer.Visible = MainGridOptions.allowRemove;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.removeAccessType && user.userType == 5)
                        {

                            footer.Visible = MainGridOptions.allowRemove;
                        }
                        else
                        {
                            footer.Visible = false;
                        }
                    }
                }
                if (e.Item.FindControl("tfClone") != null)
                {
                    HtmlTableCell footer;
                    footer = (HtmlTableCell)e.Item.FindControl("tfClone");
                    // Clone footer: level check first, then allowClone.
                    if ((user.userType >= MainGridOptions.cloneAccessType && user.userType != 5))
                    {
                        footer.Visible = MainGridOptions.allowClone;
                    }
                    else
                    {
                        if (user.mimicUserType >= MainGridOptions.cloneAccessType && user.userType == 5)
                        {
                            footer.Visible = MainGridOptions.allowClone;
                        }
                        else
                        {
                            footer.Visible = false;
                        }
                    }
                }

            }

            // Work for each data row only runs for normal and alternating items.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // The row lookups below run only when the surface links users and the row template
                // contains lnkUserLink.
                if (SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
                {
                    HtmlTableCell tdUserLink;
                    tdUserLink = (HtmlTableCell)e.Item.FindControl("tdUserLink");
                    // The cell is hidden for users whose type is not 4, but the tooltip lookup
                    // below still runs for them.
                    tdUserLink.Visible = user.userType == 4;

                    LinkButton lnkUserLink;
                    lnkUserLink = (LinkButton)e.Item.FindControl("lnkUserLink");
                    // The link's CommandArgument holds the surface item recId, and Convert.ToInt32
                    // throws if it is not numeric.
                    int SurfaceItemRecID = Convert.ToInt32(lnkUserLink.CommandArgument.ToString());


                    // Loads the surface item by recId from the "pal_" tables. The loop body runs
                    // once for each returned record, and does nothing when none match.
                    var surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", SurfaceItemRecID.ToString(), "", "pal_", false);
                    foreach (oSurfaceItem surfaceItem in surfaceItems)
                    {
                        bool userFound = false;
                        // The old title is removed first, so the tooltip never keeps a value from
                        // an earlier bind.
                        lnkUserLink.Attributes.Remove("title");

                        // The item's userLink value is used as the recId of the shared-user
                        // record.
                        var linkedUsers = xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", surfaceItem.userLink.ToString(), "", "pal_", false);
                        foreach (ovUserShared linkedUser in linkedUsers)
                        {
                            userFound = true;
                            // Each matching shared user record sets the tooltip to its email.
                            lnkUserLink.Attributes.Add("title", linkedUser.email);
                        }

                        if (userFound == false)
                        {
                            lnkUserLink.Attributes.Add("title", "no link found");
                            // Setting CssClass replaces every class on the link, so an item with
                            // no linked user shows only these classes.
                            lnkUserLink.CssClass = "fa fa-users palette-remove";
                        }
                    }

                }

                // Both status buttons follow one pattern: read the row from the surface query
                // table, blank the text, then mark it btn-success when the column holds "1" and
                // btn-danger otherwise.
                LinkButton PatientInformation_PatientDetails_Dictated = e.Item.FindControl("PatientInformation_PatientDetails_Dictated") as LinkButton;

                if (PatientInformation_PatientDetails_Dictated != null)
                {
                    // The query row is keyed by the surface recId and the item id from
                    // CommandArgument. Rows[0] throws when nothing comes back, and the catch below
                    // then sends the user to /error.
                    DataTable dtFDT = xData.GetSurfaceQueryItemData(SurfaceApp.recId, Convert.ToInt32(PatientInformation_PatientDetails_Dictated.CommandArgument.ToString()));
                    DataRow drFDT = dtFDT.Rows[0];

                    // The text is set to a single space, so the button shows only its styling.
                    PatientInformation_PatientDetails_Dictated.Text = " ";

                    PatientInformation_PatientDetails_Dictated.AddCssClass("padding12");
                    // btn-danger is removed before one of the two classes is added, so it is
                    // present only when the current value is not "1".
                    PatientInformation_PatientDetails_Dictated.RemoveCssClass("btn-danger");

                    // The value is compared as text. A database value of 1 becomes "1" and gives
                    // btn-success, while 0, any other value or DBNull (which gives "") gives
                    // btn-danger.
                    if (drFDT["PatientProfileHeader_Dictated"].ToString() == "1")
                    {
                        PatientInformation_PatientDetails_Dictated.AddCssClass("btn-success");
                    }
                    else
                    {
                        PatientInformation_PatientDetails_Dictated.AddCssClass("btn-danger");
                    }
                }

                LinkButton PatientInformation_PatientDetails_Sent = e.Item.FindControl("PatientInformation_PatientDetails_Sent") as LinkButton;

                if (PatientInformation_PatientDetails_Sent != null)
                {
                    DataTable dtFDT = xData.GetSurfaceQueryItemData(SurfaceApp.recId, Convert.ToInt32(PatientInformation_PatientDetails_Sent.CommandArgument.ToString()));
                    DataRow drFDT = dtFDT.Rows[0];

                    PatientInformation_PatientDetails_Sent.Text = " ";

                    PatientInformation_PatientDetails_Sent.AddCssClass("padding12");
                    PatientInformation_PatientDetails_Sent.RemoveCssClass("btn-danger");

                    // Same rule as the dictated button, using the PatientProfileHeader_Sent
                    // column.
                    if (drFDT["PatientProfileHeader_Sent"].ToString() == "1")
                    {
                        PatientInformation_PatientDetails_Sent.AddCssClass("btn-success");
                    }
                    else
                    {
                        PatientInformation_PatientDetails_Sent.AddCssClass("btn-danger");
                    }

                }
            }

        }
        catch (Exception ex)
        {
            // HandleException is given the method name and the session user. The redirect passes
            // false, so the response is not ended at this point.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Saves either the whole table or one row, then rebinds the grid at the page and page size
    /// currently shown.
    /// </summary>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lnkSaveRow = (LinkButton)sender;
                // The button's parent's parent is taken to be the RepeaterItem. Any other nesting
                // makes this cast throw, and the catch handles it.
                RepeaterItem ri = (RepeaterItem)lnkSaveRow.Parent.Parent;

                oSurfaceItem SurItem = new oSurfaceItem();
                ArrayList modifiedFields = new ArrayList();

                if (SurfaceApp != null)
                {
                    // In grid-edit mode every row of the repeater that holds this item is saved
                    // through SaveSurfaceGrid, with the surface recId and 0.
                    if (SurfaceAppGridEditTypeId == (int)pNums.SurfaceGridEditType.GridEdit)//table
                    {
                        SaveSurfaceGrid((Repeater)ri.Parent, SurfaceApp.recId, 0);
                    }
                    else
                    {
                        if (SurfaceAppItem != null)
                        {
                            SurItem = SurfaceAppItem;
                            // SaveSurfaceRow fills SurItem and the list of changed field-data
                            // records from the row's controls. Both are passed by ref.
                            SaveSurfaceRow(ref SurItem, ref modifiedFields, ri);
                            // The field data and the query table are written only if the item
                            // update itself returns true. The query table is refreshed last, after
                            // the field data.
                            if (xData.UpdateTyped("recId", SurItem.recId.ToString(), typeof(oSurfaceItem), SurItem, "pal_"))
                            {
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), modifiedFields, "pal_");
                                xData.SaveSurfaceItemToQueryTable(SurItem.surfaceId, SurItem.recId);


                                // Stores the saved item back into the shared state, so later
                                // handlers see it, and then takes the row out of edit mode.
                                SurfaceAppItem = SurItem;
                                SurfaceAppItemId = SurItem.recId;


                                ToggleRowEdit(SurItem.recId, SurItem, false, ri);
                            }
                        }
                    }

                    // Keeps the selected tab in this repeater across the rebind that follows.
                    if ((ri.Parent != null) && (ri.Parent.GetType() == typeof(Repeater)))
                    {
                        KeepSelectedGridTab((Repeater)ri.Parent);
                    }
                    int pageNumber = 0;
                    // The hidden page number field falls back to 0 when it cannot be parsed. The
                    // page size uses Int32.Parse, which throws on a non-numeric selection.
                    Int32.TryParse(txbPageNumber.Value, out pageNumber);
                    int pageSize = Int32.Parse(ddSurfaceEntries.SelectedValue);
                    BindSurfaceGrid(pageNumber, pageSize);

                    // The column filters are rebound after the grid, as the last step of the save.
                    BindSurfaceGridColumnFilters();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// In grid-edit mode, cancel rebinds the current page, which drops all unsaved input. Otherwise
    /// it ends edit mode only for the row that holds SurfaceAppItem.
    /// </summary>
    protected void lnkCancel_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceAppGridEditTypeId == (int)pNums.SurfaceGridEditType.GridEdit)//table
                {
                    int pageNumber = 0;
                    Int32.TryParse(txbPageNumber.Value, out pageNumber);

                    int pageSize = Int32.Parse(ddSurfaceEntries.SelectedValue);
                    BindSurfaceGrid(pageNumber, pageSize);

                }
                else
                {

                    LinkButton lnkCancel = (LinkButton)sender;
                    RepeaterItem ri = (RepeaterItem)lnkCancel.Parent.Parent;
                    oSurfaceItem SurItem = new oSurfaceItem();
                    ArrayList modifiedFields = new ArrayList();

                    if (SurfaceApp != null)
                    {


                        if (SurfaceAppItem != null)
                        {
                            SurItem = SurfaceAppItem;
                            ToggleRowEdit(SurItem.recId, SurItem, false, ri);
                        }
                    }

                    // Keeps the selected grid tab after a single-row cancel, in the same way as
                    // the save handler.
                    if (ri.Parent.GetType() == typeof(Repeater))
                    {
                        KeepSelectedGridTab((Repeater)ri.Parent);
                    }
                }
            }


        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        // Registers a script that opens the modal whose id is "modMediSwitchMSV" followed by the
        // surface name. The fixed script key lets it be registered only once per request.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }

    /// <summary>
    /// Prepares Session for the enquiry page and then redirects there. The account item id comes
    /// from the button's CommandArgument.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int accountSurfaceItemId = Int32.Parse(((LinkButton)sender).CommandArgument);
            oUser fuser = new oUser();
            if (utils.verifySession("user"))
            {
                // When the session check fails, an empty oUser is passed to SetAccountItem
                // instead.
                fuser = (oUser)Session["user"];
            }
            string notesSurfaceFieldName = "";
            // Matches on surfaceId, surfaceFieldTypeId and isActive, given as comma-separated
            // lists of names and values in the same order. Only the first active notes field is
            // kept, and the name stays empty when there is none.
            var notesFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId.ToString() + "," + ((int)surfaceFieldType.notes).ToString() + ",1", "", "pal_", false);
            foreach (oSurfaceField notesField in notesFields)
            {

                notesSurfaceFieldName = notesField.surfaceFieldName;
                break;
            }
            // The three session keys are set before the redirect, with endResponse false.
            Session["noteSurfaceFieldName"] = notesSurfaceFieldName;
            Session["account"] = xDebtors.SetAccountItem(accountSurfaceItemId, SurfaceApp.recId, fuser);
            Session["loadType"] = "Redirected";

            Response.Redirect("/pages/enquiry", false);
        }
    }

    /// <summary>
    /// Finds the surface fields whose name equals the button's ID, then the canvas each one points
    /// to through contentId.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int surfaceItemId = Int32.Parse(((LinkButton)sender).CommandArgument);
            string surfaceName = string.Empty;
            var surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_", false);
            foreach (oSurfaceField field in surfaceFields)
            {
                var surfaceCanvas = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", field.contentId.ToString(), "", "pal_", false);
                foreach (oCanvas canvas in surfaceCanvas)
                {
                    // When several canvases match, the last one read decides the target page name.
                    surfaceName = canvas.name;
                }
            }
            // surfaceItemId is stored even when no canvas was found and so no redirect takes
            // place.
            Session["surfaceItemId"] = surfaceItemId;
            if (surfaceName != string.Empty)
                Response.Redirect("/pages/" + surfaceName, false);
        }
    }

    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            // An empty CommandArgument means nothing happens. Otherwise the value is parsed as the
            // account item id and the sales contact is stored before redirecting.
            if (((LinkButton)sender).CommandArgument != "")
            {
                int accountSurfaceItemId = Int32.Parse(((LinkButton)sender).CommandArgument);
                Session["sales"] = xSales.SetSalesContact(accountSurfaceItemId);
                Response.Redirect("/pages/sales", false);
            }
        }
    }

    /// <summary>
    /// Shows the grid panel and swaps which of the two view links is visible. For a modal surface
    /// it also closes all open modals through a startup script.
    /// </summary>
    protected void lnkGridView_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");

        lnkCompareView.Visible = true;
        lnkGridView.Visible = false;
        if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
    }

    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        // Shows the compare panel, then fills its dropdowns from the current surface, passing an
        // empty string as the second argument.
        TogglePanels("pnlSurfaceCompare");

        lnkCompareView.Visible = false;
        lnkGridView.Visible = true;
        if (SurfaceApp != null)
        {
            BindCompareDropdowns(SurfaceApp, "");
        }
    }

    /// <summary>
    /// The checkbox's parent must be a Panel, or the cast throws. Clicking anywhere on the panel
    /// posts back as the checkbox. For example, UniqueID "ctl00$cb" renders
    /// javascript:setTimeout('__doPostBack(\'ctl00$cb\',\'\')', 0).
    /// </summary>
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        CheckBox checkBox = (CheckBox)sender;
        Panel panel = (Panel)checkBox.Parent;
        panel.Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + checkBox.UniqueID + "\\',\\'\\')', 0)");
    }

    protected void lnkEditCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btn = (LinkButton)sender;
                // Each edit button is paired with a compare dropdown by ID. For example, lnkEdit2
                // maps to ddlCompare2, and that dropdown's selected value is the recId to edit.
                string ddlCompareId = btn.ID.Replace("lnkEdit", "ddlCompare");

                if (pnlSurfaceCompare.FindControl(ddlCompareId) != null)
                {
                    DropDownList ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl(ddlCompareId);
                    int recId = Convert.ToInt32(ddlCompare.SelectedValue);
                    EditSurface(recId, null);


                }
            }


        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkCloneCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btn = (LinkButton)sender;
                // Uses the same pairing with "lnkClone", so lnkClone2 maps to ddlCompare2, and the
                // selected recId is passed to CloneSurface.
                string ddlCompareId = btn.ID.Replace("lnkClone", "ddlCompare");

                if (pnlSurfaceCompare.FindControl(ddlCompareId) != null)
                {
                    DropDownList ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl(ddlCompareId);
                    int recId = Convert.ToInt32(ddlCompare.SelectedValue);

                    CloneSurface(recId);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkCloneCompareChild_Click(object sender, EventArgs e)
    {
        LinkButton btn = (LinkButton)sender;
        // Maps the button to its compare dropdown in the same way as lnkCloneCompare_Click and
        // reads the selected record id as an int.
        string ddlCompareId = btn.ID.Replace("lnkClone", "ddlCompare");

        if (pnlSurfaceCompare.FindControl(ddlCompareId) != null)
        {
            DropDownList ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl(ddlCompareId);
            int recId = Convert.ToInt32(ddlCompare.SelectedValue);
        }
    }

    /// <summary>
    /// Opens the notes modal for one field of one surface item.
    /// </summary>
    protected void btnNotes_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            oSurfaceFieldData note = new oSurfaceFieldData();
            int surfaceItemId = 0;
            int fieldId = 0;
            string noteIdPrefix = "lnkNote_";
            if (sender.GetType() == typeof(LinkButton))
            {
                Int32.TryParse(((LinkButton)sender).CommandArgument, out surfaceItemId);
                // The field id is whatever follows the "lnkNote_" prefix in the button ID, so
                // "lnkNote_42" gives 42. If the item id or the field id cannot be parsed, it stays
                // 0.
                Int32.TryParse(((LinkButton)sender).ID.Substring(noteIdPrefix.Length), out fieldId);
            }
            if (surfaceItemId == 0)
            {

                // When the button carries no item id, the item currently held in shared state is
                // used instead.
                if (SurfaceAppItemId > 0) surfaceItemId = SurfaceAppItemId;

            }
            // The note is filled with field, item and surface ids only while its surfaceFieldID is
            // still 0.
            if (note.surfaceFieldID == 0)
            {
                note.surfaceFieldID = fieldId;
                note.surfaceItemId = surfaceItemId;
                note.surfaceId = SurfaceApp.recId;
            }
            if (surfaceItemId > 0)
            {
                // The notes child control is reached through dynamic, so ReloadControl is resolved
                // at run time. Nothing opens when the control is missing or the item id is not
                // positive.
                dynamic notes = this.FindControl("notes");
                if (notes != null)
                {
                    notes.ReloadControl(note);

                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myNotesModal", "$('#modNotes" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
    }

    /// <summary>
    /// Opens the attachments modal for a surface item. The button ID is stored as the field name.
    /// </summary>
    protected void btnAttachments_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int surfaceItemId = 0;
            string childName = string.Empty;
            if (sender.GetType() == typeof(LinkButton))
            {
                Int32.TryParse(((LinkButton)sender).CommandArgument, out surfaceItemId);
                childName =((LinkButton)sender).ID;
            }
            if (surfaceItemId == 0)
            {

                // Falls back to the item held in shared state when CommandArgument gives 0 or
                // cannot be parsed.
                if (SurfaceAppItemId > 0) surfaceItemId = SurfaceAppItemId;

            }
            if (surfaceItemId > 0)
            {
                // The module, entity and field-name session values are set before the files
                // control is reloaded and the modal script is registered.
                Session["moduleId"] = (int)oModule.modules.surface;
                Session["entityId"] = surfaceItemId;
                Session["fieldNameFile"] = childName;

                // The direct cast means the "files" control must exist and implement IControlBase,
                // otherwise the handler throws.
                IControlBase files = (IControlBase)this.FindControl("files");
                files.ReloadControl();

                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalFiles", "$('#modFiles" + SurfaceApp.name + "').modal();", true);

            }
        }
    }

    /// <summary>
    /// Returns a PNG data URI of the icon linked to the file at the given path. If extraction fails
    /// in any way, it returns the "/images/doc.png" path instead.
    /// </summary>
    private string GetFileTypeImage(string fileLocation)
    {
        string base64 = "/images/doc.png";
        try
        {
            using (Icon icon = Icon.ExtractAssociatedIcon(fileLocation))
            if (icon != null)
            {
                byte[] byteImage;
                using (System.Drawing.Image img = (System.Drawing.Image)icon.ToBitmap())
                using (var ms = new MemoryStream())
                {
                    // MemoryStream.ToArray still returns the written bytes after Close, so the
                    // stream can be closed before the copy is taken.
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Close();
                    byteImage = ms.ToArray();
                }
                string base64String = Convert.ToBase64String(byteImage);
                // Produces a string of the form "data:image/png;base64," followed by the encoded
                // bytes, ready to use as an image source.
                base64 = String.Format("data:image/png;base64,{0}", base64String);
            }
        }
        catch { }
        // An exception from extraction or encoding is swallowed by the empty catch, and the
        // default path set at the top is returned.
        return base64;
    }
}
