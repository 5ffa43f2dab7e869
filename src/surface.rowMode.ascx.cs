/*
 * Switches one repeater row of a surface grid between edit and display mode, and gathers the row's
 * field values into field-data objects. SetRowMode loads the surface's field definitions and this
 * item's stored field values. It sets the row's action links and header captions, and hides the
 * action links of every other row while this one edits. For each field with stored data it either
 * fills the input control from the stored value (edit) or reads the control back into an
 * oSurfaceFieldData and refreshes the display and sort labels. In both modes it appends that
 * object to the caller's surfaceData list; any exception is logged and the response is redirected
 * to the error page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using System.Collections;
using framework_library;



public partial class controls_surface_surface : framework_business.ISurfaceBase {

	/// <summary>
	/// editMode true shows the row's inputs and fills them from stored values; false hides them and
	/// copies their contents into the field-data objects. surfaceData is passed by ref but only
	/// appended to, one object per field that has at least one stored data row. Fields without
	/// stored rows add nothing and leave their controls untouched.
	/// </summary>
	private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData) {
        try {
            // Field definitions for the item's surface; the loop below walks them in the order
            // this call returns them, and each definition decides which controls of the row are
            // touched.
            var fields= xData.GetTypedByCriteriaSpecific("recId",
                typeof(oSurfaceField),
                "surfaceId",
                surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);


            // All stored values for this single item come back as one DataTable, filtered on
            // surfaceId and surfaceItemId. The values are comma-joined in the same order as the
            // column list, so surfaceId 5 and item 42 give "5,42".
            var fieldData=xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId",
                surfaceItem.surfaceId.ToString() + "," + surfaceItem.recId.ToString(), "recId", "pal_", false);
            // Clone copies only the schema, giving an empty table with the same columns that is
            // refilled for each field below.
            DataTable dtFieldDataUnique=fieldData.Clone();
            Label label = null;
            
            // A row template may lack any of these links, so every use below is null-checked.
            LinkButton editLink = (LinkButton)repeaterItem.FindControl("lnkEdit");
            LinkButton saveLink = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            LinkButton deleteLink = (LinkButton)repeaterItem.FindControl("lnkRemove");
            LinkButton cancelLink = (LinkButton)repeaterItem.FindControl("lnkCancel");
            LinkButton viewLink=(LinkButton)repeaterItem.FindControl("lnkView");
            // The header cells are searched for inside the first control of the repeater's first
            // child, which the lookup expects to be the header row. The Edit and Delete column
            // captions follow the mode of the row being changed.
            HtmlTableCell thEditCell=(HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDeleteCell=(HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");
            // Edit mode shows Save and Cancel and hides Edit, Delete and View on this row; the
            // else branch reverses each toggle. Hiding is done with the noShow CSS class, so these
            // links stay in the control tree and are still rendered.
            if(editMode)
            {
                if(thEditCell!=null)
                    thEditCell.InnerText="Save";
                if(thDeleteCell!=null)
                   thDeleteCell.InnerText="Cancel";
                if (label != null)
                    label.AddCssClass("noShow");

                

                if (editLink != null)
                    editLink.AddCssClass("noShow");
                
                if (saveLink != null)
                    saveLink.RemoveCssClass("noShow");
                
                if (deleteLink != null)
                    deleteLink.AddCssClass("noShow");
                
                if (cancelLink != null)
                    cancelLink.RemoveCssClass("noShow");
                
                if (viewLink != null)
                    viewLink.AddCssClass("noShow");
            }
            else
            {
                  if(thEditCell!=null)
                    thEditCell.InnerText="Edit";
                if(thDeleteCell!=null)
                   thDeleteCell.InnerText="Delete";
                
                if (label != null)
                    label.RemoveCssClass("noShow");
                
                if (editLink != null)
                    editLink.RemoveCssClass("noShow");
                
                if (saveLink != null)
                    saveLink.AddCssClass("noShow");
                
                
                if (deleteLink != null)
                    deleteLink.RemoveCssClass("noShow");
                
                
                if (cancelLink != null)
                    cancelLink.AddCssClass("noShow");

                if (viewLink != null)
                    viewLink.RemoveCssClass("noShow");
            }
            // Every other row loses its Edit, Remove and View links while this row is in edit
            // mode, so no other row offers those actions until this row leaves edit mode and they
            // are restored.
            foreach (RepeaterItem rItem in ((Repeater)repeaterItem.Parent).Items)
            {
                if (rItem != repeaterItem)
                {
                    LinkButton linkEdit = (LinkButton)rItem.FindControl("lnkEdit");
                    LinkButton linkRemove = (LinkButton)rItem.FindControl("lnkRemove");
                    LinkButton viewLinkBtn=(LinkButton)rItem.FindControl("lnkView");
                    if (editMode)
                    {
                        if (linkEdit != null)
                            linkEdit.AddCssClass("noShow");
                        if (linkRemove != null)
                            linkRemove.AddCssClass("noShow");
                        if (viewLinkBtn != null)
                            viewLinkBtn.AddCssClass("noShow");
                    }
                    else
                    {
                        if (linkEdit != null)
                            linkEdit.RemoveCssClass("noShow");
                        if (linkRemove != null)
                            linkRemove.RemoveCssClass("noShow");
                        if (viewLinkBtn != null)
                            viewLinkBtn.RemoveCssClass("noShow");
                    }
                }
            }
            foreach (oSurfaceField field in fields)
            {
              // Clearing before each field keeps rows of the previous field out of this field's
              // Rows[0] reads.
              dtFieldDataUnique.Clear();
              // Rows are matched on surfaceFieldID equal to the definition's recId; a field with
              // recId 7 keeps only data rows whose surfaceFieldID is 7.
              var matchingRows=  fieldData.AsEnumerable().Where(enVal => enVal.Field<int>("surfaceFieldID") == field.recId);
              matchingRows.CopyToDataTable(dtFieldDataUnique, LoadOption.OverwriteChanges);
          
                // Converts the copied rows to oSurfaceFieldData objects; when the field has no
                // stored rows the list is empty and the field is skipped entirely.
                foreach (oSurfaceFieldData unqSurfaceFieldData in utils.ConvertDataTableToList(dtFieldDataUnique, typeof(oSurfaceFieldData)))
                {
                    // The keys are set from the definition and the item rather than taken from the
                    // converted columns, so the appended entry points at this field and this row.
                    unqSurfaceFieldData.surfaceFieldID = field.recId;
                    unqSurfaceFieldData.surfaceId = surfaceItem.surfaceId;
                    unqSurfaceFieldData.surfaceItemId = surfaceItem.recId;
                    // The row's plain label for the field is hidden while editing and shown
                    // otherwise. This runs for every field with data, even those the type filter
                    // below skips.
                    label = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                    if (editMode )
                    {
                        if (label != null)
                            label.AddCssClass("noShow");
                    }
                    else
                    {
                        if (label != null)
                            label.RemoveCssClass("noShow");
                    }
                    
                    // Only active grid fields whose type id is outside the listed set get their
                    // controls synchronised; a field named ParentSurfaceItemId is handled whatever
                    // its flags or type. Fields failing the test are still appended below,
                    // carrying their stored values.
                    if ((field.isGrid && field.isActive && field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2 && field.surfaceFieldTypeId != 16 && field.surfaceFieldTypeId != 12 &&
                        field.surfaceFieldTypeId != 10 && field.surfaceFieldTypeId != 24 && field.surfaceFieldTypeId != 18 &&
                        field.surfaceFieldTypeId != 28 && field.surfaceFieldTypeId != 22 && field.surfaceFieldTypeId != 14
                        && field.surfaceFieldTypeId != 11 && field.surfaceFieldTypeId != 29 && field.surfaceFieldTypeId != 23
                        && field.surfaceFieldTypeId != 21 && field.surfaceFieldTypeId != 19 && field.surfaceFieldTypeId != 13
                        && field.surfaceFieldTypeId != 27) || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // Each handled field has a display label and a separate lblToSort label.
                        // Both get the same value, except that boolean fields set only the sort
                        // label, to Yes or No.
                        Label sortLabel = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label displayLabel = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                        // The numeric type id is converted to the enum without validation; an id
                        // with no matching case falls through the switch and changes nothing.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            // Edit fills the textbox from the stored char value, or empty when
                            // none; display copies the textbox back into the object. Labels get
                            // HTML-encoded text, so markup in the value shows as plain text.
                            case pNums.FieldType.fieldTypeText:
                                TextBox textBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textBox != null)
                                {
                                    if (editMode)
                                    {
                                        textBox.RemoveCssClass("noShow");
                                        string text = String.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = dtFieldDataUnique.Rows[0]["surfaceFieldValueChar"].ToString();
                                        textBox.Text = text;
                                        sortLabel.Text = HttpUtility.HtmlEncode(text);
                                        displayLabel.Text = HttpUtility.HtmlEncode(text);
                                    }
                                    else
                                    {
                                        textBox.AddCssClass("noShow");
                                        // The textbox content becomes the object's value, so the
                                        // entry appended for this field carries the edited text
                                        // rather than the stored one.
                                        unqSurfaceFieldData.surfaceFieldValueChar = textBox.Text;
                                        sortLabel.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                        displayLabel.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                    }
                                }

                                break;
                            // Same pattern as text, using the stored numeric value; numbers go to
                            // the labels unencoded.
                            case pNums.FieldType.fieldTypeNumber:
                                TextBox numberTextBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (numberTextBox != null)
                                {
                                    if (editMode)
                                    {
                                        numberTextBox.RemoveCssClass("noShow");
                                        string text = String.Empty;
                                    
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = dtFieldDataUnique.Rows[0]["surfaceFieldValueNum"].ToString();
                                        numberTextBox.Text = text;
                                        sortLabel.Text = text;
                                        displayLabel.Text = text;
                                    }
                                    else
                                    {
                                        numberTextBox.AddCssClass("noShow");
                                        int numberValue = 0;
                                        // A failed parse leaves 0, so input such as "12a" or an
                                        // empty box stores 0 and both labels show "0".
                                        int.TryParse(numberTextBox.Text, out numberValue);
                                        unqSurfaceFieldData.surfaceFieldValueNum = numberValue;
                                        sortLabel.Text = unqSurfaceFieldData.surfaceFieldValueNum.ToString();
                                        displayLabel.Text = unqSurfaceFieldData.surfaceFieldValueNum.ToString();
                                    }
                                }

                                break;
                            // Stored decimal text is shown raw in edit mode. On leaving edit mode
                            // an unparseable entry becomes 0m, and both labels show
                            // utils.returnFormattedDecimal's output for the parsed value, which
                            // can differ from what was typed.
                            case pNums.FieldType.fieldTypeMoney:
                                TextBox moneyTextBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (moneyTextBox != null)
                                {
                                    if (editMode)
                                    {
                                        moneyTextBox.RemoveCssClass("noShow");
                                        string text = String.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = dtFieldDataUnique.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        moneyTextBox.Text = text;
                                        sortLabel.Text = text;
                                        displayLabel.Text = text;
                                    }
                                    else
                                    {
                                        moneyTextBox.AddCssClass("noShow");
                                        decimal moneyValue = 0m;
                                        decimal.TryParse(moneyTextBox.Text, out moneyValue);
                                        unqSurfaceFieldData.surfaceFieldValueDecimal = moneyValue;
                                        displayLabel.Text = utils.returnFormattedDecimal(Convert.ToString(
                                            unqSurfaceFieldData.surfaceFieldValueDecimal), prefix: false);
                                        sortLabel.Text = utils.returnFormattedDecimal(Convert.ToString(
                                           unqSurfaceFieldData.surfaceFieldValueDecimal), prefix: false);
                                    }
                                }

                                break;
                            // The stored surfaceFieldLookupID is selected only if an item with
                            // that value exists. Otherwise the list keeps its current selection,
                            // and the labels show that item's text.
                            case pNums.FieldType.fieldTypeLookup:
                                DropDownList lookupDropDown = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                if (lookupDropDown != null)
                                {
                                    if (editMode)
                                    {
                                        lookupDropDown.RemoveCssClass("noShow");
                                        string text = String.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = dtFieldDataUnique.Rows[0]["surfaceFieldLookupID"].ToString();
                                        if (lookupDropDown.Items.FindByValue(text) != null)
                                            lookupDropDown.SelectedValue = text;
                                        displayLabel.Text = HttpUtility.HtmlEncode(lookupDropDown.SelectedItem.Text);
                                        sortLabel.Text = HttpUtility.HtmlEncode(lookupDropDown.SelectedItem.Text);

                                    }
                                    else
                                    {
                                        lookupDropDown.AddCssClass("noShow");
                                        int selectedValue = 0;
                                        // A non-numeric selected value stores 0 as the lookup id.
                                        int.TryParse(lookupDropDown.SelectedValue, out selectedValue);
                                        unqSurfaceFieldData.surfaceFieldLookupID = selectedValue;
                                        displayLabel.Text = HttpUtility.HtmlEncode(lookupDropDown.SelectedItem.Text);
                                        sortLabel.Text = HttpUtility.HtmlEncode(lookupDropDown.SelectedItem.Text);
                                    }
                                }

                                break;
                            // No stored value is read here. The selection is rebuilt from the
                            // display label's text, split on ';', and each trimmed part selects
                            // every list item whose trimmed text equals it. For the label "Red;
                            // Blue", items "Red" and "Blue" are selected. Leaving edit mode only
                            // hides the list and writes nothing into the object.
                            case pNums.FieldType.fieldTypeLookupMulti:
                                ListBox lookupListBox = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (lookupListBox != null)
                                {
                                    if (editMode)
                                    {
                                        String lbl = displayLabel.Text; 
                                        
                                       // Clearing first keeps selections left from an earlier edit
                                       // from surviving alongside the label's values.
                                       lookupListBox.ClearSelection();
                                       string[] splitlbl=lbl.Split(';');
                                       foreach(string itm in splitlbl)
                                       {
                                        foreach(ListItem nitm in lookupListBox.Items)
                                        {
                                            if(nitm.Text.Trim()==itm.Trim())
                                                nitm.Selected=true;
                                        }
                                       }
                                       // This type uses Visible instead of the noShow class, so
                                       // when hidden the list box is not rendered at all.
                                       lookupListBox.Visible=true;
                                        
                                       
                                    }
                                    else
                                    {
                                        lookupListBox.Visible=false;
                                    }
                                }

                                break;
                            case pNums.FieldType.fieldTypeDate:
                                TextBox dateTextBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (dateTextBox != null)
                                {
                                    // The date textbox sits in a wrapper element whose whole class
                                    // attribute is replaced, so any other classes on it are
                                    // dropped; edit mode shows the wrapper and display mode adds
                                    // noShow.
                                    HtmlGenericControl parentControl = (HtmlGenericControl)dateTextBox.Parent;
                                    if (parentControl != null)
                                    {
                                        if (editMode)
                                        {
                                            parentControl.Attributes.Remove("class");
                                            parentControl.Attributes.Add("class", "input-group date");
                                        }
                                        else
                                        {
                                            parentControl.Attributes.Remove("class");
                                            parentControl.Attributes.Add("class", "input-group date noShow");
                                        }
                                    }
                                    if (editMode)
                                    {
                                        dateTextBox.RemoveCssClass("noShow");
                                        string text = string.Empty;
                                        // The stored date is converted through its string form and
                                        // rendered as dd/MM/yyyy, day before month, for the
                                        // textbox and both labels.
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = Convert.ToDateTime(dtFieldDataUnique.Rows[0]["surfaceFieldValueDate"].ToString())
                                                .ToString("dd/MM/yyyy");
                                        dateTextBox.Text = text;
                                        displayLabel.Text = text;
                                        sortLabel.Text = text;
                                    }
                                    else
                                    {
                                        dateTextBox.AddCssClass("noShow");
                                        // An empty box leaves the object's stored date and both
                                        // labels unchanged. Otherwise utils.formatStringToDate
                                        // parses the text, and the labels show the result again as
                                        // dd/MM/yyyy.
                                        if (dateTextBox.Text != string.Empty)
                                        {
                                            unqSurfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(dateTextBox.Text);
                                            displayLabel.Text = unqSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            sortLabel.Text = unqSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }


                                    }
                                }

                                break;
                             case pNums.FieldType.fieldTypeBoolean:
                                // The control under the field name may be a server CheckBox or an
                                // HtmlInputCheckBox, told apart by its runtime type name; both
                                // branches do the same work with each type's own API. A second
                                // lblchk checkbox mirrors the value for display.
                                if (repeaterItem.FindControl(field.surfaceFieldName)?.GetType().Name == "CheckBox")
                                {
                                    CheckBox checkBox = (CheckBox) repeaterItem.FindControl(field.surfaceFieldName);
                                    CheckBox lblchkControl = (CheckBox) repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (checkBox != null && lblchkControl!=null)
                                    {
                                        // Visible ties the editable checkbox to the mode, so
                                        // outside edit mode it is not rendered and only the lblchk
                                        // copy shows.
                                        checkBox.Visible=editMode;
                                        if (editMode)
                                        {
                                            lblchkControl.AddCssClass("noShow");
                                            checkBox.RemoveCssClass("noShow");
                                            bool value = false;
                                            // The stored boolean is read from its string form with
                                            // Convert.ToBoolean; with no data row the box defaults
                                            // to unchecked.
                                            if (dtFieldDataUnique.Rows.Count > 0)
                                                value =
                                                    Convert.ToBoolean(dtFieldDataUnique.Rows[0]["surfaceFieldValueBool"].ToString()
                                                        );
                                            checkBox.Checked = value;
                                            lblchkControl.Checked = value;
                                            if (value)
                                                sortLabel.Text = "Yes";
                                            else
                                                sortLabel.Text = "No";

                                        }
                                        else
                                        {
                                            lblchkControl.RemoveCssClass("noShow");
                                            checkBox.AddCssClass("noShow");
                                            // The editable checkbox's Checked state becomes the
                                            // object's value and is mirrored to the display copy.
                                            unqSurfaceFieldData.surfaceFieldValueBool = checkBox.Checked;
                                            lblchkControl.Checked = checkBox.Checked;
                                            if (unqSurfaceFieldData.surfaceFieldValueBool)
                                                sortLabel.Text = "Yes";
                                            else
                                                sortLabel.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName)?.GetType().Name == "HtmlInputCheckBox")
                                {
                                // Here visibility is set by writing or removing the whole class
                                // attribute, so any other class on these inputs is overwritten.
                                HtmlInputCheckBox checkBox = (HtmlInputCheckBox) repeaterItem.FindControl(field.surfaceFieldName);
                                HtmlInputCheckBox lblchkControl = (HtmlInputCheckBox) repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                if (checkBox != null && lblchkControl != null)
                                {
                                    checkBox.Visible = editMode;
                                    if (editMode)
                                    {
                                        lblchkControl.Attributes.Add("class", "noShow");
                                        checkBox.Attributes.Remove("class");
                                        bool value = false;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            value =
                                                Convert.ToBoolean(dtFieldDataUnique.Rows[0]["surfaceFieldValueBool"].ToString()
                                                    );
                                        checkBox.Checked = value;
                                        lblchkControl.Checked = value;
                                        if (value)
                                            sortLabel.Text = "Yes";
                                        else
                                            sortLabel.Text = "No";

                                    }
                                    else
                                    {
                                        lblchkControl.Attributes.Remove("class");
                                        checkBox.Attributes.Add("class", "noShow");
                                        unqSurfaceFieldData.surfaceFieldValueBool = checkBox.Checked;
                                        lblchkControl.Checked = checkBox.Checked;
                                        if (unqSurfaceFieldData.surfaceFieldValueBool)
                                            sortLabel.Text = "Yes";
                                        else
                                            sortLabel.Text = "No";
                                    }
                                }
                                }
                                break;
                            case pNums.FieldType.fieldTypeMemo:
                                // Edit fills the textarea from the stored char value; display
                                // copies its Value back into surfaceFieldValueChar and shows it
                                // HTML-encoded in both labels.
                                HtmlTextArea htmlText = (HtmlTextArea)repeaterItem.FindControl(field.surfaceFieldName);
                                
                                
                                if (htmlText != null)
                                {

                                    
                                    if (editMode)
                                    {
                                        // Every noShow substring is removed from the existing
                                        // class, keeping the rest. Leaving edit mode instead sets
                                        // the class to noShow alone.
                                        if (htmlText.Attributes["class"] != null)
                                            htmlText.Attributes["class"] = htmlText.Attributes["class"].Replace("noShow", "");
                                        string htmlVal = string.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            htmlVal = dtFieldDataUnique.Rows[0]["surfaceFieldValueChar"].ToString();
                                        htmlText.Value = htmlVal;
                                        displayLabel.Text = HttpUtility.HtmlEncode(htmlVal);
                                        sortLabel.Text = HttpUtility.HtmlEncode(htmlVal);
                                    }
                                    else
                                    {
                                        htmlText.Attributes.Add("class", "noShow");
                                        unqSurfaceFieldData.surfaceFieldValueChar =htmlText.Value;
                                        displayLabel.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                        sortLabel.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                    }
                                }
                                break;
                        }
                    }
                    // Runs in both modes and also for fields the type filter skipped; in edit mode
                    // the appended object still holds the values converted from the stored row.
                    surfaceData.Add(unqSurfaceFieldData);
                    // Leaves the inner loop after the first data row, matching the Rows[0] reads
                    // above, so each field adds at most one entry even if several stored rows
                    // match.
                    break;
                }

            }
        }
        catch (Exception ex)
        {
            // Any failure, such as a failed cast or conversion, goes to the shared handler with
            // the method name and the Session user. Control changes and entries already added to
            // surfaceData stay as they were.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"],
                true);
            // Passing false redirects without ending the response immediately, so processing
            // continues after this method returns.
            Response.Redirect("/error", false);
        }
    }
}
