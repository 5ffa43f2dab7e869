/*
 * Reads every active, non-heading field of a surface from the posted form controls and turns each
 * into an oSurfaceFieldData entry for the current surface item, appending them to the caller's
 * surfaceData list. The item's stored values are loaded first, so each entry starts from its saved
 * row and is then overwritten according to its field type. Some values are computed rather than
 * read: aggregate sums, the quotient of two other fields, lookups and controlled counters. Along
 * the way the method writes counters back to field definitions, can create a parent item for a new
 * child surface, saves uploaded images, records session values and may send a registration e-mail.
 * It returns false on a duplicate unique value or on any exception; an exception is logged before
 * a redirect to the error page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using framework_library.oLib;
using Telerik.Web.UI;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// Returns true when the form was read with no duplicate and no error. The ref
    /// createParentSurfaceItem is only ever set to true here, when a parent item record is created,
    /// and is never reset, so otherwise the caller's value survives. Entries added before an early
    /// false return stay in surfaceData.
    /// </summary>
    private Boolean SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
    {
        try
        {
            // This user decides two things at the end: whether the registration e-mail is sent and
            // whether the item is linked to the user. Creating a parent item takes its creator
            // from the session value instead.
            oUser user = handler.ReturnUser();
            // These are the field definitions for this surface. The main loop walks them in the
            // returned order, and the divide and lookup branches search this same list for their
            // source fields.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // Every stored value for this item is loaded in one table, queried with comma-joined
            // columns and values; for example, surfaceId 5 and recId 12 give
            // "surfaceId,surfaceItemId" and "5,12". A new item with no rows gives an empty table,
            // so each entry then starts as a new object.
            DataTable storedFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);
            // Clone copies only the schema, giving an empty table of the same shape that is reused
            // for each field to hold that field's stored rows.
            DataTable rowData = storedFieldData.Clone();
            // Each of these starts as a new object and is replaced when the action table holds a
            // matching entry. Fields are later compared against these recIds to choose the sum,
            // divide or lookup branch.
            var dividefunc = new oSurfaceAction();
            var lookupFunc = new oSurfaceAction();
            var sumfunc = new oSurfaceAction();
            // When several actions share a type and name, the last one returned wins, because each
            // match overwrites the previous one.
            foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                //select the needed actions
                if (action.actionType == (int)pNums.SurfaceField_ActionType.Branch)
                {
                    // Only Branch actions named "Divide" or "Lookup" and Summative actions named
                    // "Sum" are kept; every other action is ignored here.
                    if (action.action == "Divide")
                        dividefunc = action;
                    else if (action.action == "Lookup")
                        lookupFunc = action;
                }
                else if (action.actionType == (int)pNums.SurfaceField_ActionType.Summative)
                {
                    if (action.action == "Sum")
                        sumfunc = action;
                }
            }

            // These collect patient details from specific fields as the loop passes them, and are
            // handed to SendRegistrationEmail afterwards. A field that is absent from the surface
            // leaves its value empty.
            String basicPatientInfoFirstnames = "";
            String basicPatientInfoSurname = "";
            String basicPatientInfoEmail = "";
            String basicPatientInfoPatientNo = "";
            String basicPatientInfoMobile = "";
            String basicPatientInfoRegDate = "";

            foreach (oSurfaceField surfaceField in surfaceFields)
            {
                // Headings, sub-headings and inactive fields produce no entry at all, so
                // surfaceData can receive fewer entries than there are surfaceFields.
                if (surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Heading && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.SubHeading && surfaceField.isActive == true)
                {
                    // Starts as a new object and is replaced below by the field's stored row when
                    // one exists, so properties that no branch sets keep their saved values.
                    oSurfaceFieldData objData = new oSurfaceFieldData();
                    // Clearing before each copy keeps the previous field's rows out of rowData.
                    rowData.Clear();
                    IEnumerable<DataRow> queryRows = from enVal in storedFieldData.AsEnumerable()
                                                     where enVal.Field<int>("surfaceFieldID") == surfaceField.recId
                                                     select enVal;
                    // Copies only the rows whose surfaceFieldID matches this field into the
                    // cleared rowData.
                    queryRows.CopyToDataTable(rowData,LoadOption.OverwriteChanges);
                    // Only the first converted row is used; any further stored rows for the same
                    // field are ignored.
                    foreach (oSurfaceFieldData o in utils.ConvertDataTableToList(rowData, typeof(oSurfaceFieldData)))
                    {
                        objData = o;
                        break;
                    }

                    // The ids are set even on a reused stored row, so a new item's entries point
                    // at this surface, item and field.
                    objData.surfaceFieldID = surfaceField.recId;
                    objData.surfaceId = _surfaceItem.surfaceId;
                    objData.surfaceItemId = _surfaceItem.recId;
                    // Enum.ToObject does not reject an undefined number. Such a type matches no
                    // case below, and its entry is still added with only the ids and any stored
                    // values.
                    pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId);

                    switch (fieldType)
                    {

                        //single line
                        case pNums.FieldType.Textbox:
                            // Controls are found by field name. When no control has that name,
                            // nothing is read and the entry keeps its stored or default values;
                            // every case below follows this pattern.
                            TextBox txtTextBox = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (txtTextBox != null)
                            {
                                // For a unique text field, the duplicate check runs only while the
                                // item is active, so an inactive item saves the value unchecked. A
                                // duplicate stops the whole save with false.
                                if (surfaceField.isUnique)
                                {
                                    string textBoxVal = txtTextBox.Text;
                                    if (_surfaceItem.isActive)
                                    {
                                        if (IsDuplicate(objData.surfaceItemId, surfaceField, textBoxVal, false))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                // Text is stored unparsed in the character column. The four names
                                // below also feed the registration e-mail.
                                objData.surfaceFieldValueChar = txtTextBox.Text;
                                if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames") basicPatientInfoFirstnames = txtTextBox.Text;
                                if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_Surname") basicPatientInfoSurname = txtTextBox.Text;
                                if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress") basicPatientInfoEmail = txtTextBox.Text;
                                if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber") basicPatientInfoMobile = txtTextBox.Text;
                            }
                            break;

                        //integer
                        case pNums.FieldType.Number:
                            // A Number field takes one of three paths: an aggregate sum, the
                            // parent-item link, or the posted number, which a controlled counter
                            // may replace.
                            TextBox txtTextNumber = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (txtTextNumber != null)
                            {
                                // ParentSurfaceItemId is never taken from the posted text; the
                                // else branch below handles it.
                                if (surfaceField.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    // A Summative field whose action is the selected Sum action
                                    // ignores its textbox and stores a computed total.
                                    if (surfaceField.actionType == (int)pNums.SurfaceField_ActionType.Summative && surfaceField.action == sumfunc.recId) //For now 6 is sum
                                    {
                                        #region AGGREGATE SUM CALCULATION
                                        int surfaceIdSum = 0;
                                        // actionValue must parse as an integer surface id. When it
                                        // does not, no sum is computed and the stored or default
                                        // number remains.
                                        if (int.TryParse(surfaceField.actionValue, out surfaceIdSum))
                                        {
                                            // Sums the actionSource field of the surface named by
                                            // actionValue for this item, returning a decimal.
                                            decimal surfaceSumReturn = xData.GetSurfaceAggregationSum(surfaceIdSum, surfaceField.actionSource, _surfaceItem.recId, false);
                                            int returnVal = 0;
                                            // The total is cut toward zero and converted through
                                            // its string form, so 12.9 becomes 12 and -3.7 becomes
                                            // -3. A total beyond the int range fails to parse and
                                            // 0 is stored.
                                            decimal roundSumVal = Math.Truncate(surfaceSumReturn);
                                            if (!int.TryParse(roundSumVal.ToString(), out returnVal))
                                            {
                                                returnVal = 0;
                                            }
                                            objData.surfaceFieldValueNum = returnVal;
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        // Unlike the text check, this duplicate check runs whether
                                        // or not the item is active, and passes true as the last
                                        // argument.
                                        if (surfaceField.isUnique)
                                        {
                                            string textBoxVal = txtTextNumber.Text;
                                            if (IsDuplicate(objData.surfaceItemId, surfaceField, textBoxVal, true))
                                            {
                                                return false;
                                            }
                                        }
                                        int fieldVal = 0;
                                        // Text that is not an integer, such as empty, decimal or
                                        // too large, leaves fieldVal at 0.
                                        int.TryParse(txtTextNumber.Text, out fieldVal);


                                        // Once the posted number differs from the stored one, a
                                        // controlled field ignores it. Instead, the field
                                        // definition's counter is incremented, saved, stored in
                                        // the entry and written into the textbox. For example,
                                        // with counter "41", stored 41 and posted 0, the counter
                                        // becomes 42 and 42 is saved; a posted value equal to the
                                        // stored one is kept.
                                        if (surfaceField.isControlled && objData.surfaceFieldValueNum != fieldVal)//need to update the value in the surfaceFields collection for controlled values
                                        {
                                            int controlledVal = 0;
                                            // A counter that is empty or not numeric starts from
                                            // 0, so the first value issued is 1.
                                            int.TryParse(surfaceField.controlledValue, out controlledVal);
                                            controlledVal++;
                                            surfaceField.controlledValue = controlledVal.ToString();


                                            // The whole field definition is written back. Because
                                            // definitions are reloaded at the start of each call,
                                            // the next save on this surface counts on from the new
                                            // value.
                                            xData.UpdateTyped("recId", surfaceField.recId.ToString(), typeof(oSurfaceField), surfaceField, "pal_", false);//save new value back to surfaceField table

                                            objData.surfaceFieldValueNum = controlledVal;
                                            // Setting the textbox makes the page show the issued
                                            // number instead of the posted one.
                                            txtTextNumber.Text = controlledVal.ToString();
                                        }
                                        else
                                            objData.surfaceFieldValueNum = fieldVal;

                                        // The e-mail gets the stored number, the counter's when it
                                        // replaced the posted value above.
                                        if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber") basicPatientInfoPatientNo = objData.surfaceFieldValueNum.ToString();
                                    }
                                }
                                else if (surfaceField.surfaceFieldName == "ParentSurfaceItemId")
                                {
                                    // The parent link is set only for a new item, meaning recId 0
                                    // or less; an existing item keeps the parent id from its
                                    // stored row.
                                    if (_surfaceItem.recId <= 0)
                                    {
                                        int parentSurfaceItemId = 0;
                                        // A parent item is created only when this is a child
                                        // surface and no parent item id is known yet. Otherwise
                                        // the known ParentSurfaceItemId is used, which may be 0.
                                        if (this.ParentSurfaceItemId == 0 && this.IsChildSurface)
                                        {
                                            if (this.IsChildSurface && ParentSurfaceId == 0)
                                            {
                                                // This exception is caught by the method's own
                                                // handler, which logs it, redirects to the error
                                                // page and returns false.
                                                throw new Exception("The parent surface Id for the child surface " + this.SurfaceApp.name + " is 0.");
                                            }
                                            int userId = 0;
                                            // The creator is the session user when verifySession
                                            // accepts that value, otherwise 0.
                                            if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
                                            oSurfaceItem parentItem = new oSurfaceItem();
                                            parentItem.createdBy = userId;
                                            parentItem.dateCreated = DateTime.Now;
                                            // The parent record is created inactive and not
                                            // deleted. SaveTyped returns the new recId, which
                                            // becomes the link value.
                                            parentItem.isActive = false;
                                            parentItem.isDeleted = false;
                                            parentItem.surfaceId = ParentSurfaceId;
                                            parentItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), parentItem, "pal_", false);
                                            parentSurfaceItemId = parentItem.recId;
                                            // Keeping the new id on the control lets later calls
                                            // reuse it instead of creating another parent. The ref
                                            // flag reports to the caller that a parent record was
                                            // created.
                                            this.ParentSurfaceItemId = parentSurfaceItemId;
                                            createParentSurfaceItem = true;
                                        }
                                        else
                                        {
                                            parentSurfaceItemId = this.ParentSurfaceItemId;
                                        }
                                        objData.surfaceFieldValueNum = parentSurfaceItemId;
                                    }
                                }
                            }
                            break;

                        //float
                        case pNums.FieldType.Decimal:
                            // A Decimal field stores an aggregate sum, the quotient of two other
                            // fields, or the posted decimal.
                            TextBox txtTextFloat = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (txtTextFloat != null)
                            {
                                #region DIVIDE calculation

                                if (surfaceField.actionType == (int)pNums.SurfaceField_ActionType.Summative && surfaceField.action == sumfunc.recId) //For now 6 is sum
                                {
                                    int surfaceIdSum = 0;

                                    if (int.TryParse(surfaceField.actionValue, out surfaceIdSum))
                                    {
                                        // Unlike the Number case, the sum is stored in full in the
                                        // decimal column, with no truncation.
                                        objData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(surfaceIdSum, surfaceField.actionSource, _surfaceItem.recId, false);
                                    }
                                }
                                else if (surfaceField.actionType == (int)pNums.SurfaceField_ActionType.Branch && surfaceField.action == dividefunc.recId)
                                {
                                    // Both operands start null, meaning not found or not numeric;
                                    // either one still null leaves the result at 0.
                                    decimal? leftEquation = null;
                                    decimal? rightEquation = null;
                                    // The left operand is the field whose recId equals
                                    // actionSource, and the right operand is the field whose recId
                                    // equals actionValue parsed as an int. Both are read from
                                    // their posted textboxes, not from stored data.
                                    foreach (oSurfaceField val in surfaceFields)
                                    {//find the two decimal fields in the surface
                                        int surfIdFind = 0;
                                        // An actionValue that does not parse gives 0. Since the
                                        // right operand is only sought for a positive id, the
                                        // result is then 0.
                                        int.TryParse(surfaceField.actionValue, out surfIdFind);
                                        decimal returnnEquation = 0;
                                        // The if/else-if means a field matching actionSource is
                                        // never also taken as the right operand, even when
                                        // actionValue names the same field.
                                        if (val.recId == surfaceField.actionSource)
                                        {
                                            pNums.FieldType fieldTypeEquation = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), val.surfaceFieldTypeId);
                                            switch (fieldTypeEquation)
                                            {
                                                // Textbox, Number and Decimal source fields are all
                                                // read as decimal text; any other source type leaves
                                                // the operand null.
                                                case pNums.FieldType.Textbox:
                                                case pNums.FieldType.Number:
                                                    TextBox lefttxtTextNumber = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (lefttxtTextNumber != null)
                                                    {
                                                        if (decimal.TryParse(lefttxtTextNumber.Text, out returnnEquation))
                                                            leftEquation = returnnEquation;
                                                    }
                                                    break;
                                                case pNums.FieldType.Decimal:
                                                    TextBox lefttxtTextFloat = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (lefttxtTextFloat != null)
                                                    {
                                                        if (decimal.TryParse(lefttxtTextFloat.Text, out returnnEquation))
                                                            leftEquation = returnnEquation;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        //check to see if the second equation is not empty and it still needs to be set
                                        else if (surfIdFind > 0 && val.recId == surfIdFind)
                                        {//save the second value for caculation
                                            pNums.FieldType fieldTypeEquation = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), val.surfaceFieldTypeId);
                                            switch (fieldTypeEquation)
                                            {
                                                case pNums.FieldType.Textbox:
                                                case pNums.FieldType.Number:
                                                    TextBox righttxtTextNumber = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (righttxtTextNumber != null)
                                                    {
                                                        if (decimal.TryParse(righttxtTextNumber.Text, out returnnEquation))
                                                            rightEquation = returnnEquation;
                                                    }
                                                    break;
                                                case pNums.FieldType.Decimal:
                                                    TextBox righttxtTextFloat = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (righttxtTextFloat != null)
                                                    {
                                                        if (decimal.TryParse(righttxtTextFloat.Text, out returnnEquation))
                                                            rightEquation = returnnEquation;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    //can only divide when rvalue is not 0 or null
                                    if (leftEquation != null && rightEquation != null && rightEquation != 0)
                                        objData.surfaceFieldValueDecimal = (decimal)leftEquation / (decimal)rightEquation;
                                    else
                                        objData.surfaceFieldValueDecimal = 0;
                                }
                                else
                                {
                                    #endregion
                                    // Empty or unparsable text stores 0.
                                    decimal txtTextFloatOut;
                                    decimal.TryParse(txtTextFloat.Text, out txtTextFloatOut);
                                    objData.surfaceFieldValueDecimal = txtTextFloatOut;
                                }
                            }

                            break;

                        //lookup
                        case pNums.FieldType.Lookup:
                            DropDownList dropLookup = (DropDownList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (dropLookup != null)
                            {
                                // When relationalObject is neither empty nor "0", the selected
                                // value is kept as text. Otherwise it is parsed as an int lookup
                                // id (0 when not numeric), and an optional reason textbox supplies
                                // the character value.
                                if (surfaceField.relationalObject.Length > 0 && surfaceField.relationalObject != "0")
                                {
                                    objData.surfaceFieldValueChar = dropLookup.SelectedValue.ToString();
                                }
                                else
                                {
                                    int lookupVal = 0;
                                    int.TryParse(dropLookup.SelectedValue, out lookupVal);
                                    objData.surfaceFieldLookupID = lookupVal;

                                    // The reason textbox is named "reason" plus the field name, so
                                    // field "Pain" looks for "reasonPain". Without it, the
                                    // character column keeps its stored value.
                                    TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + surfaceField.surfaceFieldName);
                                    if (txtReason != null)
                                        objData.surfaceFieldValueChar = txtReason.Text;
                                }
                            }
                            break;

                        //listbox
                        case pNums.FieldType.ListBox:
                            ListBox lstList = (ListBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (lstList != null)
                            {
                                // Selected values are joined with commas in list order, so
                                // selecting values 3 and 7 gives "3,7". Nothing selected gives an
                                // empty string.
                                string listSelect = string.Empty;

                                foreach (ListItem item in lstList.Items)
                                {
                                    if (item.Selected)
                                    {
                                        if (listSelect == string.Empty)
                                            listSelect = item.Value.ToString();
                                        else
                                            listSelect = listSelect + "," + item.Value;
                                    }
                                }
                                objData.surfaceFieldValueChar = listSelect;
                            }

                            break;

                        //date
                        case pNums.FieldType.Datefield:
                            // Date text is converted by utils.formatStringToDate, while empty text
                            // is saved as 1900-01-01.
                            TextBox txtDate = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (txtDate != null)
                            {
                                //check that it is not blank
                                if (txtDate.Text != string.Empty)
                                {
                                    //check if year only - 1970 then set month:1 and day:1 with a resulting date 1970/01/01
                                    if (surfaceField.surfaceDateTypeId == (int)pNums.DateType.YearOnly)
                                        objData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text + "/01/01");
                                    else
                                        objData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);

                                }
                                else
                                    objData.surfaceFieldValueDate = new DateTime(1900, 1, 1);
                                // The e-mail receives the raw posted date text, not the converted
                                // date.
                                if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate") basicPatientInfoRegDate = txtDate.Text;
                            }
                            break;

                        //checkbox
                        case pNums.FieldType.Boolean:
                            CheckBox chkChecked = (CheckBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (chkChecked != null)
                            {
                                // The posted state of the e-mail-sent checkbox is copied to
                                // mailSent, then the box is forced checked, so this field is
                                // always saved as true. mailSent then decides below whether the
                                // registration e-mail still has to go out.
                                if (surfaceField.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    mailSent = chkChecked.Checked;
                                    chkChecked.Checked = true;
                                }
                                objData.surfaceFieldValueBool = chkChecked.Checked;
                            }

                            break;

                        //chart/picture
                        case pNums.FieldType.Image:
                            // Image and File fields read nothing here, so their entries carry only
                            // the ids and any stored values.
                            break;

                        //radiobutton
                        case pNums.FieldType.Radio:
                            RadioButtonList dropRadio = (RadioButtonList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (dropRadio != null)
                            {
                                // The selected radio value becomes the lookup id, or 0 when
                                // nothing is selected or it is not numeric. The same optional
                                // reason textbox as for lookups supplies the text.
                                int radioVal = 0;
                                int.TryParse(dropRadio.SelectedValue, out radioVal);
                                objData.surfaceFieldLookupID = radioVal;

                                TextBox txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + surfaceField.surfaceFieldName);
                                if (txtReason != null)
                                    objData.surfaceFieldValueChar = txtReason.Text;
                            }
                            break;

                        //file
                        case pNums.FieldType.File:
                            break;

                        //textarea
                        case pNums.FieldType.TextArea:
                            HtmlTextArea htmlMemo = (HtmlTextArea)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (htmlMemo != null)
                            {
                                // A text area is a plain HTML control, so its content comes from
                                // Value rather than Text.
                                objData.surfaceFieldValueChar = htmlMemo.Value;
                            }
                            break;

                        //encryptedchar
                        case pNums.FieldType.TextboxEncrypted:
                            //clear the field before inserting
                            objData.surfaceFieldValueChar = "";
                            // Because the character column was cleared just above, every path
                            // below that sets no text leaves it empty rather than keeping the
                            // stored value.
                            TextBox txtEnc = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (txtEnc != null)
                            {
                                #region DIVIDE calculation

                                // An encrypted field stores a division, a lookup, a sum or the
                                // posted value; division and lookup results are stored as text.
                                if (surfaceField.actionType == (int)pNums.SurfaceField_ActionType.Branch && surfaceField.action == dividefunc.recId)
                                {
                                    decimal? leftEquation = null;
                                    decimal? rightEquation = null;
                                    // This is set when the left operand is a Decimal field, and
                                    // selects formatted decimal output instead of a whole number.
                                    bool isDecimal = false;

                                    foreach (oSurfaceField val in surfaceFields)
                                    {
                                        //find the two decimal fields in the surface
                                        int surfIdFind = 0;
                                        int.TryParse(surfaceField.actionValue, out surfIdFind);
                                        decimal returnnEquation = 0;
                                        if (val.recId == surfaceField.actionSource)
                                        {
                                            pNums.FieldType fieldTypeEquation = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), val.surfaceFieldTypeId);
                                            switch (fieldTypeEquation)
                                            {
                                                case pNums.FieldType.Textbox:
                                                case pNums.FieldType.Number:
                                                    TextBox lefttxtTextNumber = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (lefttxtTextNumber != null)
                                                    {
                                                        if (decimal.TryParse(lefttxtTextNumber.Text, out returnnEquation))
                                                            leftEquation = returnnEquation;
                                                    }
                                                    break;
                                                case pNums.FieldType.Decimal:
                                                    TextBox lefttxtTextFloat = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (lefttxtTextFloat != null)
                                                    {
                                                        if (decimal.TryParse(lefttxtTextFloat.Text, out returnnEquation))
                                                            leftEquation = returnnEquation;
                                                    }
                                                    // The flag is set even when the text did not parse;
                                                    // it only matters once both operands were found.
                                                    isDecimal = true;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        //check to see if the second equation is not empty and it still needs to be set
                                        else if (surfIdFind > 0 && val.recId == surfIdFind)
                                        {//save the second value for caculation
                                            pNums.FieldType fieldTypeEquation = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), val.surfaceFieldTypeId);
                                            switch (fieldTypeEquation)
                                            {
                                                case pNums.FieldType.Textbox:
                                                case pNums.FieldType.Number:
                                                    TextBox righttxtTextNumber = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (righttxtTextNumber != null)
                                                    {
                                                        if (decimal.TryParse(righttxtTextNumber.Text, out returnnEquation))
                                                            rightEquation = returnnEquation;
                                                    }
                                                    break;
                                                case pNums.FieldType.Decimal:
                                                    TextBox righttxtTextFloat = (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                                    if (righttxtTextFloat != null)
                                                    {
                                                        if (decimal.TryParse(righttxtTextFloat.Text, out returnnEquation))
                                                            rightEquation = returnnEquation;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    //can only divide when rvalue is not 0 or null
                                    if (leftEquation != null && rightEquation != null && rightEquation != 0)
                                    {
                                        // For example, 10 / 4 from a Number left operand gives
                                        // decimal.Round(2.5, 0), which rounds half to even and
                                        // stores "2", while 7 / 2 stores "4". With a Decimal left
                                        // operand, 2.5 is passed as text to
                                        // utils.returnFormattedDecimal.
                                        if (isDecimal)
                                            objData.surfaceFieldValueChar =
                                                utils.returnFormattedDecimal(
                                                    ((decimal?)((decimal)leftEquation / (decimal)rightEquation)).ToString(), false);
                                        else
                                            objData.surfaceFieldValueChar =
                                                decimal.Round((decimal)leftEquation / (decimal)rightEquation, 0).
                                                    ToString();
                                    }
                                    else
                                        objData.surfaceFieldValueChar = "";
                                }
                                else if (surfaceField.actionType == (int)pNums.SurfaceField_ActionType.Branch && surfaceField.action == lookupFunc.recId)
                                {
                                    decimal lookupEquation = 0;
                                    bool parseSucces = false;

                                    foreach (oSurfaceField val in surfaceFields)
                                    {
                                        // The lookup input is the field whose recId equals
                                        // actionSource, and the search stops at the first match.
                                        if (val.recId == surfaceField.actionSource)
                                        {
                                            TextBox txtLookupSource =
                                                (TextBox)pnlSurfaceForm.FindControl(val.surfaceFieldName);
                                            if (txtLookupSource != null)
                                            {
                                                parseSucces = decimal.TryParse(txtLookupSource.Text, out lookupEquation);
                                            }
                                            break;
                                        }
                                    }
                                    // Only a numeric source reaches CalculateLookup; otherwise the
                                    // character value stays empty from the clearing above.
                                    if (parseSucces)
                                    {
                                        objData.surfaceFieldValueChar = CalculateLookup(surfaceField, lookupEquation);
                                    }
                                }
                                else if (surfaceField.actionType == (int)pNums.SurfaceField_ActionType.Summative && surfaceField.action == sumfunc.recId) //For now 6 is sum
                                {
                                    int surfaceIdSum = 0;
                                    // The sum goes to the decimal column, leaving the character
                                    // value empty.
                                    if (int.TryParse(surfaceField.actionValue, out surfaceIdSum))
                                        objData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(surfaceIdSum, surfaceField.actionSource, _surfaceItem.recId, false);
                                }
                                else
                                {
                                    #endregion
                                    // Text that parses as a decimal goes to the decimal column,
                                    // and anything else to the character column. A numeric entry
                                    // therefore keeps an empty character value.
                                    decimal txtEncOut = 0;
                                    if (decimal.TryParse(txtEnc.Text, out txtEncOut))
                                    {
                                        objData.surfaceFieldValueDecimal = txtEncOut;
                                    }
                                    else
                                    {
                                        objData.surfaceFieldValueChar = txtEnc.Text;
                                    }

                                    // For Code action fields, the raw text is also kept in the
                                    // session under "surfaceCodeUsed".
                                    if (surfaceField.actionType == (int)pNums.SurfaceField_ActionType.Code)
                                    {
                                        Session["surfaceCodeUsed"] = txtEnc.Text;
                                    }
                                }
                            }
                            break;

                        //daterange
                        case pNums.FieldType.DateRange:
                            // A date range is made of up to six controls named by adding 1 to 6 to
                            // the field name. Part 2 is instead a dropdown with suffix "2dd" when
                            // the setup code is "STUD-1".
                            TextBox txtDateRangeOne = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "1");
                            TextBox txtDateRangeTwo = null;
                            DropDownList dropDateRange2 = null;
                            // handler.ReturnSetup(false) is called again for the second check, and
                            // the two calls together decide whether part 2 comes from the
                            // dropdown.
                            if (handler.ReturnSetup(false).code == "STUD-1") dropDateRange2 = (DropDownList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "2dd");
                            else txtDateRangeTwo = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "2");
                            TextBox txtDateRangeThree = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "3");
                            TextBox txtDateRangeFour = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "4");
                            TextBox txtDateRangeFive = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "5");
                            TextBox txtDateRangeSix = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "6");
                            string dateRangeOutput = string.Empty;
                            // Each part is written as "~n~value~|~", and a missing control still
                            // writes "~|~" so later parts keep their place. For example, parts a
                            // and b with 3 to 6 missing build "~1~a~|~~2~b~|~~|~~|~~|~".
                            if (txtDateRangeOne != null) dateRangeOutput += "~1~" + txtDateRangeOne.Text + "~|~"; else dateRangeOutput += "~|~";
                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                if (dropDateRange2 != null) dateRangeOutput += "~2~" + dropDateRange2.SelectedValue + "~|~"; else dateRangeOutput += "~|~";
                            }
                            else
                            {
                                if (txtDateRangeTwo != null) dateRangeOutput += "~2~" + txtDateRangeTwo.Text + "~|~"; else dateRangeOutput += "~|~";
                            }
                            if (txtDateRangeThree != null) dateRangeOutput += "~3~" + txtDateRangeThree.Text + "~|~"; else dateRangeOutput += "~|~";
                            if (txtDateRangeFour != null) dateRangeOutput += "~4~" + txtDateRangeFour.Text + "~|~"; else dateRangeOutput += "~|~";
                            if (txtDateRangeFive != null)
                            {
                                // An empty fifth part is saved as the text "South Africa" rather
                                // than left blank.
                                if (txtDateRangeFive.Text == string.Empty) dateRangeOutput += "~5~South Africa~|~"; else dateRangeOutput += "~5~" + txtDateRangeFive.Text + "~|~";
                            }
                            else
                            {
                                dateRangeOutput += "~|~";
                            }
                            // The sixth part gets no trailing separator, and a missing sixth
                            // control adds nothing.
                            if (txtDateRangeSix != null) dateRangeOutput += "~6~" + txtDateRangeSix.Text;
                            // When the string ends in a separator, exactly one "~|~" is cut off,
                            // turning the example above into "~1~a~|~~2~b~|~~|~~|~". The length
                            // test always passes, since parts 1 to 5 each add at least three
                            // characters.
                            if (dateRangeOutput.Substring(dateRangeOutput.Length - 3).Equals("~|~") && dateRangeOutput.Length > 4)
                                dateRangeOutput = dateRangeOutput.Substring(0, dateRangeOutput.Length - 3);
                            objData.surfaceFieldValueChar = dateRangeOutput;
                            break;

                        //checklist
                        case pNums.FieldType.CheckList:
                            //R=result (leave blank)
                            if (surfaceField.alternateView)
                            {
                                //checkbox list
                                CheckBoxList chkBoxListSingleSelect = (CheckBoxList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                // The alternate view stores only selected items, each as
                                // "value~R~~|~", so values 2 and 5 give "2~R~~|~5~R~~|~".
                                if (chkBoxListSingleSelect != null)
                                {
                                    string checkBoxSelect = "";
                                    foreach (ListItem item in chkBoxListSingleSelect.Items)
                                    {
                                        if (item.Selected)
                                        {
                                            checkBoxSelect += item.Value.ToString() + "~R~~|~";
                                        }
                                    }
                                    objData.surfaceFieldValueChar = checkBoxSelect;
                                }
                            }
                            else
                            {
                                //checkbox
                                Panel panelCheckBoxes = (Panel)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                // The default view walks the panel's direct CheckBox children in
                                // order. A checked box adds "id~R~text~|~" and an unchecked one
                                // adds "~R~~|~", so every box keeps its position; for example,
                                // "chk_3" checked with text "x" followed by "chk_4" unchecked
                                // gives "3~R~x~|~~R~~|~".
                                if (panelCheckBoxes != null)
                                {
                                    string checkBoxSelect = "";
                                    foreach (Control curControl in panelCheckBoxes.Controls)
                                    {
                                        // The exact type comparison skips every other child
                                        // control, including types derived from CheckBox such as
                                        // RadioButton.
                                        if (curControl.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox curCheckBox = (CheckBox)curControl;
                                            if (curCheckBox.Checked)
                                            {
                                                string id = "";
                                                string txtVal = "";
                                                // The id is the text after the last underscore in
                                                // the checkbox ID. An ID with no underscore, or only
                                                // a leading one, gives an empty id and no text
                                                // lookup.
                                                if (curCheckBox.ID.LastIndexOf("_") > 0)
                                                {
                                                    id = curCheckBox.ID.Substring(curCheckBox.ID.LastIndexOf("_") + 1);
                                                    // The companion textbox sits beside the checkbox,
                                                    // named by appending "Text" to its ID, as in
                                                    // "chk_3Text".
                                                    TextBox txt = (TextBox)curCheckBox.Parent.FindControl(curCheckBox.ID + "Text");
                                                    if (txt != null)
                                                        txtVal += txt.Text;
                                                }
                                                checkBoxSelect += id + "~R~" + txtVal + "~|~";
                                            }
                                            else
                                            {
                                                checkBoxSelect += "~R~~|~";
                                            }
                                        }
                                    }
                                    objData.surfaceFieldValueChar = checkBoxSelect;
                                }
                            }
                            break;




                        //upload
                        case pNums.FieldType.Upload:
                            #region UPLOAD IMAGE CODE
                            // Uploads come from a Telerik RadAsyncUpload. With no current uploads,
                            // the stored value is kept.
                            RadAsyncUpload txtUpload = (RadAsyncUpload)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (txtUpload != null)
                            {
                                int surfaceItemId = objData.surfaceItemId;
                                if (txtUpload.UploadedFiles.Count > 0)
                                {
                                    foreach (UploadedFile fuFileInfo in txtUpload.UploadedFiles)
                                    {
                                        string sExt = fuFileInfo.GetExtension();
                                        // Files whose extension does not map to an image type
                                        // other than SVG are skipped without notice.
                                        if (!IsImageExtension(sExt))
                                            continue;
                                        // Each kept file gets a GUID name. It is saved to the temp
                                        // folder and then passed to utils.ResizeImageMaxWidth with
                                        // 800, targeting the item's own folder under
                                        // ~/upload/surface/.
                                        string strNewFileName = Guid.NewGuid().ToString() + sExt;
                                        string strTempPath = Server.MapPath(tempPath) + strNewFileName;
                                        string strFilePath = Server.MapPath("~/upload/surface/" + surfaceItemId + "/");
                                        utils.validateFolder(Server.MapPath(tempPath));
                                        utils.validateFolder(strFilePath);
                                        // The stored path is relative to ~/upload/surface/, for
                                        // example "12/" followed by the new name. With several
                                        // files, the last one processed wins.
                                        objData.surfaceFieldValueChar = surfaceItemId + "/" + strNewFileName;
                                        fuFileInfo.SaveAs(strTempPath);
                                        utils.ResizeImageMaxWidth(strTempPath, strFilePath, strNewFileName, true, true, 800);
                                        // A new item has id 0, so its images land under folder 0.
                                        // Each image's folder, file name and field id are appended
                                        // to the session value "SurfaceItemImagesNotLinked",
                                        // joined by "|" within an entry and by ";" between
                                        // entries.
                                        if (surfaceItemId == 0)
                                        {
                                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                                                Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"]?.ToString() + ";" + strFilePath + "|" + strNewFileName + "|" + objData.surfaceFieldID.ToString();
                                            else
                                                Session["SurfaceItemImagesNotLinked"] = strFilePath + "|" + strNewFileName + "|" + objData.surfaceFieldID.ToString();

                                        }
                                        else
                                        {
                                            // For an existing item, the preview div (the field
                                            // name plus "Div") gets the new image as its
                                            // background.
                                            HtmlGenericControl divField = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "Div");
                                            if (divField != null)
                                            {
                                                string img = "/upload/surface/" + surfaceItemId + "/" + strNewFileName;
                                                divField.Style.Add("background-image", "url(" + img + ")"); //add overlay to existing image
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                            break;

                        //module
                        case pNums.FieldType.Module:
                            String modType = "";
                            String modFieldControl = "";
                            // The module is found by the recId held in controlledValue. When
                            // several records return, the last one sets the type and control name;
                            // none leaves both empty.
                            foreach (oModule curMod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", surfaceField.controlledValue, "", "pal_", false))
                            {
                                modType = curMod.module;
                                modFieldControl = curMod.objectName + surfaceField.surfaceFieldName;
                            }

                            switch (modType)
                            {
                                //bodymap is handled via a client side script
                                case "BodyMap":
                                    // BodyMap data is saved by the page script formSaveClick,
                                    // registered to run with the item and field ids, as in
                                    // "formSaveClick(12,34);".
                                    ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "formSaveClick", "formSaveClick(" + objData.surfaceItemId.ToString() + "," + objData.surfaceFieldID.ToString() + ");", true);
                                    break;

                                default:
                                    //master controls get sent only the objData
                                    dynamic curControl = FindControl(modFieldControl);
                                    if (curControl != null)
                                    {
                                        curControl.SaveControlData(ref objData);
                                    }
                                    break;
                            }
                            break;
                    }
                    // Every processed field adds its entry, including those whose control was not
                    // found or whose type reads nothing; such entries hold stored values or
                    // defaults.
                    surfaceData.Add(objData);
                }
            }

            //if role is student and email was not sent then send it on save
            if (user.userType == (int)pNums.UserRole.Subject && !mailSent)
            {
                mailSent = SendRegistrationEmail(basicPatientInfoFirstnames, basicPatientInfoSurname, basicPatientInfoEmail, basicPatientInfoPatientNo, basicPatientInfoMobile, basicPatientInfoRegDate);
            }

            // The item is linked only when the surface app requires it and the current user is a
            // Subject. The id is written onto the ref item, and nothing is saved here.
            if (SurfaceApp.linkUser)
            {
                if (user.userType == (int)pNums.UserRole.Subject)
                    _surfaceItem.userLink = user.recId;
            }
            return true;
        }
        catch (Exception exc)
        {
            // Any exception, including the missing-parent one above, is logged with the session
            // user. Passing false to Redirect does not end the request at once, so execution
            // continues and false is returned.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }

    /// <summary>
    /// Decides from the extension alone, through the framework's MIME table, whether an upload
    /// counts as an image. "file" is prefixed so the lookup sees a file name, and the extension
    /// must include its dot: ".png" maps to "image/png" and is accepted, ".svg" maps to
    /// "image/svg+xml" and is rejected, and an unknown extension maps to "application/octet-stream"
    /// and is rejected. Null or empty returns false.
    /// </summary>
    private static bool IsImageExtension(string extension)
    {
        if (string.IsNullOrEmpty(extension))
            return false;
        string mimeType = MimeMapping.GetMimeMapping("file" + extension);
        return mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
            && !mimeType.Equals("image/svg+xml", StringComparison.OrdinalIgnoreCase);
    }
}
