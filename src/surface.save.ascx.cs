/*
 * Saves surface items and their field values from the web form back to storage. PerformSave
 * creates or updates the current item, writes its field records, links records that were staged in
 * session before the item had an id, and logs a note. After a successful non-draft save it hands
 * off to SaveChildSurfaceData, which finds each editable child grid's repeater and passes it to
 * SaveSurfaceGrid. SaveSurfaceGrid reads every row's input controls into oSurfaceFieldData
 * records, switches the row back to display mode and inserts or updates those records.
 * PerformBulkUpdate applies a set of fields to one stored item, and SaveSurfaceRow returns a
 * single grid row to display mode. Every method catches its own exceptions, logs them and
 * redirects to /error without ending the response.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.Linq;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;
using System.Configuration;
using System.IO;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// Writes every row of one grid repeater back to storage. rptEdit must have a header item at
    /// Controls[0].Controls[0], and surfaceId selects the field definitions. parentSurfaceItemId is
    /// stored into a field named ParentSurfaceItemId. Each row's records are written in their own
    /// insert and update batches before the next row is read, so an exception partway through
    /// leaves the earlier rows written.
    /// </summary>
    protected void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, int parentSurfaceItemId = 0)
    {
        try
        {
            // Field definitions are read once for the whole grid, ordered by sequence, and reused
            // for every row.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);
            // Header cells are looked up in the first child of the header item;
            // SaveChildSurfaceData checks that this control exists before calling.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            // The header captions are reset on every save.
            if (thEdit != null) thEdit.InnerText = "Edit";
            if (thDelete != null) thDelete.InnerText = "Delete";
            
            // Stays 0 unless the first row's hidden field holds a parent id. On a child surface, a
            // 0 here switches the whole grid into insert mode: each row becomes a new oSurfaceItem
            // with fresh field records.
            int parentSurfaceItemIdNew = 0;
            // The creator id stays 0 when no user is in session.
            int userId = 0; if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
            foreach (RepeaterItem rptItem in rptEdit.Items)
            {
                // Only the first row's hidden field is read, and its value applies to all later
                // rows. Convert.ToInt32 throws on text that is not a number, which sends control
                // to the catch below.
                if (rptItem.ItemIndex == 0)
                {
                    HiddenField hfParentSurfaceItemIdNew = (HiddenField)rptItem.FindControl("hfParentSurfaceItemId");
                    parentSurfaceItemIdNew = Convert.ToInt32(hfParentSurfaceItemIdNew.Value);
                }
                LinkButton lnkEdit = null;
                LinkButton lnkSave = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;

                lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
                lnkSave = (LinkButton)rptItem.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)rptItem.FindControl("lnkRemove");
                lnkCancel = (LinkButton)rptItem.FindControl("lnkCancel");
                lnkView = (LinkButton)rptItem.FindControl("lnkView");

                if (lnkEdit == null) continue;
                // A whole-grid child shown closed (no edit allowed, or a read-only or controlled
                // field) has empty inputs: the parent's Save leaves its rows as stored.
                if (lnkSave != null && lnkSave.CssClass.Contains("noShow")) continue;
                // The edit link's CommandArgument holds the stored item id for this row; int.Parse
                // throws if it is empty.
                int rowSurfaceItemId = int.Parse(lnkEdit.CommandArgument);

                // In insert mode the parsed id is replaced by the id of a newly saved item, so the
                // field records below attach to that new item. The new item carries only the child
                // surface id; its tie to the parent comes from the ParentSurfaceItemId field
                // value.
                if (parentSurfaceItemIdNew == 0 && IsChildSurface)
                {
                    oSurfaceItem surfaceItem = new oSurfaceItem();
                    surfaceItem.createdBy = userId;
                    surfaceItem.dateCreated = DateTime.Now;
                    surfaceItem.isActive = true;
                    surfaceItem.isDeleted = false;
                    surfaceItem.isWizardCompleted = false;
                    surfaceItem.lastTabCompleted = 0;
                    surfaceItem.surfaceId = surfaceId;
                    rowSurfaceItemId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem);
                }

                // Switches the row's buttons back to display mode: edit, remove and view are
                // shown, while save and cancel are hidden.
                if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                if (lnkSave != null) lnkSave.AddCssClass("noShow");
                if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                if (lnkView != null) lnkView.RemoveCssClass("noShow");
                
                // Records are split by recId, so new ones go through SaveTypedCollection and
                // stored ones through UpdateTypedCollection at the end of the row.
                ArrayList surfaceItemDatasNew = new ArrayList();
                ArrayList surfaceItemDatas = new ArrayList();

                foreach (oSurfaceField sField in surfaceFields)
                {
                    // Skips fields that are not grid columns, are inactive, or have one of the
                    // listed types. The one exception is a field named ParentSurfaceItemId, which
                    // is processed whatever its flags or type, because its value can come from the
                    // parentSurfaceItemId argument instead of a control.
                    if ((!sField.isGrid || !sField.isActive ||
                        sField.surfaceFieldTypeId == (int)pNums.FieldType.TabContainer ||
                        sField.surfaceFieldTypeId == 2 ||
                        sField.surfaceFieldTypeId == 16 ||
                        sField.surfaceFieldTypeId == 12 ||
                        sField.surfaceFieldTypeId == 10 ||
                        sField.surfaceFieldTypeId == 24 ||
                        sField.surfaceFieldTypeId == 18 ||
                        sField.surfaceFieldTypeId == 28 ||
                        sField.surfaceFieldTypeId == 22 ||
                        sField.surfaceFieldTypeId == 14 ||
                        sField.surfaceFieldTypeId == (int)pNums.FieldType.Repeater ||
                        sField.surfaceFieldTypeId == 29 ||
                        sField.surfaceFieldTypeId == 23 ||
                        sField.surfaceFieldTypeId == (int)pNums.FieldType.MandatoryProtectedField ||
                        sField.surfaceFieldTypeId == 19 ||
                        sField.surfaceFieldTypeId == 13 ||
                        sField.surfaceFieldTypeId == 27) &&
                        sField.surfaceFieldName != "ParentSurfaceItemId") continue;

                    oSurfaceFieldData surfaceItemData;

                    // Insert mode builds a blank record tied to the surface, the field and the new
                    // row item.
                    if (parentSurfaceItemIdNew == 0 && IsChildSurface)
                    {
                        surfaceItemData = new oSurfaceFieldData();
                        surfaceItemData.surfaceId = surfaceId;
                        surfaceItemData.surfaceFieldID = sField.recId;
                        surfaceItemData.surfaceItemId = rowSurfaceItemId;
                    }
                    else
                    {
                        // Otherwise the stored record for this surface, row and field is loaded;
                        // criteria are passed as matching comma-separated name and value lists. A
                        // field with no stored record for this row is skipped, so edit mode
                        // changes existing values but does not add missing ones.
                        ArrayList rslt = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId.ToString() + "," + rowSurfaceItemId.ToString() + "," + sField.recId.ToString(), "");
                        if (rslt == null || rslt.Count <= 0)
                        {
                            continue;
                        }

                        surfaceItemData = (oSurfaceFieldData)rslt[0];
                    }

                    // Each field has a display label named "lbl" plus the field name and a sort
                    // label named "lblToSort" plus the field name. Both are refreshed with the
                    // saved value, so the row shows the new data without a rebind.
                    Label lblSortValue = (Label)rptItem.FindControl("lblToSort" + sField.surfaceFieldName);
                    Label lblValue = (Label)rptItem.FindControl("lbl" + sField.surfaceFieldName);

                    // Casts the stored type id to the enum. An id with no case below leaves the
                    // record's values as they are, but the record is still queued for saving.
                    pNums.FieldType fType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId);
                    #region Field Types

                    //reset label
                    if (lblValue != null)
                    {
                        lblValue.RemoveCssClass("noShow");
                    }

                    switch (fType)
                    {
                        // Text inputs are hidden and their raw text is stored. The labels get the
                        // HTML-encoded text, so markup typed by a user is shown literally.
                        case pNums.FieldType.Text:
                        case pNums.FieldType.AlphaNumeric: //AlphaNumeric
                            TextBox txtNameAlphaNumeric = (TextBox)rptItem.FindControl(sField.surfaceFieldName);

                            if (txtNameAlphaNumeric != null)
                            {
                                txtNameAlphaNumeric.AddCssClass("noShow");
                                surfaceItemData.surfaceFieldValueChar = txtNameAlphaNumeric.Text;
                                lblValue.Text = HttpUtility.HtmlEncode(surfaceItemData.surfaceFieldValueChar);
                                lblSortValue.Text = HttpUtility.HtmlEncode(surfaceItemData.surfaceFieldValueChar);
                            }
                            break;
                        case pNums.FieldType.Numeric: //Numeric
                            // The parent link field takes the method argument instead of a
                            // control, so child rows point to the item passed in by
                            // SaveChildSurfaceData.
                            if (sField.surfaceFieldName == "ParentSurfaceItemId")
                            {
                                surfaceItemData.surfaceFieldValueNum = parentSurfaceItemId;
                            }
                            else
                            {
                                TextBox txtNameNumber = (TextBox)rptItem.FindControl(sField.surfaceFieldName);
                                if (txtNameNumber != null)
                                {
                                    txtNameNumber.AddCssClass("noShow");
                                    int intAnswer = 0;
                                    // Empty or unparseable input stores 0; for example, "12a"
                                    // gives 0.
                                    int.TryParse(txtNameNumber.Text, out intAnswer);
                                    surfaceItemData.surfaceFieldValueNum = intAnswer;
                                    lblValue.Text = surfaceItemData.surfaceFieldValueNum.ToString();
                                    lblSortValue.Text = surfaceItemData.surfaceFieldValueNum.ToString();
                                }
                            }
                            break;
                        case pNums.FieldType.Decimal: //Decimal
                            TextBox txtNameDecimal = (TextBox)rptItem.FindControl(sField.surfaceFieldName);
                            if (txtNameDecimal != null)
                            {
                                txtNameDecimal.AddCssClass("noShow");
                                decimal decAnswer = 0;
                                // As in the numeric case, text that decimal.TryParse rejects
                                // becomes 0. The labels show the value through
                                // utils.returnFormattedDecimal.
                                decimal.TryParse(txtNameDecimal.Text, out decAnswer);
                                surfaceItemData.surfaceFieldValueDecimal = decAnswer;
                                lblValue.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceItemData.surfaceFieldValueDecimal));
                                lblSortValue.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceItemData.surfaceFieldValueDecimal));
                            }
                            break;
                        case pNums.FieldType.DropDown_Single_SF: //DD Single SF
                            DropDownList ddNameDropDown_Single_SF = (DropDownList)rptItem.FindControl(sField.surfaceFieldName);
                            if (ddNameDropDown_Single_SF != null)
                            {
                                ddNameDropDown_Single_SF.AddCssClass("noShow");
                                int intLookUpId = 0;
                                // Stores the selected option's value as a lookup id (0 if it is
                                // not an integer) and shows the option's text.
                                int.TryParse(ddNameDropDown_Single_SF.SelectedValue, out intLookUpId);
                                surfaceItemData.surfaceFieldLookupID = intLookUpId;
                                lblValue.Text = ddNameDropDown_Single_SF.SelectedItem.Text;
                                lblSortValue.Text = ddNameDropDown_Single_SF.SelectedItem.Text;
                            }
                            break;
                        case pNums.FieldType.ListBox_Multi_SF: //List Box
                            ListBox lstNameListBox = (ListBox)rptItem.FindControl(sField.surfaceFieldName);
                            if (lstNameListBox != null)
                            {
                                string strValue = string.Empty;
                                string strText = string.Empty;

                                // Selected items are joined in list order, values with "," and
                                // texts with "; ". With items (3, "A") and (7, "B") selected, the
                                // record holds "3,7" and the labels show "A; B". With none
                                // selected, both are empty.
                                foreach (ListItem li in lstNameListBox.Items)
                                {
                                    if (li.Selected)
                                    {
                                        if (strValue == string.Empty)
                                        {
                                            strValue = li.Value.ToString();
                                            strText = li.Text.ToString();
                                        }
                                        else
                                        {
                                            strValue = strValue + "," + li.Value;
                                            strText = strText + "; " + li.Text.ToString();
                                        }
                                    }
                                }

                                // Hidden through Visible=false instead of the noShow class, so the
                                // list box is not rendered at all after this save.
                                lstNameListBox.Visible = false;

                                surfaceItemData.surfaceFieldValueChar = strValue;
                                lblValue.Text = strText;
                                lblSortValue.Text = strText;
                            }
                            break;
                        case pNums.FieldType.Date: //Date
                            TextBox txtNameDate = (TextBox)rptItem.FindControl(sField.surfaceFieldName);
                            if (txtNameDate != null)
                            {
                                txtNameDate.AddCssClass("noShow");

                                // An empty date box leaves the record's date and both labels
                                // unchanged.
                                if (txtNameDate.Text != string.Empty)
                                {
                                    // Year-only fields hold just a year, so "/01/01" is appended
                                    // before parsing: "2019" becomes "2019/01/01". The labels use
                                    // day/month/year, giving "01/01/2019".
                                    if (sField.surfaceDateTypeId == (int)pNums.DateType.YearOnly)
                                        surfaceItemData.surfaceFieldValueDate = utils.formatStringToDate(txtNameDate.Text + "/01/01");
                                    else
                                        surfaceItemData.surfaceFieldValueDate = utils.formatStringToDate(txtNameDate.Text);
                                    lblValue.Text = surfaceItemData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    lblSortValue.Text = surfaceItemData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                }
                            }
                            break;
                        case pNums.FieldType.Boolean: //Boolean
                            // The Boolean input may be a server CheckBox or an HtmlInputCheckBox,
                            // and the runtime type name picks which API is used. Each has a
                            // display twin named "lblchk" plus the field name whose checked state
                            // mirrors the input, and the sort label gets "Yes" or "No".
                            if (rptItem.FindControl(sField.surfaceFieldName).GetType().Name == "CheckBox")
                            {
                                CheckBox chkNameCheckBox = (CheckBox)rptItem.FindControl(sField.surfaceFieldName);
                                CheckBox lbl_chkNameCheckBox = (CheckBox)rptItem.FindControl("lblchk" + sField.surfaceFieldName);
                                // If either checkbox is missing, the record's Boolean is left as
                                // it was.
                                if (chkNameCheckBox != null && lbl_chkNameCheckBox != null)
                                {
                                    chkNameCheckBox.AddCssClass("noShow");
                                    lbl_chkNameCheckBox.RemoveCssClass("noShow");
                                    surfaceItemData.surfaceFieldValueBool = chkNameCheckBox.Checked;
                                    lbl_chkNameCheckBox.Checked = chkNameCheckBox.Checked;
                                    if (surfaceItemData.surfaceFieldValueBool)
                                        lblSortValue.Text = "Yes";
                                    else
                                        lblSortValue.Text = "No";
                                }
                            }
                            else if (rptItem.FindControl(sField.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                            {
                                HtmlInputCheckBox chkNameCheckBox = (HtmlInputCheckBox)rptItem.FindControl(sField.surfaceFieldName);
                                HtmlInputCheckBox lbl_chkNameCheckBox = (HtmlInputCheckBox)rptItem.FindControl("lblchk" + sField.surfaceFieldName);
                                if (chkNameCheckBox != null && lbl_chkNameCheckBox != null)
                                {
                                    // For HtmlInputCheckBox the class attribute is written
                                    // directly: it is set to noShow on the input and removed from
                                    // the display twin.
                                    chkNameCheckBox.Attributes.Add("class", "noShow");
                                    lbl_chkNameCheckBox.Attributes.Remove("class");
                                    surfaceItemData.surfaceFieldValueBool = chkNameCheckBox.Checked;
                                    lbl_chkNameCheckBox.Checked = chkNameCheckBox.Checked;
                                    if (surfaceItemData.surfaceFieldValueBool)
                                        lblSortValue.Text = "Yes";
                                    else
                                        lblSortValue.Text = "No";
                                }
                            }
                            break;
                        case pNums.FieldType.TextArea: //TextBox
                            // Text areas store their raw value and show it HTML-encoded, as in the
                            // text case.
                            HtmlTextArea txaNameTextBox = (HtmlTextArea)rptItem.FindControl(sField.surfaceFieldName);
                            if (txaNameTextBox != null)
                            {
                                txaNameTextBox.Attributes.Add("class", "noShow");
                                surfaceItemData.surfaceFieldValueChar = txaNameTextBox.Value;
                                lblValue.Text = HttpUtility.HtmlEncode(surfaceItemData.surfaceFieldValueChar);
                                lblSortValue.Text = HttpUtility.HtmlEncode(surfaceItemData.surfaceFieldValueChar);
                            }
                            break;
                    }
                    #endregion

                    // A recId of 0 marks a record that is not stored yet.
                    if (surfaceItemData.recId == 0)
                    {
                        surfaceItemDatasNew.Add(surfaceItemData);
                    }
                    else
                    {
                        surfaceItemDatas.Add(surfaceItemData);
                    }
                }
                // Writes this row's records before moving to the next row; an empty batch is not
                // sent.
                if (surfaceItemDatasNew.Count > 0)
                    xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceItemDatasNew);
                if (surfaceItemDatas.Count > 0)
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceItemDatas);
            }
        }
        catch (Exception ex)
        {
            // Logs with the method name and the session user, then redirects without ending the
            // response, so the method returns normally afterwards.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Returns one grid row to display mode after its item was saved. SetRowMode is called with
    /// false only when the row's edit link carries the same id as _surfaceItem. The caller's
    /// surfaceData list is passed through by reference.
    /// </summary>
    protected void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId.ToString() + ",1", "sequence");
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSave = (LinkButton)rptItem.FindControl("lnkSaveRow");
            // int.Parse throws when the row has no edit link or its argument is empty; the catch
            // then logs the error and redirects.
            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId)
            {
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves every editable child grid embedded in the current surface form under
    /// parentSurfaceItemId. Returns false only when an exception was caught; finding no grids still
    /// returns true.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId)
    {
        bool success = true;
        try
        {
            if (SurfaceApp != null)
            {
                // Only active fields of the repeater type on the current surface are considered.
                // Each one names its child surface through relationalSurface.
                var surfaceFieldList = (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + ((int)pNums.FieldType.Repeater).ToString(), ""));
                foreach (oSurfaceField sField in surfaceFieldList)
                {
                    // Read-only child grids are left as stored.
                    if (sField.isReadOnly) continue;

                    // The grid panel's id is "pnlSurfaceGrid_" plus the surface id, "_" and the
                    // field name; for surface 5 and field Visits that is
                    // "pnlSurfaceGrid_5_Visits". A field without a rendered panel is skipped.
                    Panel pnlChildSurfaceFields = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + sField.surfaceFieldName);
                    if (pnlChildSurfaceFields != null)
                    {
                        // Takes the first surface whose name matches. With no match, the new empty
                        // oSurface is kept, and the recId check below skips it.
                        oSurface childSurface = new oSurface();
                        foreach (oSurface namedSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", sField.relationalSurface, ""))
                        {
                            childSurface = namedSurface;
                            break;
                        }

                        if (childSurface.recId > 0)
                        {
                            // Likewise, the first grid options row of the child surface is used.
                            // Only grids whose edit type is Edit are saved.
                            oSurfaceGridOptions options = new oSurfaceGridOptions();
                            foreach (oSurfaceGridOptions item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), ""))
                            {
                                options = item;
                                break;
                            }
                            if (options.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Edit)
                            {
                                // Loads the child surface's active top-level tab containers
                                // (parentId 0), ordered by sequence.
                                ArrayList allGridFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", childSurface.recId.ToString() + ",1,0," + (int)pNums.FieldType.TabContainer, "sequence");
                                // A tabbed grid with more than one tab has one repeater per tab,
                                // named "rpt" plus the child name, "Child", the tab field id and
                                // the field name. Otherwise a single repeater uses tab id 0, for
                                // example "rptVisitsChild0Notes".
                                if (allGridFields.Count > 1 && options.isTabbed) //multiple tabs
                                {
                                    foreach (oSurfaceField f in allGridFields)
                                    {
                                        int tabIdX = f.recId;
                                        Repeater rptEdit = (Repeater)pnlChildSurfaceFields.FindControl("rpt" + childSurface.name + "Child" + tabIdX.ToString() + sField.surfaceFieldName);
                                        // SaveSurfaceGrid reads header cells from
                                        // Controls[0].Controls[0], so a repeater without that
                                        // control is not passed to it.
                                        if (rptEdit != null && rptEdit.Controls.Count > 0 && rptEdit.Controls[0].Controls.Count > 0)
                                        {
                                            SaveSurfaceGrid(rptEdit, childSurface.recId, parentSurfaceItemId);
                                        }
                                    }
                                }
                                else //no tabs
                                {
                                    int tabId = 0;
                                    Repeater rptEdit = (Repeater)pnlChildSurfaceFields.FindControl("rpt" + childSurface.name + "Child" + tabId.ToString() + sField.surfaceFieldName);
                                    if (rptEdit != null && rptEdit.Controls.Count > 0 && rptEdit.Controls[0].Controls.Count > 0)
                                    {
                                        SaveSurfaceGrid(rptEdit, childSurface.recId, parentSurfaceItemId);
                                    }
                                }

                                // Rebinds the child grid once, after all its repeaters are saved,
                                // so it shows the stored data.
                                BindChildGrid(childSurface.recId);

                            }
                        }

                    }
                }

            }
        }
        catch (Exception ex)
        {
            // success is set before logging, so the caller gets false even though the redirect
            // does not stop execution.
            success = false;
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
        return success;
    }


    /// <summary>
    /// Saves the current surface item from the form and returns true only when the item row and its
    /// field records were written. finish adds an edit note on updates; draft stores the item as
    /// inactive and skips child grids. Session keys, grid rebinding and the result text all depend
    /// on success.
    /// </summary>
    private bool PerformSave(bool finish = false, bool draft = false)
    {
        bool success = false;
        bool newSurface = false;
        oSurfaceItem surfaceItem = new oSurfaceItem();
        oUser user = new oUser();
        ArrayList sfdFinal = new ArrayList();

        try
        {
            // With no user in session, the blank oUser is used, so the creator and updater ids
            // come from its defaults.
            if (framework_library.utils.verifySession("user")) user = (oUser)Session["user"];

            if (SurfaceApp != null)
            {
                oSurface surface = SurfaceApp;

                // A stored item is updated unless IsClone is set. A clone, or the absence of a
                // current item, falls through to the insert branch, so a copy gets its own new
                // record.
                if (SurfaceAppItem != null && SurfaceAppItem.recId > 0 && IsClone == false)
                {

                    surfaceItem = SurfaceAppItem;
                    surfaceItem.dateUpdated = DateTime.Now;
                    surfaceItem.updatedBy = user.recId;
                    // A draft save marks the item inactive, and a normal save marks it active.
                    surfaceItem.isActive = !draft;
                    surfaceItem.isDeleted = false;

                    // SaveSurfaceForm receives sfdFinal and newSurface by reference to fill; the
                    // item row is only updated when it returns true.
                    if (SaveSurfaceForm(ref surfaceItem, ref sfdFinal, ref newSurface))
                    {
                        if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem))
                        {
                            // Field records are updated only after the item update succeeds. A
                            // failed item update leaves success false and skips everything that
                            // depends on it.
                            xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), sfdFinal);

                            int pageNumHasChanged = 0;
                            // The page number comes from a hidden input and falls back to 0 when
                            // blank or non-numeric. The page-size dropdown must hold an integer,
                            // or int.Parse throws.
                            int.TryParse(txbPageNumber.Value, out pageNumHasChanged);

                            int currentSurfaceEntries = int.Parse(ddSurfaceEntries.SelectedValue);

                            BindSurfaceGrid(pageNumHasChanged, currentSurfaceEntries);
                            BindSurfaceGridColumnFilters();

                            // The saved item becomes the current item, so the child save and later
                            // requests see it.
                            SurfaceAppItem = surfaceItem;
                            SurfaceAppItemId = surfaceItem.recId;

                            success = true;

                            this.lblResult.Text = "your item was updated successfully.";

                            if (finish)
                            {
                                //add notes 
                                if (!utils.verifySession("newItem") || Session["newItem"].ToString() != "saved")
                                {
                                    string mandatoryField = "";
                                    // The note records the name of the first active mandatory
                                    // protected field returned for this surface, or an empty
                                    // string if there is none.
                                    foreach (oSurfaceField _s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId.ToString() + "," + ((int)pNums.FieldType.MandatoryProtectedField).ToString() + ",1", ""))
                                    {
                                        mandatoryField = _s.surfaceFieldName;
                                        break;
                                    }

                                    oNote surfaceNote = new oNote();
                                    surfaceNote.moduleId = (int)pNums.Module.Surfaces;
                                    surfaceNote.typeId = (int)pNums.NoteType.SurfaceEdit;
                                    surfaceNote.entityId = SurfaceAppItemId;
                                    surfaceNote.title = "Surface Item Details Edited";
                                    surfaceNote.caption = "The surface item details were edited.";
                                    surfaceNote.dateSaved = DateTime.Now;
                                    surfaceNote.userIdSaved = user.recId;
                                    surfaceNote.isActive = true;
                                    surfaceNote.fieldName = mandatoryField;
                                    surfaceNote.recId = xData.SaveTyped("recId", typeof(oNote), surfaceNote);
                                }
                                else
                                    utils.disposeSession("newItem");
                            }
                        }
                    }
                }
                else //new record
                {
                    // A new item takes the current surface id, and createdBy comes from the
                    // session user.
                    surfaceItem.surfaceId = surface.recId;
                    surfaceItem.isActive = !draft;
                    surfaceItem.isDeleted = false;
                    surfaceItem.dateCreated = DateTime.Now;
                    surfaceItem.createdBy = user.recId;

                    if (SaveSurfaceForm(ref surfaceItem, ref sfdFinal, ref newSurface))
                    {
                        // The item is inserted first because its new recId must be copied into
                        // every field record before those records are inserted.
                        surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem);
                        if (surfaceItem.recId > 0)
                        {
                            foreach (oSurfaceFieldData sfd_ in sfdFinal)
                            {
                                sfd_.surfaceItemId = surfaceItem.recId;
                            }

                            xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), sfdFinal);

                            success = true;

                            int pageNumHasChanged = 0;
                            int.TryParse(txbPageNumber.Value, out pageNumHasChanged);

                            int currentSurfaceEntries = int.Parse(ddSurfaceEntries.SelectedValue);

                            BindSurfaceGrid(pageNumHasChanged, currentSurfaceEntries);
                            BindSurfaceGridColumnFilters();

                            SurfaceAppItem = surfaceItem;
                            SurfaceAppItemId = surfaceItem.recId;

                            this.lblResult.Text = "your item was created successfully.";

                            //move and link images
                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                // Images uploaded before the item existed are listed in session as
                                // ';'-separated entries of the form folder|fileName|fieldId. Each
                                // file is moved to a folder built from the part of the old path
                                // before its last separator, with the new item id appended. The
                                // matching field record then gets itemId + "/" + fileName, for
                                // example "85/scan.png" for item 85.
                                string lastFolderLoc, newFolder, fileNameNew, imgFieldX;
                                lastFolderLoc = string.Empty;
                                newFolder = string.Empty;
                                fileNameNew = string.Empty;
                                imgFieldX = string.Empty;
                                foreach (string str in Session["SurfaceItemImagesNotLinked"].ToString().Split(';'))
                                {
                                    lastFolderLoc = str.Split('|')[0];
                                    fileNameNew = str.Split('|')[1];
                                    imgFieldX = str.Split('|')[2];
                                    //move
                                    newFolder = lastFolderLoc.Substring(0, lastFolderLoc.LastIndexOf(Path.DirectorySeparatorChar) - 1) + surfaceItem.recId.ToString() + Path.DirectorySeparatorChar;
                                    utils.validateFolder(newFolder);
                                    // File.Move throws if the source is missing or the target file
                                    // already exists. The item is already stored at that point,
                                    // and the catch ends the rest of the save.
                                    File.Move(lastFolderLoc + fileNameNew, newFolder + fileNameNew);
                                    //link

                                    foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", surfaceItem.recId.ToString() + "," + imgFieldX, ""))
                                    {
                                        sfd.surfaceFieldValueChar = surfaceItem.recId.ToString() + "/" + fileNameNew;
                                        xData.UpdateTyped("recId", sfd.recId.ToString(), typeof(oSurfaceFieldData), sfd);
                                    }
                                }
                                // The session list is cleared only after every entry has been
                                // moved, so an exception midway keeps it for the next attempt.
                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            }

                            //update the items not linked
                            if (utils.verifySession("PatientDiagnosisItemsNotLinked"))
                            {
                                // Diagnosis and booking records created before the item had an id
                                // are held in session lists and now get its id. Both lists are
                                // cleared after this branch, whether or not the insert succeeded.
                                ArrayList patientDiagnosis = (ArrayList)Session["PatientDiagnosisItemsNotLinked"];
                                foreach (oMedicalPatientDiagnosis pDiaglinkTo in patientDiagnosis)
                                {
                                    pDiaglinkTo.surfaceItemId = surfaceItem.recId;
                                    xData.UpdateTyped("recId", pDiaglinkTo.recId.ToString(), typeof(oMedicalPatientDiagnosis), pDiaglinkTo);
                                }
                            }

                            if (utils.verifySession("PatientBookingItemsNotLinked"))
                            {
                                ArrayList patientBooking = (ArrayList)Session["PatientBookingItemsNotLinked"];
                                foreach (oMedicalPatientProcedureBooking pBook in patientBooking)
                                {
                                    pBook.surfaceItemId = surfaceItem.recId;
                                    xData.UpdateTyped("recId", pBook.recId.ToString(), typeof(oMedicalPatientProcedureBooking), pBook);
                                }
                            }

                            //add note
                            string mandatoryField = "";
                            foreach (oSurfaceField _s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId.ToString() + "," + ((int)pNums.FieldType.MandatoryProtectedField).ToString() + ",1", ""))
                            {
                                mandatoryField = _s.surfaceFieldName;
                                break;
                            }

                            oNote note = new oNote();
                            note.moduleId = (int)pNums.Module.Surfaces;
                            note.typeId = (int)pNums.NoteType.SurfaceNew;
                            note.entityId = SurfaceAppItemId;
                            note.title = "Surface Item Created";
                            note.caption = "A new surface item was created.";
                            note.dateSaved = DateTime.Now;
                            note.userIdSaved = user.recId;
                            note.isActive = true;
                            note.fieldName = mandatoryField;
                            note.recId = xData.SaveTyped("recId", typeof(oNote), note);

                            // Marks that a new item was just created; the next finishing update
                            // reads this flag to avoid logging a second note.
                            Session["newItem"] = "saved";

                            // When SaveSurfaceForm reported a new surface and this form belongs to
                            // a stored parent item, a SaveParentSurfaceItem command carrying the
                            // parent id is bubbled up the control tree.
                            if (newSurface && ParentSurfaceItemId > 0)
                            {
                                CommandEventArgs SaveParentSurfaceItem = new CommandEventArgs("SaveParentSurfaceItem", ParentSurfaceItemId);
                                RaiseBubbleEvent(null, SaveParentSurfaceItem);
                            }
                        }

                    }

                    utils.disposeSession("PatientDiagnosisItemsNotLinked");
                    utils.disposeSession("PatientBookingItemsNotLinked");
                }

                //any items not linked; after a failed save they stay pending for the next one
                if (success && utils.verifySession("ImageMapItemsNotLinked"))
                {
                    // Image map items staged in session get the item id and are activated, in both
                    // the update and insert paths.
                    ArrayList imageMapItemsNotLinked = (ArrayList)Session["ImageMapItemsNotLinked"];
                    foreach (oImageMap _i in imageMapItemsNotLinked)
                    {
                        _i.surfaceItemId = surfaceItem.recId;
                        _i.isActive = true;
                        xData.UpdateTyped("recId", _i.recId.ToString(), typeof(oImageMap), _i);
                    }
                }
                if (success) utils.disposeSession("ImageMapItemsNotLinked");

                if (success && utils.verifySession("PatientComplaintItemsNotLinked"))
                {
                    ArrayList patientComplaint = (ArrayList)Session["PatientComplaintItemsNotLinked"];
                    foreach (oMedicalPatientComplaints pComplaintLinkTo in patientComplaint)
                    {
                        pComplaintLinkTo.surfaceItemId = surfaceItem.recId;
                        xData.UpdateTyped("recId", pComplaintLinkTo.recId.ToString(), typeof(oMedicalPatientComplaints), pComplaintLinkTo);
                    }
                }
                if (success) utils.disposeSession("PatientComplaintItemsNotLinked");

                //custom surface action
                if (success && SurfaceApp.surfaceActionId > 0)
                {
                    // Looks up the surface's configured action by id. Only an action named
                    // "Surface Save" runs, and it receives the surface, the current item, the user
                    // id and three application settings.
                    foreach (oSurfaceAction _a in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", SurfaceApp.surfaceActionId.ToString(), ""))
                    {
                        if (_a.action == "Surface Save")
                            xSurfaceCustomAction.SurfaceSave(SurfaceApp, SurfaceAppItem, user.recId, ConfigurationManager.AppSettings["WebAddy"], ConfigurationManager.AppSettings["admin"], ConfigurationManager.AppSettings["from"], 0);
                    }
                }

                //using code to update db, update database code last used date and count of number of times it has been used
                if (utils.verifySession("surfaceCodeUsed"))
                {
                    // Runs whether or not the save succeeded. Every active code of the session
                    // user gets lastUsed set to the number after the first character of
                    // Session["surfaceCodeUsed"]; for example, "C17" stores 17.
                    foreach (oSurfaceItemCode ic in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "userId,status", user.recId.ToString() + ",Active", ""))
                    {
                        int lastNumber = ic.lastUsed;
                        int.TryParse(Session["surfaceCodeUsed"].ToString().Substring(1), out lastNumber);
                        ic.lastUsed = lastNumber;
                        xData.UpdateTyped("recId", ic.recId.ToString(), typeof(oSurfaceItemCode), ic);
                    }
                }
                //update patient type
                SetPatientType("PatientType_PatientType_PatientType");

                //save child surface data
                if (success && !draft)
                {
                    //update child grid surface data values
                    SaveChildSurfaceData(surfaceItem.recId);
                }
            }
        }
        catch (Exception ex)
        {
            // An exception thrown after success was set leaves it true, so the caller can still
            // get true even though a later step failed.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }

        return success;
    }

    /// <summary>
    /// Applies bulkFields to one stored item: SaveBulkUpdate fills sfdFinal, then the item row and
    /// its field records are updated and an edit note is logged. Unlike PerformSave, it takes the
    /// user from handler.ReturnUser, marks the item active regardless of drafts, and neither
    /// rebinds grids nor touches session lists.
    /// </summary>
    protected bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
        bool success = false;
        try
        {
            oUser user = framework_business.handler.ReturnUser();
            item.dateUpdated = DateTime.Now;
            item.updatedBy = user.recId;
            item.isActive = true;
            item.isDeleted = false;

            ArrayList sfdFinal = new ArrayList();


            if (SaveBulkUpdate(item, bulkFields, ref sfdFinal))
            {
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item))
                {
                    // success becomes true once the item update succeeds, and it does not depend
                    // on the result of the field-record update.
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), sfdFinal);
                    success = true;

                    //add note
                    string mandatoryField = "";
                    // GetHashCode of an int is the int itself, so this matches the same mandatory
                    // protected field type that PerformSave uses for its notes.
                    foreach (oSurfaceField _s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId.ToString() + "," + ((int)pNums.FieldType.MandatoryProtectedField).GetHashCode().ToString() + ",1", ""))
                    {
                        mandatoryField = _s.surfaceFieldName;
                        break;
                    }

                    oNote surfaceNote = new oNote();
                    surfaceNote.moduleId = (int)pNums.Module.Surfaces;
                    surfaceNote.typeId = (int)pNums.NoteType.SurfaceEdit;
                    surfaceNote.entityId = item.recId;
                    surfaceNote.title = "Surface Item Details Edited";
                    surfaceNote.caption = "The surface item details were edited.";
                    surfaceNote.dateSaved = DateTime.Now;
                    surfaceNote.userIdSaved = user.recId;
                    surfaceNote.isActive = true;
                    surfaceNote.fieldName = mandatoryField;
                    surfaceNote.recId = xData.SaveTyped("recId", typeof(oNote), surfaceNote);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }

        return success;
    }
}
