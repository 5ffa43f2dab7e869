/*
 * Collects the values a user entered on a dynamically built surface form and persists them, and
 * loads a child surface into the hosting page. SaveBubbleData reads the field definitions and any
 * stored values for one surface item. It then finds each field's control in pnlSurfaceForm by the
 * field's name and turns the control's contents into one oSurfaceFieldData row per field. Along
 * the way it works out divide, lookup and sum fields, checks unique fields, raises controlled
 * counters and may send a registration email. All rows are then written in a single collection
 * save. PersistChildApp builds the child surface's .ascx when needed, loads it, wires it to this
 * control's ids and places it in placeholders found on the parent.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;
using System.Reflection;
using System.Collections;
using FieldType = framework_business.pNums.FieldType;

public partial class controls_surface_surface : ISurfaceBase
{
    #region methods


    #region save methods

    /// <summary>
    /// Returns false only when a unique Text or Number field holds a value that IsDuplicate
    /// reports, and it returns at that point without writing any field data. Controlled counters of
    /// fields handled earlier in the loop may already have been written through UpdateTyped by
    /// then. Every other path saves all rows and returns true. It reads and writes the mailSent
    /// field, so a checked EmailSent box on the form stops the registration email from being sent
    /// again.
    /// </summary>
    private bool SaveBubbleData(oSurfaceItem surfaceItem)
    {
        bool returnVal = true;
        ArrayList dataCollect = new ArrayList();
        // The field definitions for this surface are the rows every later step walks, both the
        // main loop and the inner loops that look up numerator, denominator and lookup source
        // fields.
        ArrayList fieldCollect = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString() ?? "", "sequence", "pal_", false);

        // Stored values are fetched for this surface and this item together, so a resave reuses
        // the rows already held for the item instead of starting from empty objects.
        DataTable dataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId.ToString() + "," + surfaceItem.recId.ToString(), "recId", "pal_", false);
        // Clone copies only the schema, so fieldRows can be refilled with one field's rows on each
        // pass of the loop.
        DataTable fieldRows = dataTable.Clone();

        //Only needed for calculated fields
        oSurfaceAction oActionD = new oSurfaceAction();
        // These start as fresh objects, so a field only matches an action through the recId of an
        // action found in the loop below.
        oSurfaceAction oActionL = new oSurfaceAction();
        oSurfaceAction oActionS = new oSurfaceAction();
        // Scans every action and keeps the matching one for each name. If two actions share a type
        // and name, the last one read wins. Type 1 covers Divide and Lookup, and type 6 covers
        // Sum.
        foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
        {
            if (action.actionType == 1)
            {
                if (action.action == "Divide") oActionD = action;
                else if (action.action == "Lookup") oActionL = action;
            }
            else if (action.actionType == 6)
            {
                if (action.action == "Sum") oActionS = action;
            }
        }
        //*Only needed for calculated fields

        //Needed for registration
        string firstNames = ""; string surname = ""; string email = ""; string patientId = ""; string mobileNo = ""; string registrationDate = "";
        //*Needed for registration

        foreach (oSurfaceField field in fieldCollect)
        {
            // A fresh object is what gets saved when the item has no stored row for this field
            // yet.
            oSurfaceFieldData sfData = new oSurfaceFieldData();
            // fieldRows is shared between iterations and has to be emptied first, or rows from the
            // previous field would be counted as this field's.
            fieldRows.Clear();
            EnumerableRowCollection<DataRow> query =
            from enVal in dataTable.AsEnumerable()
            where enVal.Field<int>("surfaceFieldID") == field.recId
            select enVal;

            // Copies only the stored rows whose surfaceFieldID equals this field's recId into the
            // cleared table.
            query.CopyToDataTable<DataRow>(fieldRows, LoadOption.OverwriteChanges);
            // Takes the first matching stored row, so its existing values carry over to any branch
            // below that leaves a value property untouched.
            foreach (oSurfaceFieldData fData in utils.ConvertDataTableToList(fieldRows, typeof(oSurfaceFieldData)))
            {
                sfData = fData;
                break;
            }

            // The ids are set even on a reused row. Label, Child and inactive fields skip the
            // switch but are still added to dataCollect with only these ids filled in.
            sfData.surfaceFieldID = field.recId;
            sfData.surfaceId = surfaceItem.surfaceId;
            sfData.surfaceItemId = surfaceItem.recId;
            //If field is a label or the surface is a child surface, it should not be stored.
            if (field.surfaceFieldTypeId != (int)FieldType.Label
                && field.surfaceFieldTypeId != (int)FieldType.Child
                && field.isActive)
            {
                // The stored type id is turned into the enum here. Any id that matches no case
                // falls through the switch, and the row is saved without new values.
                FieldType fieldType = (FieldType)Enum.ToObject(typeof(FieldType), field.surfaceFieldTypeId);

                switch (fieldType)
                {
                    case FieldType.Text:
                        #region text
                        // Every control is found by the field's surfaceFieldName, so a missing
                        // control silently leaves the row as loaded.
                        TextBox txt = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName));
                        if (txt != null)
                        {
                            // The duplicate check runs before the value is assigned, so a
                            // duplicate aborts the whole save rather than just this field.
                            if (field.isUnique)
                            {
                                string valuef = txt.Text;
                                if (IsDuplicate(sfData.surfaceItemId, field, valuef, false))
                                {
                                    returnVal = false;
                                    return returnVal;
                                }
                            }
                            sfData.surfaceFieldValueChar = txt.Text;

                            // These fixed field names feed the registration email sent after the
                            // loop. Any value that never appears on the form stays an empty
                            // string.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames") firstNames = txt.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname") surname = txt.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress") email = txt.Text;
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber") mobileNo = txt.Text;

                        }
                        #endregion
                        break;
                    case FieldType.Number:
                        #region numeric
                        TextBox numericTextBox = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName));
                        if (numericTextBox != null)
                        {
                            // The ParentSurfaceItemId field takes its value from the control's
                            // ParentSurfaceItemId property, not from the textbox.
                            if (field.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                // A field is a sum field when its action type is 6 and its action
                                // id is the Sum action's recId. actionValue must parse as an int
                                // naming the sum target.
                                if (field.actionType == 6
                                    && field.action == oActionS.recId)
                                {
                                    //*aggregated field
                                    int sumTarget = 0;
                                    if (Int32.TryParse(field.actionValue, out sumTarget))
                                    {
                                        // The sum is asked for this item's recId, with
                                        // actionSource passed alongside the target.
                                        decimal sumValD = xData.GetSurfaceAggregationSum(sumTarget, field.actionSource, surfaceItem.recId, false);
                                        int sumVal = 0;
                                        // The sum is cut down to a whole number for the integer
                                        // column, so 12.9 is stored as 12. A result that does not
                                        // parse as an int falls back to 0.
                                        decimal numSumVal = Math.Truncate(sumValD);
                                        if (!Int32.TryParse(numSumVal.ToString(), out sumVal))
                                            sumVal = 0;
                                        sfData.surfaceFieldValueNum = sumVal;
                                    }
                                    //*aggregated field
                                }
                                else
                                {
                                    if (field.isUnique)
                                    {
                                        string valuef = numericTextBox.Text;
                                        if (IsDuplicate(sfData.surfaceItemId, field, valuef, true))
                                        {
                                            returnVal = false;
                                            return returnVal;
                                        }
                                    }

                                    int val = 0;
                                    // Text that is not an integer is stored as 0, because the
                                    // result of TryParse is ignored.
                                    Int32.TryParse(numericTextBox.Text, out val);
                                    sfData.surfaceFieldValueNum = val;

                                    //if the surface field is controlled, update the controlled value appropriately
                                    if (field.isControlled)
                                    {
                                        // When the entered number goes above the field's
                                        // controlledValue, that stored value goes up by one and
                                        // the field definition is saved right away. For example,
                                        // controlledValue "5" and an entry of 9 give "6", not 9.
                                        if (val > Convert.ToInt32(field.controlledValue))
                                        {
                                            int cVal = 0;
                                            Int32.TryParse(field.controlledValue, out cVal);
                                            cVal++;
                                            field.controlledValue = cVal.ToString();
                                            xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
                                        }
                                    }

                                    // The patient number sent in the registration email is the
                                    // parsed integer, so unparsable input is sent as "0".
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber") patientId = val.ToString();
                                }
                            }
                            else if (field.surfaceFieldName == "ParentSurfaceItemId")
                            {
                                sfData.surfaceFieldValueNum = ParentSurfaceItemId;
                            }
                        }
                        #endregion
                        break;
                    case FieldType.Decimal:
                        #region decimal
                        TextBox decTextBox = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName));
                        if (decTextBox != null)
                        {
                            // Decimal fields pick one of three sources. A Sum action keeps the
                            // full decimal sum, a Divide action computes a ratio from other
                            // fields, and anything else parses the textbox.
                            if (field.actionType == 6
                                && field.action == oActionS.recId)
                            {
                                //*aggregated field
                                int sumTarget = 0;
                                // If actionValue is not an integer, the value stays as it was
                                // loaded.
                                if (Int32.TryParse(field.actionValue, out sumTarget))
                                {
                                    sfData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sumTarget, field.actionSource, surfaceItem.recId, false);
                                }
                                //*aggregated field
                            }
                            else if (field.actionType == 1
                                && field.action == oActionD.recId)
                            {
                                //*calculated field
                                decimal? numerator = null;
                                decimal? denominator = null;
                                // The numerator comes from the field whose recId equals
                                // actionSource. The denominator comes from the field whose recId
                                // equals actionValue parsed as an int, and only when that int is
                                // above zero. Both are read as decimals from the source fields'
                                // textboxes.
                                foreach (oSurfaceField crField in fieldCollect)
                                {
                                    //*selected value used to determine the calculated answer.
                                    int evalField = 0;
                                    // actionValue is reparsed on each pass, giving the same
                                    // evalField every time.
                                    Int32.TryParse(field.actionValue, out evalField);

                                    decimal tmpNum = 0;
                                    // The actionSource test comes first, so a field that matches
                                    // both ids only supplies the numerator.
                                    if (crField.recId == field.actionSource)
                                    {
                                        FieldType crFieldType = (FieldType)Enum.ToObject(typeof(FieldType), crField.surfaceFieldTypeId);
                                        switch (crFieldType)
                                        {
                                            case FieldType.Text:
                                                #region text
                                                TextBox nu = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (nu != null)
                                                {
                                                    if (decimal.TryParse(nu.Text, out tmpNum)) numerator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                            case FieldType.Decimal:
                                            case FieldType.Number:
                                                #region decimal
                                                TextBox txtNumerator = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (txtNumerator != null)
                                                {
                                                    if (decimal.TryParse(txtNumerator.Text, out tmpNum)) numerator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                        }
                                    }
                                    else if (evalField > 0 && crField.recId == evalField)
                                    {
                                        FieldType crFieldType = (FieldType)Enum.ToObject(typeof(FieldType), crField.surfaceFieldTypeId);
                                        switch (crFieldType)
                                        {
                                            case FieldType.Text:
                                                #region text
                                                TextBox dn = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (dn != null)
                                                {
                                                    if (decimal.TryParse(dn.Text, out tmpNum)) denominator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                            case FieldType.Decimal:
                                            case FieldType.Number:
                                                #region decimal
                                                TextBox txtDenominator = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (txtDenominator != null)
                                                {
                                                    if (decimal.TryParse(txtDenominator.Text, out tmpNum)) denominator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                        }
                                    }
                                }
                                // The ratio is used only when both sides parsed and the
                                // denominator is not zero. For example, 10 and 4 give 2.5, while a
                                // blank or zero denominator stores 0.
                                if (numerator.HasValue && denominator.HasValue && denominator != 0)
                                {
                                    sfData.surfaceFieldValueDecimal = (decimal)numerator / denominator.Value;
                                }
                                else
                                {
                                    sfData.surfaceFieldValueDecimal = (decimal)0.0;
                                }
                                //*calculated field
                            }
                            else
                            {
                                decimal decVal = 0;
                                // Unparsable text stores 0.
                                decimal.TryParse(decTextBox.Text, out decVal);
                                sfData.surfaceFieldValueDecimal = decVal;
                            }
                        }
                        #endregion
                        break;
                    case FieldType.Choice_Many_List:
                        #region ddl
                        DropDownList ddl = (DropDownList)(pnlSurfaceForm.FindControl(field.surfaceFieldName));

                        if (ddl != null)
                        {
                            // A field with a relationalObject other than empty or "0" stores the
                            // selected value as text. Otherwise the selection is a lookup id, and
                            // a companion textbox named "reason" plus the field name can add free
                            // text.
                            if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                            {
                                sfData.surfaceFieldValueChar = ddl.SelectedValue.ToString();
                            }
                            else
                            {
                                //dropdown will be only have values
                                int lookupid = 0;
                                // A selected value that is not an integer becomes lookup id 0.
                                Int32.TryParse(ddl.SelectedValue, out lookupid);
                                sfData.surfaceFieldLookupID = lookupid;

                                TextBox reason = (TextBox)(pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName));
                                if (reason != null) sfData.surfaceFieldValueChar = reason.Text;
                            }
                        }
                        #endregion
                        break;
                    case FieldType.Choice_Many_Checkbox_List:
                        #region cbl
                        // The control is a ListBox. Its selected item values are joined with
                        // commas, so items 3 and 7 become "3,7", and no selection stores an empty
                        // string.
                        ListBox cbl = (ListBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName));

                        if (cbl != null)
                        {
                            string val = string.Empty;
                            foreach (ListItem li in cbl.Items)
                            {
                                if (li.Selected)
                                {
                                    if (val == string.Empty)
                                        val = li.Value.ToString();
                                    else val = (val + "," + li.Value);
                                }
                            }
                            sfData.surfaceFieldValueChar = val;
                        }
                        #endregion
                        break;
                    case FieldType.Dateime:
                        #region datetime
                        TextBox dte = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName));

                        if (dte != null)
                        {
                            // An empty textbox leaves surfaceFieldValueDate as loaded, so clearing
                            // the field in the form does not clear the stored date.
                            if (dte.Text != string.Empty) sfData.surfaceFieldValueDate = utils.formatStringToDate(dte.Text);

                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate") registrationDate = dte.Text;

                        }
                        #endregion
                        break;
                    case FieldType.Boolean:
                        #region boolean
                        CheckBox chk = (CheckBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName));

                        if (chk != null)
                        {
                            // The box's state before this save is kept in mailSent, and then the
                            // box is forced to checked, so the stored value reads true. Because
                            // mailSent is set here, the email decision after the loop sees whether
                            // the mail had already gone out.
                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                            {
                                mailSent = chk.Checked;
                                chk.Checked = true;
                            }

                            sfData.surfaceFieldValueBool = chk.Checked;
                        }
                        #endregion
                        break;
                    case FieldType.Linked_app:
                        //not used anymore
                        break;
                    case FieldType.Choice_Single_Radio_Button_List:
                        #region rlb
                        RadioButtonList rbl = (RadioButtonList)(pnlSurfaceForm.FindControl(field.surfaceFieldName));

                        if (rbl != null)
                        {
                            // The selected value is kept as a lookup id, with 0 when nothing
                            // parses. A matching "reason" textbox adds optional text, as in the
                            // dropdown branch.
                            int lookupid = 0;
                            Int32.TryParse(rbl.SelectedValue, out lookupid);
                            sfData.surfaceFieldLookupID = lookupid;

                            TextBox reason = (TextBox)(pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName));
                            if (reason != null) sfData.surfaceFieldValueChar = reason.Text;
                        }
                        #endregion
                        break;
                    case FieldType.Alert:
                        break;
                    case FieldType.Html_editor:
                        #region html
                        // The HTML editor is a server-side textarea, so its Value holds the markup
                        // that gets stored.
                        HtmlTextArea txtarea = (HtmlTextArea)(pnlSurfaceForm.FindControl(field.surfaceFieldName));
                        if (txtarea != null)
                        {
                            sfData.surfaceFieldValueChar = txtarea.Value;
                        }
                        #endregion
                        break;
                    case FieldType.Readonly_textbox:
                        #region readonly
                        TextBox txtReadOnly = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName));
                        if (txtReadOnly != null)
                        {
                            // Readonly fields support the same Divide calculation as decimal
                            // fields, using the same numerator and denominator rules.
                            if (field.actionType == 1
                                && field.action == oActionD.recId)
                            {
                                //*calculated field
                                decimal? numerator = null;
                                decimal? denominator = null;
                                foreach (oSurfaceField crField in fieldCollect)
                                {
                                    //*selected value used to determine the calculated answer.
                                    int evalField = 0;
                                    Int32.TryParse(field.actionValue, out evalField);

                                    decimal tmpNum = 0;
                                    if (crField.recId == field.actionSource)
                                    {
                                        FieldType crFieldType = (FieldType)Enum.ToObject(typeof(FieldType), crField.surfaceFieldTypeId);
                                        switch (crFieldType)
                                        {
                                            case FieldType.Text:
                                                #region text
                                                TextBox nu = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (nu != null)
                                                {
                                                    if (decimal.TryParse(nu.Text, out tmpNum)) numerator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                            case FieldType.Decimal:
                                            case FieldType.Number:
                                                #region decimal
                                                TextBox txtNumerator = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (txtNumerator != null)
                                                {
                                                    if (decimal.TryParse(txtNumerator.Text, out tmpNum)) numerator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                        }
                                    }
                                    else if (evalField > 0 && crField.recId == evalField)
                                    {
                                        FieldType crFieldType = (FieldType)Enum.ToObject(typeof(FieldType), crField.surfaceFieldTypeId);
                                        switch (crFieldType)
                                        {
                                            case FieldType.Text:
                                                #region text
                                                TextBox dn = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (dn != null)
                                                {
                                                    if (decimal.TryParse(dn.Text, out tmpNum)) denominator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                            case FieldType.Decimal:
                                            case FieldType.Number:
                                                #region decimal
                                                TextBox txtDenominator = (TextBox)(pnlSurfaceForm.FindControl(crField.surfaceFieldName));
                                                if (txtDenominator != null)
                                                {
                                                    if (decimal.TryParse(txtDenominator.Text, out tmpNum)) denominator = tmpNum;
                                                }
                                                #endregion
                                                break;
                                        }
                                    }
                                }
                                if (numerator.HasValue && denominator.HasValue && denominator != (decimal)0.0)
                                {
                                    // The ratio is formatted back into the readonly textbox. For
                                    // example, 10 and 4 show "2.5" after formatting. Nothing here
                                    // sets a value property on sfData, so the row keeps whatever
                                    // was loaded.
                                    txtReadOnly.Text = utils.returnFormattedDecimal((numerator / denominator).ToString(), false);
                                }
                                else txtReadOnly.Text = "";
                                //*calculated field
                            }
                            else if (field.actionType == 1
                                && field.action == oActionL.recId)
                            {
                                //*lookup field
                                decimal tmp = (decimal)0.0;
                                bool valCaptured = false;
                                // The loop stops at the first field whose recId is the lookup's
                                // actionSource, whether or not its text parses.
                                foreach (oSurfaceField lField in fieldCollect)
                                {
                                    if (lField.recId == field.actionSource)
                                    {
                                        TextBox val = (TextBox)(pnlSurfaceForm.FindControl(lField.surfaceFieldName));
                                        if (val != null)
                                        {
                                            valCaptured = decimal.TryParse(val.Text, out tmp);
                                        }
                                        break;
                                    }
                                }
                                if (valCaptured)
                                {
                                    // CalculateLookup maps the source number to the text that is
                                    // stored. When the source did not parse, the stored text stays
                                    // as loaded.
                                    sfData.surfaceFieldValueChar = CalculateLookup(field, tmp);
                                }
                                //*lookup field
                            }
                            else if (field.actionType == 6
                                && field.action == oActionS.recId)
                            {
                                //*aggregated field
                                int sumTarget = 0;
                                // The sum is stored as a decimal, as in the Decimal branch, and a
                                // non-integer actionValue leaves the value as loaded.
                                if (Int32.TryParse(field.actionValue, out sumTarget))
                                    sfData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sumTarget, field.actionSource, surfaceItem.recId, false);
                                //*aggregated field
                            }
                            else
                            {
                                decimal val = 0;
                                // A plain readonly value is stored as a decimal when it parses.
                                // Otherwise it is kept as text, so "12.5" lands in the decimal
                                // column and "n/a" in the text column.
                                if (decimal.TryParse(txtReadOnly.Text, out val))
                                {
                                    sfData.surfaceFieldValueDecimal = val;
                                }
                                else
                                {
                                    sfData.surfaceFieldValueChar = txtReadOnly.Text;
                                }
                            }
                        }

                        #endregion
                        break;
                    case FieldType.Surface_address:
                        #region address
                        // An address is read from up to six textboxes named by the field name plus
                        // a digit from 1 to 6.
                        TextBox line1 = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + "1"));
                        TextBox line2 = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + "2"));
                        TextBox line3 = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + "3"));
                        TextBox line4 = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + "4"));
                        TextBox line5 = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + "5"));
                        TextBox line6 = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + "6"));

                        string addressVal = string.Empty;
                        if (line1 != null) addressVal = addressVal + "~1~" + line1.Text + "~|~"; else addressVal = addressVal + "~|~";
                        if (line2 != null) addressVal = addressVal + "~2~" + line2.Text + "~|~"; else addressVal = addressVal + "~|~";
                        if (line3 != null) addressVal = addressVal + "~3~" + line3.Text + "~|~"; else addressVal = addressVal + "~|~";
                        if (line4 != null) addressVal = addressVal + "~4~" + line4.Text + "~|~"; else addressVal = addressVal + "~|~";
                        if (line5 != null)
                        {
                            // An empty fifth line is stored as "South Africa".
                            if (line5.Text == string.Empty) addressVal = addressVal + "~5~South Africa~|~";
                            else addressVal = addressVal + "~5~" + line5.Text + "~|~";
                        }
                        else
                        {
                            addressVal = addressVal + "~|~";
                        }
                        if (line6 != null) addressVal = addressVal + "~6~" + line6.Text;
                        // Drops the trailing separator when line 6 is missing. With only line 6
                        // absent the value ends in "~|~" and those three characters are cut.
                        if (addressVal.Substring(addressVal.Length - 3).Equals("~|~") && addressVal.Length > 4)
                            addressVal = addressVal.Substring(0, addressVal.Length - 3);

                        sfData.surfaceFieldValueChar = addressVal;
                        #endregion
                        break;
                    case FieldType.surface_multichoice:
                        #region surface choice grid
                        // With alternateView set, the options come from a CheckBoxList. Each
                        // selected value is written as "value~R~~|~", with an empty companion
                        // text, and unselected items write nothing.
                        if (field.alternateView) //uses an alternate gui
                        {
                            CheckBoxList scl = (CheckBoxList)(pnlSurfaceForm.FindControl(field.surfaceFieldName));
                            if (scl != null)
                            {
                                string val = "";
                                foreach (ListItem cl in scl.Items)
                                {
                                    if (cl.Selected)
                                    {
                                        val = val + cl.Value.ToString() + "~R~" + "" + "~|~";
                                    }
                                }
                                sfData.surfaceFieldValueChar = val;
                            }
                        }
                        else
                        {
                            // The default view is a Panel of CheckBoxes. Controls of other types,
                            // such as the companion textboxes, are skipped by the exact type test.
                            Panel scl = (Panel)(pnlSurfaceForm.FindControl(field.surfaceFieldName));
                            if (scl != null)
                            {
                                string val = "";
                                foreach (Control control in scl.Controls)
                                {
                                    if (control.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox chkOption = (CheckBox)control;
                                        if (chkOption.Checked)
                                        {
                                            string optionId = "";
                                            string value = "";
                                            // The option id is the part of the checkbox ID after
                                            // its last underscore, and its free text comes from a
                                            // sibling textbox named ID plus "Text". For example, a
                                            // checked "opt_42" with text "x" adds "42~R~x~|~".
                                            if (chkOption.ID.LastIndexOf("_") > 0)
                                            {
                                                optionId = chkOption.ID.Substring(chkOption.ID.LastIndexOf("_") + 1);
                                                TextBox txtValue = (TextBox)(chkOption.Parent.FindControl(chkOption.ID + "Text"));
                                                if (txtValue != null) value = value + txtValue.Text;
                                            }
                                            val = val + optionId + "~R~" + value + "~|~";
                                        }
                                        else
                                        {
                                            // An unchecked box still adds "~R~~|~" with no option
                                            // id, so the panel's order of checkboxes shows up as
                                            // segments in the stored string.
                                            val = val + "~R~" + "" + "~|~";
                                        }
                                    }
                                }
                                sfData.surfaceFieldValueChar = val;
                            }
                        }
                        #endregion
                        break;
                    #region special functions
                    // These field types hold no user input. Their rows are still saved carrying
                    // only the ids set above.
                    case FieldType.At:
                    case FieldType.Document:
                    case FieldType.Map:
                    case FieldType.log_divider:
                    case FieldType.Tick:
                    case FieldType.Cross:
                    case FieldType.Back_To_Start_Screen:
                    case FieldType.Save_and_New:
                    case FieldType.Save_and_Back:
                    case FieldType.Check_for_response:
                    case FieldType.Print_Button:
                    case FieldType.Forgot_Password_Link:
                    case FieldType.Navigate_Referral:
                        break;
                        #endregion
                }
            }
            // Every field definition adds exactly one row, even when no value was captured for it.
            dataCollect.Add(sfData);
        }

        // The email and userId depend on a "user" object in Session. Without one, no mail is sent
        // and userId stays 0.
        int userId = 0;
        if (utils.verifySession("user"))
        {
            oUser user = (oUser)Session["user"];
            // The email goes only to users of type 1, and only when mailSent is false. It uses the
            // values collected from the fixed PatientInformation field names, and whatever
            // SendRegistrationEmail returns becomes the new mailSent.
            if (user.userType == 1 && !mailSent)
            {
                //send mail
                mailSent = SendRegistrationEmail(firstNames, surname, email, patientId, mobileNo, registrationDate);
            }

            userId = user.recId;
        }

        // Each row is given the item's recId again just before the save, the same value assigned
        // when the row was built.
        foreach (oSurfaceFieldData sFieldData in dataCollect)
        {
            sFieldData.surfaceItemId = surfaceItem.recId;
        }

        // All rows go through one collection save, after every field has been processed and the
        // email step has run.
        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), dataCollect, "pal_", false);

        returnVal = true;

        return returnVal;
    }

    #endregion
    #region child surface method

    /// <summary>
    /// Runs only when ChildAppItem is set, and works from the surface definitions whose recId
    /// equals ChildAppItem.surfaceId. Any exception is passed to the shared handler along with the
    /// session user, and the user is redirected to the error page.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            if (ChildAppItem != null)
            {
                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // The child control is built as an .ascx file the first time it is needed, so
                    // LoadControl below finds a file to load.
                    if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                    {
                        BuildControl(surface);
                    }

                    ISurfaceBase surfaceControl = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                    // The ID joins the surface name and the child item's recId, so each child item
                    // gets its own control ID.
                    surfaceControl.ID = surface.name + ChildAppItem.recId.ToString();
                    surfaceControl.SurfaceApp = surface;
                    // The child is linked to this control's own item and surface as its parent.
                    // These properties are set before the control is placed and reloaded.
                    surfaceControl.ParentSurfaceItemId = SurfaceAppItemId;
                    surfaceControl.ParentSurfaceId = SurfaceApp.recId;
                    surfaceControl.SurfaceAppItem = ChildAppItem;
                    surfaceControl.SurfaceAppItemId = ChildAppItem.recId;
                    surfaceControl.IsClone = ChildIsClone;
                    surfaceControl.IsChildSurface = true;

                    // The child's modal panel is hidden when present.
                    Panel pnl = (Panel)surfaceControl.FindControl("pnlSurfaceFieldModal");
                    if (pnl != null) pnl.Visible = false;

                    string subId = string.Empty;
                    // A child opened from a surface that is already a child goes into the
                    // placeholders ending in "Sub" and is marked as a sub-child. A top-level
                    // surface uses the plain names.
                    if (IsChildSurface)
                    {
                        subId = "Sub";
                        surfaceControl.IsSubChildSurface = true;
                    }


                    // The placeholder, title label and UpdatePanel are looked up on the parent
                    // control, not inside this one.
                    PlaceHolder plc = (this.Parent.FindControl("plcChildApp" + subId) as PlaceHolder);
                    Label lblTitle = (this.Parent.FindControl("lblChildAppTitle" + subId) as Label);
                    UpdatePanel up = (this.Parent.FindControl("upChildApp" + subId) as UpdatePanel);
                    if (plc != null)
                    {
                        // The placeholder is cleared first, so only one child surface shows at a
                        // time. The child is added before ReloadControl is called, then the
                        // UpdatePanel is refreshed and the child grid is bound for the child
                        // surface id.
                        plc.Controls.Clear();
                        plc.Controls.Add(((Control)surfaceControl));
                        lblTitle.Text = surface.surface;
                        surfaceControl.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);
                        up.Update();
                        BindChildGrid(ChildAppItem.surfaceId);
                    }
                }
            }
        }

        catch (Exception ex)
        {
            exception.HandleException
            (
                "surface:",
                MethodBase.GetCurrentMethod().Name,
                 ex,
                Session["user"],
                true
            );

            // The false argument means the current response is not ended at this call.
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #endregion
}
