/*
 * Fills the read-only view of one surface item: it loads the surface's active field definitions
 * and the item's stored values, then writes each value into the matching view control, found by an
 * id built from a prefix, an optional child number and the field name. Surface actions are loaded
 * first, so that fields set up with a Sum, Divide or Lookup action can be computed rather than
 * read from stored data. After the field loop, attachments and notes are bound and the top-level
 * tabs are restored and made visible. Any exception is logged and the response is sent to the
 * error page.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// When isChild is true, every control id gets the item's surfaceId as an extra segment, so the
    /// same field names can be found again in a nested copy of the view. Fields of a type that has
    /// no case in the switch below are left untouched.
    /// </summary>
    protected void PopulateSurfaceView(oSurfaceItem _surfaceItem, bool isChild = false)
    {
        // One try covers the whole method, so a failure in any lookup, cast or dynamic call stops
        // the rest of the population and goes to the catch, which redirects. Controls already
        // filled before the failure keep their values.
        try
        {
            // Stays empty for a top-level item, so ids read like "lblv" + name. For a child with
            // surfaceId 42 and field "Notes", the label id becomes "lblv42Notes".
            string cChildNum = "";
            if (isChild) cChildNum = _surfaceItem.surfaceId.ToString();

            // Asks for the surface's field definitions with two criteria columns and a matching
            // comma-joined value string, for example "42,1" for surfaceId 42 and isActive 1,
            // sorted by sequence. The order matters because later fields can read values that
            // earlier ones set.
            DataTable surfaceFieldsTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive",
                 _surfaceItem.surfaceId.ToString() + "," + 1.ToString(), "sequence", "pal_", false);
            // Stored values for this item are loaded once, here, and each field case below scans
            // this list for the first entry whose surfaceFieldID equals the field's recId.
            ArrayList surfaceDataArray = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId",
                 _surfaceItem.surfaceId.ToString() + "," + _surfaceItem.recId.ToString(), "recId", "pal_", false);

            // The field table is turned into a list of oSurfaceField so the loop below, and the
            // Lookup action's search for its source field, can work with typed objects.
            ArrayList fieldList = utils.ConvertDataTableToListParallel(surfaceFieldsTable, typeof(oSurfaceField));

            // The edit button carries the item's recId, so its command handler can tell which item
            // to open for editing.
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();

            // A fresh oUser is the fallback when there is no user in the session, so the access
            // checks below never read from a null reference.
            oUser cUser = new oUser();
            if (utils.verifySession("user")) cUser = (oUser)Session["user"];

            // Editing is offered only when the user's type is at or above the grid's edit access
            // level. For example, a userType of 2 against an editAccessType of 3 hides the button.
            btnEdit.Visible = (cUser.userType >= MainGridOptions.editAccessType);

            // The three action objects start out as new instances rather than null, so the later
            // comparisons against their recId always have an object to read, even when no matching
            // action exists.
            oSurfaceAction surfaceActionDivide = new oSurfaceAction();
            oSurfaceAction surfaceActionLookup = new oSurfaceAction();
            oSurfaceAction surfaceActionSum = new oSurfaceAction();

            // Load Surface Actions
            foreach (oSurfaceAction sAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                // Load Surface Action Divide Values
                if (sAction.actionType == (int)pNums.ActionType.rcDivide)
                {
                    // Within the Divide action type, the action name picks which slot is filled.
                    // Because the loop keeps going, a later action with the same name replaces an
                    // earlier one.
                    if (sAction.action == "Divide")
                        surfaceActionDivide = sAction;
                    else if (sAction.action == "Lookup")
                        surfaceActionLookup = sAction;
                }
                else if (sAction.actionType == (int)pNums.ActionType.rcSum)
                {
                    // Only an action named "Sum" in the Sum type is kept. The single
                    // surfaceActionSum is then shared by the Number, Decimal and SearchTextBox
                    // cases.
                    if (sAction.action == "Sum")
                        surfaceActionSum = sAction;
                }            
            }

            // Each active field is handled in sequence order. Sections only have their visibility
            // set, and every other kind is dispatched on its type id.
            foreach (oSurfaceField sField in fieldList)
            {
                // Both open and closed sections are wrapped in a "divv" container in the form
                // panel. The container is hidden when the user's type is below the section's
                // access level.
                if (sField.surfaceFieldTypeId == (int)pNums.SurfaceFieldType.Section || sField.surfaceFieldTypeId == (int)pNums.SurfaceFieldType.ClosedSection)
                {
                    // The container's id uses the same child-number rule as the labels, so a child
                    // section is looked up as "divv" + surfaceId + name.
                    Control cHideControl = pnlSurfaceForm.FindControl("divv" + cChildNum + sField.surfaceFieldName); //form
                    // A section with no rendered container is skipped quietly.
                    if (cHideControl != null) cHideControl.Visible = (cUser.userType >= sField.accessLevel);
                }

                // Plain Fields entries and open Sections carry no value to show, so they are
                // skipped. A ClosedSection still goes on to the switch, where it does something
                // only if its type id matches one of the cases.
                if (sField.surfaceFieldTypeId != (int)pNums.SurfaceFieldType.Fields && sField.surfaceFieldTypeId != (int)pNums.SurfaceFieldType.Section)
                {
                    // The surface field type id is read as a FieldType. Enum.ToObject does not
                    // throw for an undefined number, so an unknown id simply matches no case.
                    pNums.FieldType fType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId);
                    // Nearly every case follows the same pattern: find the view control, clear it,
                    // then take the first stored value for this field. An item with no stored
                    // value therefore shows an empty control rather than a leftover value from an
                    // earlier render.
                    switch (fType)
                    {
                        // A relational field shows a label and value drawn from somewhere else:
                        // the item's last editor, the item's timestamp, or a field of another
                        // surface.
                        case pNums.FieldType.rcField:
                            // Both strings start empty, so if no relational row is found the label
                            // and value controls are cleared rather than left with old text.
                            string cFieldLabel = string.Empty, cFieldValue = string.Empty;
                            // Set only by an image source field. It stops the value label from
                            // being written, because the image is shown as a background on a div
                            // instead.
                            bool hasImage = false;
                            // The relationalSurface value "user" names the person who last saved
                            // the item.
                            if (sField.relationalSurface == "user")
                            {
                                // The updater is used when updatedBy is positive, and the creator
                                // otherwise. For example, updatedBy 0 and createdBy 17 looks up
                                // user 17.
                                foreach (ovUserShared cUser2 in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId",
                                    (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString(), "", "pal_", false))
                                {
                                    // The label comes from this field's own display text, not from
                                    // the user record.
                                    cFieldLabel = sField.surfaceFieldDisplay;
                                    // If the lookup returns several rows, the last one wins
                                    // because the loop never breaks.
                                    cFieldValue = cUser2.userDisplay;
                                }
                            }
                            else if (sField.relationalSurface == "date") 
                            { 
                                // As with the user case, the label is this field's own display
                                // text.
                                cFieldLabel = sField.surfaceFieldDisplay;
                                // An update time after the cut-off means the item has been edited,
                                // so it is shown. Otherwise the creation time is used. The "g"
                                // format is the culture's short date plus short time.
                                cFieldValue = string.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1900, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
                            }
                            else
                            {
                                // Here relationalSurface and relationalFields are used as the
                                // surfaceId and recId of the source field definition, joined into
                                // one comma-separated value string.
                                foreach (oSurfaceField sFieldOrg in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId",
                                    sField.relationalSurface.ToString() + "," + sField.relationalFields.ToString(), "", "pal_", false))
                                {
                                    // The label is the source field's display text, while the
                                    // value is formatted below according to the source field's
                                    // type.
                                    cFieldLabel = sFieldOrg.surfaceFieldDisplay;
                                    // Load Surface ItemDate for Form
                                    foreach (oSurfaceFieldData cFormData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId",
                                        sField.relationalSurface.ToString() + "," + sField.relationalFields.ToString() + "," + _surfaceItem.recId.ToString(), "", "pal_", false))
                                    {
                                        // The source field's type decides which stored column to
                                        // read. Source types with no case here leave the value
                                        // empty.
                                        pNums.FieldType cSurfaceFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sFieldOrg.surfaceFieldTypeId);
                                        switch (cSurfaceFieldType)
                                        {
                                            // Plain text and e-mail values are HTML-encoded,
                                            // because Label.Text is rendered as markup.
                                            case pNums.FieldType.rcTextBox:
                                            case pNums.FieldType.rcEMail:
                                                cFieldValue = HttpUtility.HtmlEncode(cFormData.surfaceFieldValueChar);
                                                break;
                                            // Editor content is passed on as stored.
                                            case pNums.FieldType.rcEditor:
                                                cFieldValue = cFormData.surfaceFieldValueChar;
                                                break;
                                            // Whole numbers use the default ToString of the
                                            // numeric column.
                                            case pNums.FieldType.rcNumber:
                                                cFieldValue = cFormData.surfaceFieldValueNum.ToString();
                                                break;
                                            case pNums.FieldType.rcDecimal:
                                                cFieldValue = cFormData.surfaceFieldValueDecimal.ToString();
                                                break;
                                            // Dates use the culture's short date pattern here,
                                            // unlike the fixed day/month/year format used by the
                                            // Date case further down.
                                            case pNums.FieldType.rcDate:
                                                cFieldValue = cFormData.surfaceFieldValueDate.ToShortDateString();
                                                break;
                                            case pNums.FieldType.rcImage:
                                                // The image div is looked up in the form panel as
                                                // "v" + child number + this field's name + "Div".
                                                HtmlGenericControl divFieldImage = (HtmlGenericControl)pnlSurfaceForm.FindControl(
                                                    "v" + cChildNum + sField.surfaceFieldName + "Div");
                                                if (divFieldImage != null)
                                                {
                                                    // When the stored file name is empty, the
                                                    // placeholder image is used.
                                                    string cFieldImagePath = "/images/placeholder.png";
                                                    if (cFormData.surfaceFieldValueChar != "") cFieldImagePath = "/upload/surface/" + cFormData.surfaceFieldValueChar;
                                                    // The picture is shown as an inline CSS background,
                                                    // so the div needs its size set by its own markup or
                                                    // styles.
                                                    divFieldImage.Style.Add("background-image", "url(" + cFieldImagePath + ")");
                                                }
                                                // This is set even when the div is missing, so an
                                                // image source never writes text into the value
                                                // label.
                                                hasImage = true;
                                                break;
                                            case pNums.FieldType.rcPicker:
                                                // The value is cleared first, and only the first
                                                // lookup row found is displayed.
                                                cFieldValue = "";
                                                foreach (oSurfaceLookup cLookUpData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", cFormData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                                {
                                                    cFieldValue = cLookUpData.display;
                                                    break;
                                                }
                                                break;
                                        }
                                    }
                                }
                            }

                            // Surface Field Label
                            Label fieldLabelView1 = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName + "Label");
                            // A missing label control is skipped, so the layout can leave out the
                            // label for a relational field.
                            if (fieldLabelView1 != null)
                            {
                                fieldLabelView1.Text = cFieldLabel;
                            }

                            // For an image source the value label is left alone, because the image
                            // div already shows it.
                            if (!hasImage)
                            {
                                // Surface Field Value
                                Label fieldValueView1 = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName + "Value");
                                if (fieldValueView1 != null)
                                {
                                    fieldValueView1.Text = cFieldValue;
                                }
                            }
                            break;
                        // Single-line text is HTML-encoded because the label renders its Text as
                        // markup. The first stored value for the field wins.
                        case pNums.FieldType.rcTextBox:
                            Label fieldView = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldView != null)
                            {
                                fieldView.Text = "";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    // Values are matched on surfaceFieldID against the field
                                    // definition's recId, and the loop stops at the first match.
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        fieldView.Text = HttpUtility.HtmlEncode(cFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        // A number field either shows a computed sum or its own stored
                        // whole-number value.
                        case pNums.FieldType.rcNumber:
                            Label fieldViewNum = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewNum != null)
                            {
                                fieldViewNum.Text = "";
                                // A sum is shown only when the field's action type is Sum and its
                                // action id matches the loaded Sum action. Every other number
                                // field falls back to its stored value.
                                if (sField.actionType == (int)pNums.ActionType.rcSum && sField.action == surfaceActionSum.recId)
                                {
                                    int actionTable = 0;
                                    // actionValue holds the id of the table to sum over. If it
                                    // does not parse as an integer, the label stays empty.
                                    if (Int32.TryParse(sField.actionValue, out actionTable))
                                    {
                                        // The source column comes from actionSource, and the
                                        // item's recId is passed along with it to the aggregation
                                        // call.
                                        decimal cSum = xData.GetSurfaceAggregationSum(actionTable, sField.actionSource, _surfaceItem.recId);
                                        // The sum is rounded down to a whole number for display.
                                        // For example, 12.75 shows as "12" and -1.5 shows as "-2".
                                        fieldViewNum.Text = Math.Floor(cSum).ToString();
                                    }
                                }
                                else
                                {
                                    // Load Surface ItemDate for Form
                                    foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                    {
                                        if (sField.recId == cFieldData.surfaceFieldID)
                                        {
                                            fieldViewNum.Text = cFieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        // A decimal field uses the same sum-or-stored logic as a number field, but
                        // its result goes through the shared decimal formatter instead of being
                        // rounded down.
                        case pNums.FieldType.rcDecimal:
                            Label fieldViewDec = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewDec != null)
                            {
                                fieldViewDec.Text = "";
                                if (sField.actionType == (int)pNums.ActionType.rcSum && sField.action == surfaceActionSum.recId)
                                {
                                    int actionTable = 0;
                                    if (Int32.TryParse(sField.actionValue, out actionTable))
                                    {
                                        decimal cSum = xData.GetSurfaceAggregationSum(actionTable, sField.actionSource, _surfaceItem.recId);
                                        // The sum is turned into a string before formatting, so
                                        // the formatter receives the decimal's current-culture
                                        // text.
                                        fieldViewDec.Text = utils.returnFormattedDecimal(cSum.ToString());
                                    }
                                }
                                else
                                {
                                    // Load Surface ItemDate for Form
                                    foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                    {
                                        if (sField.recId == cFieldData.surfaceFieldID)
                                        {
                                            // The stored decimal is converted to a string and then
                                            // formatted the same way as a computed sum, so both
                                            // paths look the same.
                                            fieldViewDec.Text = utils.returnFormattedDecimal(Convert.ToString(cFieldData.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        // Radio and single pickers store a lookup id. The label shows that
                        // lookup's display text.
                        case pNums.FieldType.Radio:
                        case pNums.FieldType.rcPicker:
                            Label fieldViewPicker = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewPicker != null)
                            {
                                fieldViewPicker.Text = "";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        // Only the first lookup row is used, and the outer break
                                        // stops after the first stored value, so duplicate entries
                                        // are ignored.
                                        foreach (oSurfaceLookup cLookUpData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", cFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            fieldViewPicker.Text = cLookUpData.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        // A multi-select picker stores a comma-separated list of lookup ids and
                        // shows their display texts joined by ", ".
                        case pNums.FieldType.rcPickerMulti:
                            Label fieldViewPickerMult = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewPickerMult != null)
                            {
                                fieldViewPickerMult.Text = "";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        // For example, a stored "3,7" splits into "3" and "7", and
                                        // each id is looked up on its own.
                                        var lookupIdsCsv = cFieldData.surfaceFieldValueChar.ToString();
                                        var ids = lookupIdsCsv.Split(',');
                                        foreach (var lookupId in ids)
                                        {
                                            // The id string is passed as it stands. An id with no
                                            // lookup row adds nothing, and no separator is written
                                            // for it.
                                            foreach (oSurfaceLookup cLookUpData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_", false))
                                            {
                                                // The separator is added only after some text
                                                // already exists, so a value of "Red" followed by
                                                // "Blue" reads "Red, Blue" with no leading comma.
                                                if (fieldViewPickerMult.Text != "")
                                                    fieldViewPickerMult.Text += ", ";

                                                // With alternateView turned on, a lookup's custom
                                                // code is shown in place of its display text. A
                                                // lookup with an empty code still falls back to its
                                                // display text.
                                                if (sField.alternateView && cLookUpData.customCode != "")
                                                {
                                                    fieldViewPickerMult.Text += cLookUpData.customCode;
                                                }
                                                else {
                                                    fieldViewPickerMult.Text += cLookUpData.display;
                                                }
                                                
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                            break;
                        // Dates are shown in a fixed day/month/year format. A date on or before
                        // the cut-off counts as unset and leaves the label empty.
                        case pNums.FieldType.rcDate:
                            Label fieldViewDate = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewDate != null)
                            {
                                fieldViewDate.Text = "";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        if (cFieldData.surfaceFieldValueDate > new DateTime(1900, 1, 1))
                                            fieldViewDate.Text = cFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }
                            break;
                        // The address is stored as a single string and is rebuilt into a
                        // comma-separated line.
                        case pNums.FieldType.Surface_address:
                            Label fieldViewAddress = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewAddress != null)
                            {
                                fieldViewAddress.Text = "";
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    // For example, "~1~12 High St~|~~2~Leeds" splits into "~1~12
                                    // High St" and "~2~Leeds". Each part has its three-character
                                    // prefix removed, giving "12 High St, Leeds". A part whose
                                    // third character is not "~", such as "~10~x", is left out, as
                                    // is an empty part.
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        // Parts are stored as "~n~value" joined by "~|~".
                                        fieldViewAddress.Text = HttpUtility.HtmlEncode(string.Join(", ", cFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None)
                                            .Where(p => p.Length > 3 && p[0] == '~' && p[2] == '~').Select(p => p.Substring(3))));
                                        break;
                                    }
                                }
                            }
                            break;
                        // A checkbox shows "Yes" only when a stored value exists and is true. A
                        // missing value shows "No".
                        case pNums.FieldType.rcCheckBox:
                            Label fieldViewBool = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewBool != null)
                            {
                                fieldViewBool.Text = "No";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        if (cFieldData.surfaceFieldValueBool)
                                        {
                                            fieldViewBool.Text = "Yes";
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        // A child grid lists rows of another surface that belong to this item,
                        // bound into a Repeater inside the grid container.
                        case pNums.FieldType.rcChildGrid:
                            // Both the wrapper div and the grid container must be present.
                            // Otherwise the field is skipped.
                            HtmlGenericControl divChildGrid = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + cChildNum + sField.surfaceFieldName);
                            // For example, surfaceId 5 with field "Visits" at the top level gives
                            // "pnlSurfaceGrid_v5_Visits". A child view puts its child number in
                            // front of the 5.
                            HtmlGenericControl cGridContainer = (HtmlGenericControl)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + cChildNum + sField.surfaceId.ToString() + "_" + sField.surfaceFieldName);

                            if (divChildGrid != null && cGridContainer != null)
                            {
                                // Starts as an empty table, so it is never null when the repeater
                                // is bound.
                                DataTable cData = new DataTable();
                                // Get Surface ID for Relational Surface
                                int cChildSurfaceID = 0;
                                // relationalSurface holds the child surface's name here, and the
                                // first surface found with that name supplies the id.
                                foreach (oSurface cChildSurface in xData.GetTypedByCriteriaSpecific("recId",
                                    typeof(oSurface), "name", sField.relationalSurface, "", "pal_", false))
                                {
                                    cChildSurfaceID = cChildSurface.recId;
                                    break;
                                }
                                // Rows are loaded only when the child surface exists and the item
                                // already has a recId, since an unsaved item has no child rows to
                                // show.
                                if (cChildSurfaceID > 0 && _surfaceItem.recId > 0)
                                {
                                    // Data Child Grid - Method 1
                                    int childRowLimit = 0;
                                    // relationalValues gives the row limit. If it is not numeric,
                                    // TryParse sets the limit to 0, and that 0 is passed to the
                                    // procedure.
                                    int.TryParse(sField.relationalValues, out childRowLimit);

                                    // Both branches build the same three parameters and differ
                                    // only in which stored procedure is called. A controlled field
                                    // uses the summarized one.
                                    if (sField.isControlled)
                                    {
                                        List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                                        oDynamicParam dynamicParam = new oDynamicParam();
                                        dynamicParam.paramDisplayName = "SurfaceID";
                                        dynamicParam.paramObject = cChildSurfaceID;
                                        dynamicParams.Add(dynamicParam);

                                        dynamicParam = new oDynamicParam();
                                        dynamicParam.paramDisplayName = "ParentSurfaceItemId";
                                        dynamicParam.paramObject = _surfaceItem.recId;
                                        dynamicParams.Add(dynamicParam);

                                        dynamicParam = new oDynamicParam();
                                        dynamicParam.paramDisplayName = "RowLimit";
                                        dynamicParam.paramObject = childRowLimit;
                                        dynamicParams.Add(dynamicParam);

                                        // The parameter names must match what the procedure
                                        // expects, because they are passed by display name.
                                        cData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", dynamicParams, "pal_", false);
                                    }
                                    else
                                    {
                                        List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                                        oDynamicParam dynamicParam = new oDynamicParam();
                                        dynamicParam.paramDisplayName = "SurfaceID";
                                        dynamicParam.paramObject = cChildSurfaceID;
                                        dynamicParams.Add(dynamicParam);

                                        dynamicParam = new oDynamicParam();
                                        dynamicParam.paramDisplayName = "ParentSurfaceItemId";
                                        dynamicParam.paramObject = _surfaceItem.recId;
                                        dynamicParams.Add(dynamicParam);

                                        dynamicParam = new oDynamicParam();
                                        dynamicParam.paramDisplayName = "RowLimit";
                                        dynamicParam.paramObject = childRowLimit;
                                        dynamicParams.Add(dynamicParam);

                                        // The same three parameters, but calling the procedure
                                        // that is not summarized.
                                        cData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynamicParams, "pal_", false);
                                    }

                                    // Only the container's direct children are checked, so a
                                    // Repeater nested deeper inside it is not bound.
                                    foreach (Control cControlItem in cGridContainer.Controls)
                                    {
                                        // The exact type is compared, so a control that derives
                                        // from Repeater would not match this check.
                                        if (cControlItem.GetType() == typeof(System.Web.UI.WebControls.Repeater))
                                        {
                                            // Child Surface Data
                                            Repeater childGridRepeater = (Repeater)cControlItem;

                                            // Set Aggregate Values
                                            SetAggregates(cData, cChildSurfaceID);

                                            // Aggregates are set from the same table just before
                                            // binding, so totals and rows come from the same
                                            // result.
                                            childGridRepeater.DataSource = cData;
                                            childGridRepeater.DataBind();
                                        }
                                    }
                                }
                            }
                            break;
                        // A lookup field shows the display text of its stored lookup id, with the
                        // first match winning, like the picker case.
                        case pNums.FieldType.rcLookup:
                            Label fieldViewLook = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewLook != null)
                            {
                                fieldViewLook.Text = "";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup cLookUpData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", cFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            fieldViewLook.Text = cLookUpData.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        // Labels have no stored value, so there is nothing to fill.
                        case pNums.FieldType.rcLabel:
                            break;
                        // Editor fields are rendered as an HtmlTextArea rather than a Label, so
                        // the stored text is written to Value.
                        case pNums.FieldType.rcEditor:
                            HtmlTextArea fieldEditView = (HtmlTextArea)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldEditView != null)
                            {
                                fieldEditView.Value = "";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        fieldEditView.Value = cFieldData.surfaceFieldValueChar;
                                        break;
                                    }
                                }
                            }
                            break;
                        // A search text box can show a Lookup result computed from another field,
                        // a Sum, or its own stored value.
                        case pNums.FieldType.rcSearchTextBox:
                            Label fieldViewSearch = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewSearch != null)
                            {
                                fieldViewSearch.Text = "";
                                // The Lookup action reads the value of the field named by
                                // actionSource, turns it into a decimal, and passes it to
                                // CalculateLookup.
                                if (sField.actionType == (int)pNums.ActionType.rcDivide && sField.action == surfaceActionLookup.recId)
                                {
                                    // isNum stays false unless a source value is found and
                                    // converted, so a missing or non-numeric source leaves the
                                    // label empty.
                                    decimal actionValue = 0M;
                                    bool isNum = false;

                                    // The source field definition comes from the fields already
                                    // loaded, so its type decides which stored column to read.
                                    foreach (oSurfaceField surfaceActionField in fieldList)
                                    {
                                        if (surfaceActionField.recId == sField.actionSource)
                                        {
                                            foreach (oSurfaceFieldData surfaceFieldActionValue in surfaceDataArray)
                                            {
                                                if (surfaceActionField.recId == surfaceFieldActionValue.surfaceFieldID)
                                                {
                                                    // Number sources are turned into a string and parsed
                                                    // back as a decimal. Decimal sources are used as
                                                    // they are, and any other type has its text parsed.
                                                    if (surfaceActionField.surfaceFieldTypeId == (int)pNums.FieldType.rcNumber)
                                                        isNum = Decimal.TryParse(surfaceFieldActionValue.surfaceFieldValueNum.ToString(), out actionValue);
                                                    else if (surfaceActionField.surfaceFieldTypeId == (int)pNums.FieldType.rcDecimal)
                                                    {
                                                        isNum = true;
                                                        actionValue = surfaceFieldActionValue.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                        isNum = Decimal.TryParse(surfaceFieldActionValue.surfaceFieldValueChar, out actionValue);
                                                    // Only the first stored value for the source is
                                                    // used, and the outer break ends the search once the
                                                    // source field is found.
                                                    break;
                                                }
                                            }
                                            break;
                                        }
                                    }
                                    if (isNum)
                                    {
                                        // The text shown is whatever CalculateLookup returns for
                                        // this field and the resolved decimal.
                                        fieldViewSearch.Text = CalculateLookup(sField, actionValue);
                                    }
                                }
                                else if (sField.actionType == (int)pNums.ActionType.rcSum && sField.action == surfaceActionSum.recId)
                                {
                                    // Same as the Sum path for decimals: the table id is parsed
                                    // from actionValue, and the sum is formatted with the shared
                                    // formatter.
                                    int actionTable = 0;
                                    if (Int32.TryParse(sField.actionValue, out actionTable))
                                    {
                                        decimal cSum = xData.GetSurfaceAggregationSum(actionTable, sField.actionSource, _surfaceItem.recId);
                                        fieldViewSearch.Text = utils.returnFormattedDecimal(cSum.ToString());
                                    }
                                }
                                else
                                {
                                    // Load Surface ItemDate for Form
                                    foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                    {
                                        if (sField.recId == cFieldData.surfaceFieldID)
                                        {
                                            // A field tied to the Divide action shows its stored
                                            // text, HTML-encoded. Every other field shows its
                                            // stored decimal, formatted.
                                            if (sField.actionType == (int)pNums.ActionType.rcDivide && sField.action == surfaceActionDivide.recId)
                                                fieldViewSearch.Text = HttpUtility.HtmlEncode(cFieldData.surfaceFieldValueChar);
                                            else
                                                fieldViewSearch.Text = utils.returnFormattedDecimal(Convert.ToString(cFieldData.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        // A radio value can hold several entries joined by "~|~". Each entry may
                        // carry "~R~" followed by extra text, and only the part before "~R~" is
                        // used as the lookup id.
                        case pNums.FieldType.rcRadio:
                            Label fieldViewRadioMult = (Label)pnlSurfaceView.FindControl("lblv" + cChildNum + sField.surfaceFieldName);
                            if (fieldViewRadioMult != null)
                            {
                                fieldViewRadioMult.Text = "";
                                // Load Surface ItemDate for Form
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    // Empty stored text is skipped, which leaves the label
                                    // cleared. The loop does not break, so if there are several
                                    // matching records, the last non-empty one sets the text.
                                    if (sField.recId == cFieldData.surfaceFieldID && cFieldData.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string cResults = "";
                                        string[] cArrLookup = cFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        foreach (string cArrLookup1 in cArrLookup)
                                        {
                                            string cLookUpID = "";
                                            // For example, "12~R~abc~|~15" gives the ids "12" and
                                            // "15", and their display texts are joined as "Yes,
                                            // No".
                                            if (cArrLookup1.IndexOf("~R~") >= 0)
                                                cLookUpID = cArrLookup1.Substring(0, cArrLookup1.IndexOf("~R~"));
                                            else
                                                cLookUpID = cArrLookup1;
                                            // An id with no lookup row adds nothing, and the
                                            // separator is written only between texts that were
                                            // found.
                                            foreach (oSurfaceLookup cLookUpData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", cLookUpID, "", "pal_", false))
                                            {
                                                if (cResults == "")
                                                    cResults = cLookUpData.display;
                                                else
                                                    cResults = cResults + ", " + cLookUpData.display;
                                                break;
                                            }
                                        }
                                        fieldViewRadioMult.Text = cResults;
                                    }
                                }
                            }
                            break;
                        // The image div is taken from the form panel, and it gets either the
                        // uploaded file or the placeholder as its background.
                        case pNums.FieldType.rcImage:
                            HtmlGenericControl divImage = (HtmlGenericControl)pnlSurfaceForm.FindControl("v" + cChildNum + sField.surfaceFieldName + "Div");
                            if (divImage != null)
                            {
                                // The placeholder stays when there is no stored value or the
                                // stored file name is empty.
                                string cImagePath = "/images/placeholder.png";
                                foreach (oSurfaceFieldData cFieldData in surfaceDataArray)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        if (cFieldData.surfaceFieldValueChar != "")
                                            cImagePath = "/upload/surface/" + cFieldData.surfaceFieldValueChar;
                                        break;
                                    }
                                }
                                divImage.Style.Add("background-image", "url(" + cImagePath + ")");
                            }
                            break;
                        // A simulator field loads a module record through controlledValue and then
                        // either runs a client script or reloads a nested control with this
                        // field's data.
                        case pNums.FieldType.rcSimulator:
                            // Get Simulator Module 
                            string cSimModule = string.Empty, cSimControl = string.Empty, cSimDivId = string.Empty;
                            // If several modules match, the last one wins because the loop never
                            // breaks. With none, the three strings stay empty and the default
                            // branch looks for a control named "View".
                            foreach (oModule cModule in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", sField.controlledValue, "", "pal_", false))
                            {
                                cSimModule = cModule.module;
                                cSimControl = cModule.control;
                                // The nested control's id is the module's object name plus this
                                // field's name, and "View" is added to it below.
                                cSimDivId = cModule.objectName + sField.surfaceFieldName;
                            }

                            // A blank record stands in when nothing is stored, so the control
                            // always receives an object.
                            oSurfaceFieldData cSimData = new oSurfaceFieldData();
                            if (surfaceDataArray != null && surfaceDataArray.Count > 0)
                            {
                                // The data is filtered to this field's rows. The Cast expects
                                // every element to be an oSurfaceFieldData.
                                ArrayList cRetData = new ArrayList(
                                    surfaceDataArray.Cast<oSurfaceFieldData>()
                                    .Where(d => d.surfaceFieldID == sField.recId)
                                    .ToList()
                                );
                                // If more than one row matches, the last one is kept.
                                foreach (oSurfaceFieldData cFieldData in cRetData)
                                {
                                    if (sField.recId == cFieldData.surfaceFieldID)
                                    {
                                        cSimData = cFieldData;
                                    }
                                }
                            }

                            // A surfaceFieldID of 0 means no stored row was found. The blank
                            // record is then given the field, item and surface ids, so the control
                            // can treat it as new data for this item.
                            if (cSimData.surfaceFieldID == 0)
                            {
                                //new data record
                                cSimData.surfaceFieldID = sField.recId;
                                cSimData.surfaceItemId = _surfaceItem.recId;
                                cSimData.surfaceId = _surfaceItem.surfaceId;
                            }

                            // The module name decides how the data is shown: "BodyMap" through a
                            // client script, and every other module through a nested user control.
                            switch (cSimModule)
                            {
                                case "BodyMap":
                                    // The stored text is encoded for JavaScript, so it can sit
                                    // inside the single-quoted argument of the script call.
                                    string cBodyParts = HttpUtility.JavaScriptStringEncode(cSimData.surfaceFieldValueChar);

                                    // The script is registered under the key "SetupBodyParts", so
                                    // within one response only the first registration with that
                                    // key is emitted.
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + cBodyParts + "','1','1');", true);
                                    break;

                                default:
                                    // The control is typed as dynamic, so ReloadControl is
                                    // resolved at run time. A control without that method throws,
                                    // and the exception is caught by the outer handler.
                                    dynamic cSimTab = FindControl(cSimDivId + "View");

                                    if (cSimTab != null)
                                    {
                                        // The control receives the record, the field's
                                        // alternateView flag, and true.
                                        cSimTab.ReloadControl(cSimData, sField.alternateView, true);
                                    }
                                    break;
                            }
                            break;
                        // The only button handled here is the patient status button. For any other
                        // button, the control is found but left unchanged.
                        case pNums.FieldType.rcButton:
                            Button cButton = (Button)pnlSurfaceForm.FindControl("btnv" + cChildNum + sField.surfaceFieldName);
                            if (cButton != null)
                            {
                                if (sField.surfaceFieldName == "PatientProfile_PatientStatus")
                                {
                                    // Visit logs for the app item are read newest sign-in first,
                                    // and only the first row is used, because of the break below.
                                    foreach (oMedicalPatientVisitLog cPatientStatus in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId",
                                        base.SurfaceAppItemId.ToString(), "signInDate DESC", "pal_", false))
                                    {
                                        // A sign-out year at or below the cut-off means the visit
                                        // has not been closed, so the status shows as in progress.
                                        if (cPatientStatus.signOutDate.Year <= 1900)
                                        {
                                            // The colour classes are swapped so that exactly one
                                            // of success, warning or danger is left on the button.
                                            cButton.Text = "Status: In Progress";
                                            cButton.AddCssClass("btn-success");
                                            cButton.RemoveCssClass("btn-warning");
                                            cButton.RemoveCssClass("btn-danger");
                                        }
                                        else
                                        {
                                            // A closed latest visit shows as pending, with the
                                            // warning colour.
                                            cButton.Text = "Status: Pending";
                                            cButton.AddCssClass("btn-warning");
                                            cButton.RemoveCssClass("btn-success");
                                            cButton.RemoveCssClass("btn-danger");
                                        }
                                        // Stops after the newest log. With no logs at all, the
                                        // button keeps its markup text and classes.
                                        break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            // load attachments
            BindSurfaceAttachments(_surfaceItem.recId, true);

            ///Bind Notes        
            BindSurfaceNotes(_surfaceItem.recId, true);

            // The tabs are the top-level Fields entries, with parentId 0, of the app surface, not
            // of this item's surface, and they are ordered by sequence.
            ArrayList _surfaceTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                SurfaceApp.recId.ToString() + "," + 1.ToString() + "," + 0.ToString() + "," + ((int)pNums.SurfaceFieldType.Fields).ToString() + "", "sequence", "pal_", false);
            // The active tab is restored first, and visibility is set after that from the same tab
            // list.
            MaintainActiveTab(_surfaceTabs, true);
            SetTabsVisible(_surfaceTabs, true);
        }
        catch (Exception ex)
        {
            // The error is logged with the method name and the session user before the redirect.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            // Passing false means the current request is not ended at this point. The redirect
            // happens, but the code after it still runs.
            Response.Redirect("/error", false);
        }
    }
}
