/*
 * Fills the read-only compare view for one surface item, puts content HTML into form labels, and
 * rebinds child grids that use batch editing. PopulateSurfaceCompareView loads the item's active
 * fields in sequence order and its stored values. It picks out the Divide, Lookup and Sum action
 * records once, then walks each field and writes a formatted value into a label whose ID is built
 * from the column number and field name. PopulateSurfaceFormContentType copies stored content HTML
 * into labels on pnlSurfaceForm. RebindChildGridBatchEdit reloads rows for each child grid of
 * SurfaceApp through stored procedures, rebinds its repeaters and opens the first row through
 * EditChild. Each method catches any exception, logs it with the current method name and the
 * session user, and redirects to /error without ending the response.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.OleDb;
using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_surface_surface : ISurfaceBase
{
    #region surface compare view process
    /// <summary>
    /// Writes one surface item's values into the labels of compare column colNum. Each label ID is
    /// "lblC_" + colNum + field name, with "__" + parentSurfaceField appended when a parent name is
    /// given. For example, colNum 2, field "price" and parent "order" look up "lblC_2price__order",
    /// while an empty parent looks up "lblC_2price". Any field whose label is not found is skipped
    /// without error, so the markup decides which fields appear.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        try
        {
            // Criteria are comma-separated column names paired by position with comma-separated
            // values, so this selects fields of this surface with isActive equal to 1, ordered by
            // sequence.
            ArrayList _surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId.ToString() + ",1", "sequence");
            // Loads every stored value for this item at once. Later steps find a field's value by
            // scanning this list for a row whose surfaceFieldID equals the field's recId.
            ArrayList _surfaceFieldDatas = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId.ToString() + "," + _surfaceItem.recId.ToString(), "recId");

            // These start as new objects so that the later comparisons against recId can read a
            // value even when no action with that name exists.
            oSurfaceAction _divideAction = new oSurfaceAction();
            oSurfaceAction _lkupAction = new oSurfaceAction();
            oSurfaceAction _sumAction = new oSurfaceAction();

            // All actions are scanned once, before the field loop. If several actions share a
            // name, the last one in the collection replaces the earlier ones.
            foreach (oSurfaceAction _item in xData.GetTypedCollection("recId", typeof(oSurfaceAction), ""))
            {
                // Divide and Lookup are taken from this action type, and Sum from the
                // AggregationSum type. Actions with a matching name but another type are ignored.
                if (_item.actionType == 1)
                {
                    if (_item.action == "Divide") _divideAction = _item;
                    else if (_item.action == "Lookup") _lkupAction = _item;
                }
                else if (_item.actionType == (int)pNums.SurfaceActionType.AggregationSum)
                {
                    if (_item.action == "Sum") _sumAction = _item;
                }

            }

            // Fields are handled in sequence order. Each case first clears its label, so a label
            // never keeps text from an earlier bind when the item has no stored value.
            foreach (oSurfaceField _item in _surfaceFields)
            {
                // UIControl fields are skipped before the switch.
                if (_item.surfaceFieldTypeId != (int)pNums.FieldType.UIControl)
                {
                    // Enum.ToObject does not check that the id is a defined member. An id outside
                    // the enum yields a value that no case matches, so that field is ignored.
                    pNums.FieldType fieldType = (pNums.FieldType)(Enum.ToObject(typeof(pNums.FieldType), _item.surfaceFieldTypeId));
                    switch (fieldType)
                    {
                        case pNums.FieldType.Text:
                            Label _controlTXT = null;
                            // The parent suffix lets the same field name appear once per nested
                            // parent block within one column.
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlTXT = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlTXT = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlTXT != null)
                            {
                                // With no matching data row, the label stays empty rather than
                                // showing a default.
                                _controlTXT.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        // The value is HTML-encoded because Label.Text is rendered
                                        // as raw markup.
                                        _controlTXT.Text = HttpUtility.HtmlEncode(_fld.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Number:
                            Label _controlNUM = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlNUM = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlNUM = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlNUM != null)
                            {
                                _controlNUM.Text = "";
                                // A Sum aggregation reads its value from a grid surface rather
                                // than from this item's own data. actionValue holds the grid
                                // surface id, actionSource names the source, and this item's recId
                                // scopes the rows.
                                if (_item.actionType == (int)pNums.SurfaceActionType.AggregationSum && _item.action == _sumAction.recId)
                                {
                                    int _gridSurfaceId = 0;
                                    // If actionValue is not a whole number, the label stays empty
                                    // and no query runs.
                                    if (Int32.TryParse(_item.actionValue, out _gridSurfaceId))
                                    {
                                        decimal _aggrSum = xData.GetSurfaceAggregationSum(_gridSurfaceId, _item.actionSource, _surfaceItem.recId);
                                        // Math.Floor rounds toward negative infinity before
                                        // display. For example, 12.7 shows as "12" and -3.2 shows
                                        // as "-4".
                                        _controlNUM.Text = Math.Floor(_aggrSum).ToString();
                                    }
                                }
                                else
                                {
                                    // Without an aggregation, the first data row for this field
                                    // supplies the integer value, converted with plain ToString
                                    // and no formatting.
                                    foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                    {
                                        if (_item.recId == _fld.surfaceFieldID)
                                        {
                                            _controlNUM.Text = _fld.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Decimal:
                            Label _controlDEC = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlDEC = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlDEC = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }
                            if (_controlDEC != null)
                            {
                                _controlDEC.Text = "";
                                // Same aggregation rule as the Number case, but the sum keeps its
                                // fraction and goes through utils.returnFormattedDecimal instead
                                // of being floored.
                                if (_item.actionType == (int)pNums.SurfaceActionType.AggregationSum && _item.action == _sumAction.recId)
                                {
                                    int _gridSurfaceId = 0;
                                    if (Int32.TryParse(_item.actionValue, out _gridSurfaceId))
                                    {
                                        decimal _aggrSum = xData.GetSurfaceAggregationSum(_gridSurfaceId, _item.actionSource, _surfaceItem.recId);
                                        _controlDEC.Text = utils.returnFormattedDecimal((Convert.ToString(_aggrSum)));
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                    {
                                        if (_item.recId == _fld.surfaceFieldID)
                                        {
                                            // The decimal is converted to a string first because
                                            // returnFormattedDecimal takes a string.
                                            _controlDEC.Text = utils.returnFormattedDecimal((Convert.ToString(_fld.surfaceFieldValueDecimal)));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Lookup:
                            Label _controlLKUP = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlLKUP = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlLKUP = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }
                            if (_controlLKUP != null)
                            {
                                _controlLKUP.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        // A single-select lookup stores the chosen lookup recId in
                                        // surfaceFieldLookupID. Only the first lookup row returned
                                        // is used, and it shows its customCode when the field has
                                        // alternateView set and the code is not empty, otherwise
                                        // its display.
                                        foreach (oSurfaceLookup _lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fld.surfaceFieldLookupID.ToString(), ""))
                                        {
                                            if (_item.alternateView && _lkup.customCode != "")
                                            {
                                                _controlLKUP.Text += _lkup.customCode;
                                            }
                                            else
                                            {
                                                _controlLKUP.Text += _lkup.display;
                                            }
                                            break;
                                        }
                                        // Only the first data row for the field is used. If the
                                        // lookup id matches no row, the label stays empty.
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.MultiSelectLookup:
                            Label _controlMSLKUP = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlMSLKUP = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlMSLKUP = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlMSLKUP != null)
                            {
                                _controlMSLKUP.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        // A multi-select value stores lookup recIds joined by
                                        // commas. For example, "4,9" runs two lookups and shows
                                        // "A, B", with ", " added only once the label already has
                                        // text. An id that matches no lookup row adds nothing and
                                        // leaves no extra separator.
                                        string[] surfaceFieldVals = _fld.surfaceFieldValueChar.ToString().Split(',');
                                        foreach (string surfaceFieldVal in surfaceFieldVals)
                                        {
                                            foreach (oSurfaceLookup _lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldVal, ""))
                                            {
                                                if (_controlMSLKUP.Text != "") _controlMSLKUP.Text += ", ";

                                                // Each selected entry follows the same
                                                // customCode-or-display rule as a single lookup.
                                                if (_item.alternateView && _lkup.customCode != "")
                                                {
                                                    _controlMSLKUP.Text += _lkup.customCode;
                                                }
                                                else
                                                {
                                                    _controlMSLKUP.Text += _lkup.display;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Date:
                            Label _controlDT = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlDT = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlDT = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlDT != null)
                            {
                                _controlDT.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        // The format gives a two-digit day, a two-digit month and
                                        // a four-digit year. In a .NET custom format, "/" is
                                        // replaced by the current culture's date separator.
                                        _controlDT.Text = _fld.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Bool:
                            Label _controlB = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlB = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlB = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlB != null)
                            {
                                // The label defaults to "No", so a field with no stored row reads
                                // No rather than blank. Only a true stored flag turns it to "Yes".
                                _controlB.Text = "No";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        if (_fld.surfaceFieldValueBool)
                                        {
                                            _controlB.Text = "Yes";
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.ThreeSplitLookup:
                            Label _controlTSL = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlTSL = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlTSL = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlTSL != null)
                            {
                                _controlTSL.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        // A three-split lookup always shows the lookup's display
                                        // text and ignores alternateView and customCode.
                                        foreach (oSurfaceLookup _lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fld.surfaceFieldLookupID.ToString(), ""))
                                        {
                                            _controlTSL.Text = _lkup.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.TextArea:
                            Label _controlTA = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlTA = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlTA = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlTA != null)
                            {
                                _controlTA.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        // Text areas are HTML-encoded like plain text. Line breaks
                                        // are not turned into markup, so they collapse in the
                                        // rendered label.
                                        _controlTA.Text = HttpUtility.HtmlEncode(_fld.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Calculation:
                            Label _controlCALC = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlCALC = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlCALC = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlCALC != null)
                            {
                                _controlCALC.Text = "";
                                // A Lookup action computes the shown value from another field.
                                // actionSource holds that field's recId, its stored value is read
                                // as a decimal, and CalculateLookup turns it into the label text.
                                if (_item.actionType == 1 && _item.action == _lkupAction.recId)
                                {
                                    decimal _sourceValue = 0;
                                    bool _hasSourceValue = false;
                                    // The source field must be among this surface's active fields.
                                    // Otherwise _hasSourceValue stays false and the label stays
                                    // empty.
                                    foreach (oSurfaceField _sourceField in _surfaceFields)
                                    {
                                        if (_sourceField.recId == _item.actionSource)
                                        {
                                            foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                            {
                                                if (_sourceField.recId == _fld.surfaceFieldID)
                                                {
                                                    // How the source is read depends on its field type:
                                                    // Number values are converted from the integer,
                                                    // Decimal values are used directly, and any other
                                                    // type parses the text value.
                                                    if (_sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Number)
                                                    {
                                                        // The integer is turned into a string and parsed
                                                        // back, which gives the decimal form of the number.
                                                        _hasSourceValue = decimal.TryParse(_fld.surfaceFieldValueNum.ToString(), out _sourceValue);
                                                    }
                                                    else if (_sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
                                                    {
                                                        _hasSourceValue = true;
                                                        _sourceValue = _fld.surfaceFieldValueDecimal;
                                                    }
                                                    else _hasSourceValue = decimal.TryParse(_fld.surfaceFieldValueChar, out _sourceValue);
                                                    break;
                                                }
                                            }
                                            // The search stops at the first field whose recId
                                            // matches actionSource.
                                            break;
                                        }
                                    }
                                    if (_hasSourceValue)
                                    {
                                        _controlCALC.Text = CalculateLookup(_item, _sourceValue);
                                    }
                                }
                                else if (_item.actionType == (int)pNums.SurfaceActionType.AggregationSum && _item.action == _sumAction.recId)
                                {
                                    int _gridSurfaceId = 0;
                                    if (Int32.TryParse(_item.actionValue, out _gridSurfaceId))
                                    {
                                        decimal _aggrSum = xData.GetSurfaceAggregationSum(_gridSurfaceId, _item.actionSource, _surfaceItem.recId);
                                        _controlCALC.Text = utils.returnFormattedDecimal(_aggrSum.ToString());
                                    }
                                }
                                else
                                {
                                    // Without a Lookup or Sum action, the stored result of the
                                    // calculation is shown.
                                    foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                    {
                                        if (_item.recId == _fld.surfaceFieldID)
                                        {
                                            // A field tied to the Divide action shows its stored
                                            // text, HTML-encoded. Every other calculation shows
                                            // the stored decimal through returnFormattedDecimal.
                                            if (_item.actionType == 1 && _item.action == _divideAction.recId) _controlCALC.Text = HttpUtility.HtmlEncode(_fld.surfaceFieldValueChar);
                                            else _controlCALC.Text = utils.returnFormattedDecimal((Convert.ToString(_fld.surfaceFieldValueDecimal)));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.RankedLookup:
                            Label _controlRL = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlRL = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlRL = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }

                            if (_controlRL != null)
                            {
                                _controlRL.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    // Rows with an empty value are skipped, so the label stays "".
                                    // This loop has no break, so if several rows match the field,
                                    // the last non-empty one sets the label.
                                    if (_item.recId == _fld.surfaceFieldID && _fld.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string _lookupDisplay = "";
                                        // A ranked value is a list of entries split on "~|~",
                                        // where each entry is either "id" or "id~R~rank". For
                                        // example, "7~R~1~|~3~R~2" gives ids 7 and 3 and shows
                                        // their displays as "X, Y" in stored order. The rank part
                                        // is dropped.
                                        foreach (string _entry in _fld.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string _lookupId = "";
                                            if (_entry.IndexOf("~R~") >= 0) _lookupId = _entry.Substring(0, _entry.IndexOf("~R~"));
                                            else _lookupId = _entry;
                                            // Each id is looked up on its own, and only the first
                                            // lookup row's display is used. An id with no lookup
                                            // row is skipped without adding a separator.
                                            foreach (oSurfaceLookup _lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _lookupId, ""))
                                            {
                                                if (_lookupDisplay == "") _lookupDisplay = _lkup.display;
                                                else _lookupDisplay = _lookupDisplay + ", " + _lkup.display;
                                                break;
                                            }
                                        }
                                        _controlRL.Text = _lookupDisplay;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.File:
                            Label _controlFile = null;
                            if (parentSurfaceField != "")
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) != null)
                                    _controlFile = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName + "__" + parentSurfaceField) as Label;
                            }
                            else
                            {
                                if (pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) != null)
                                    _controlFile = pnlSurfaceView.FindControl("lblC_" + colNum.ToString() + _item.surfaceFieldName) as Label;
                            }


                            if (_controlFile != null)
                            {
                                _controlFile.Text = "";
                                foreach (oSurfaceFieldData _fld in _surfaceFieldDatas)
                                {
                                    if (_item.recId == _fld.surfaceFieldID)
                                    {
                                        // The label receives HTML markup: an image inside a
                                        // fixed-height box, with its src under /upload/surface/
                                        // followed by the stored file name. The file name is
                                        // attribute-encoded because it lands inside the src
                                        // attribute. The img ID repeats the column number and
                                        // field name so each compare column gets a separate ID.
                                        _controlFile.Text = "<div style=\"height:350px;\"><img ID=\"imgC" + colNum.ToString() + _item.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(_fld.surfaceFieldValueChar) + "\" class=\"img-responsive img-center\" style=\"max-height:350px;\"></div>";
                                        break;
                                    }
                                }
                            }
                            break;
                        //handled differently in surface create - thus not handled here:
                        case pNums.FieldType.ParentSurfaceGrid: //handled differently in surface create
                            break;
                        case pNums.FieldType.ChildSurfaceGrid: //handled differently in surface create
                            break;
                        case pNums.FieldType.DataSourceGrid: //handled differently in surface create
                            break;
                        case pNums.FieldType.ChildSurfaceList: //handled differently in surface create
                            break;
                        case pNums.FieldType.ParentHierarchy: //handled differently in surface create
                            break;
                        case pNums.FieldType.ParentChildHierarchy: //handled differently in surface create
                            break;
                        case pNums.FieldType.Content: //handled differently in surface create
                            break;
                        case pNums.FieldType.RadEditor: //handled differently in surface create
                            break;

                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The method name comes from reflection and is logged with the session user. Passing
            // false to Redirect does not abort the thread, so the rest of the page lifecycle still
            // runs after this point.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the labels for Content-type fields on pnlSurfaceForm with the HTML of each field's
    /// content record. It writes both the label named after the field and the one named "lblv" plus
    /// the field name, when they exist.
    /// </summary>
    private void PopulateSurfaceFormContentType(oSurfaceItem _surfaceItem)
    {
        try
        {
            // The criteria also fix surfaceFieldTypeId to Content, so only Content fields reach
            // the switch below. The UIControl check and the other cases can never match.
            ArrayList _surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceItem.surfaceId.ToString() + ",1," + ((int)framework_business.pNums.FieldType.Content).ToString(), "sequence");
            ArrayList _surfaceFieldDatas = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId.ToString() + "," + _surfaceItem.recId.ToString(), "recId");

            foreach (oSurfaceField _sf in _surfaceFields)
            {
                if (_sf.surfaceFieldTypeId != (int)pNums.FieldType.UIControl)
                {
                    pNums.FieldType fieldType = (pNums.FieldType)(Enum.ToObject(typeof(pNums.FieldType), _sf.surfaceFieldTypeId));
                    switch (fieldType)
                    {

                        case pNums.FieldType.Content:
                            // This is a direct cast. If a control with this name exists but is not
                            // a Label, an InvalidCastException goes to the catch block, which logs
                            // it and redirects.
                            Label _controlContent = (Label)(pnlSurfaceForm.FindControl(_sf.surfaceFieldName));
                            if (_controlContent != null)
                            {
                                // contentHTML is assigned without encoding, so it renders as
                                // markup. If the query returns several rows, the last one's HTML
                                // remains.
                                foreach (oContent _content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", _sf.contentId.ToString(), ""))
                                {
                                    _controlContent.Text = _content.contentHTML;
                                }
                            }

                            // The "lblv" label is filled from the same content record through a
                            // second, separate query.
                            Label _controlContent_v = (Label)(pnlSurfaceForm.FindControl("lblv" + _sf.surfaceFieldName));
                            if (_controlContent_v != null)
                            {
                                foreach (oContent _content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", _sf.contentId.ToString(), ""))
                                {
                                    _controlContent_v.Text = _content.contentHTML;
                                }
                            }
                            break;

                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Same handling as in the compare view: log the error with the method name and user,
            // then redirect without ending the response.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region general surface methods and calls

    /// <summary>
    /// Rebinds every child grid of the current app surface that allows edits in batch mode. For
    /// each one, it loads child rows for the current item through a stored procedure, binds the
    /// repeaters inside the grid's panel, and opens the first row for editing when the grid is
    /// editable. Nothing happens when SurfaceAppItem is null.
    /// </summary>
    private void RebindChildGridBatchEdit()
    {
        try
        {
            //get submitted parent surface ids:
            if (SurfaceAppItem != null)
            {
                // Selects this surface's ChildSurfaceGrid fields, with no ordering and no isActive
                // filter. The values are joined with a trailing empty string, which adds nothing.
                foreach (oSurfaceField _item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + "," + ((int)pNums.FieldType.ChildSurfaceGrid).ToString() + "", ""))
                {
                    oSurface _surface = new oSurface();
                    // relationalSurface holds the child surface's name, and the first surface with
                    // that name is used.
                    foreach (oSurface _s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", _item.relationalSurface, ""))
                    {
                        _surface = _s;
                        break;
                    }
                    // The check goes ahead only when a surface was found with a positive recId. An
                    // unmatched name leaves the new, empty oSurface and skips the field.
                    if (_surface.recId > 0)
                    {
                        // Every grid-options row for the child surface is checked, so a panel is
                        // rebound once for each row that allows batch editing.
                        foreach (oSurfaceGridOptions _item_sgo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _surface.recId.ToString(), ""))
                        {
                            if (_item_sgo.allowEdit && _item_sgo.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Batch)
                            {
                                Panel _childGridPanel = null;
                                // The panel ID is "pnlSurfaceGrid_" + the field's surfaceId + "_"
                                // + field name, for example "pnlSurfaceGrid_15_lines". A field
                                // without such a panel is skipped.
                                if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _item.surfaceId.ToString() + "_" + _item.surfaceFieldName) != null)
                                    _childGridPanel = pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _item.surfaceId.ToString() + "_" + _item.surfaceFieldName) as Panel;
                                if (_childGridPanel != null)
                                {
                                    //get the parent surface item data:
                                    int rowLimit = 0;
                                    // relationalValues carries the row limit. A non-numeric value
                                    // leaves rowLimit at 0, and 0 is passed on to the procedure
                                    // unchanged.
                                    int.TryParse(_item.relationalValues, out rowLimit);
                                    DataTable _childSurfaceRepeaterSource = new DataTable();
                                    // Controlled grids load from sp_GetChildSurfaceDataSummarized
                                    // and others from sp_GetChildSurfaceData. Both get the same
                                    // three named parameters: child surface id, parent item id and
                                    // row limit.
                                    if (_item.isControlled)
                                    {
                                        List<oDynamicParam> dynaParams = new List<oDynamicParam>();
                                        oDynamicParam _dynaParam1 = new oDynamicParam();
                                        _dynaParam1.paramDisplayName = "SurfaceID";
                                        _dynaParam1.paramObject = _surface.recId;
                                        dynaParams.Add(_dynaParam1);
                                        oDynamicParam _dynaParam2 = new oDynamicParam();
                                        _dynaParam2.paramDisplayName = "ParentSurfaceItemId";
                                        _dynaParam2.paramObject = SurfaceAppItem.recId;
                                        dynaParams.Add(_dynaParam2);
                                        oDynamicParam _dynaParam3 = new oDynamicParam();
                                        _dynaParam3.paramDisplayName = "RowLimit";
                                        _dynaParam3.paramObject = rowLimit;
                                        dynaParams.Add(_dynaParam3);
                                        _childSurfaceRepeaterSource = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", dynaParams);
                                    }
                                    else
                                    {
                                        List<oDynamicParam> dynaParams = new List<oDynamicParam>();
                                        oDynamicParam _dynaParam1 = new oDynamicParam();
                                        _dynaParam1.paramDisplayName = "SurfaceID";
                                        _dynaParam1.paramObject = _surface.recId;
                                        dynaParams.Add(_dynaParam1);
                                        oDynamicParam _dynaParam2 = new oDynamicParam();
                                        _dynaParam2.paramDisplayName = "ParentSurfaceItemId";
                                        _dynaParam2.paramObject = SurfaceAppItem.recId;
                                        dynaParams.Add(_dynaParam2);
                                        oDynamicParam _dynaParam3 = new oDynamicParam();
                                        _dynaParam3.paramDisplayName = "RowLimit";
                                        _dynaParam3.paramObject = rowLimit;
                                        dynaParams.Add(_dynaParam3);
                                        _childSurfaceRepeaterSource = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynaParams);
                                    }

                                    Repeater _childSurfaceRepeater = null;
                                    // Only direct children of the panel are checked, and the type
                                    // must be exactly Repeater. SetAggregates runs on the data
                                    // table before each bind. If several repeaters exist, each is
                                    // bound and the last one is kept for the edit step.
                                    foreach (Control _ctrl in _childGridPanel.Controls)
                                    {
                                        if (_ctrl.GetType() == typeof(Repeater))
                                        {
                                            _childSurfaceRepeater = _ctrl as Repeater;
                                            SetAggregates(_childSurfaceRepeaterSource, _surface.recId);
                                            _childSurfaceRepeater.DataSource = _childSurfaceRepeaterSource;
                                            _childSurfaceRepeater.DataBind();
                                        }
                                    }

                                    // The first row opens in edit mode only when rows exist and
                                    // the grid field is neither read-only nor controlled.
                                    if (_childSurfaceRepeater != null && _childSurfaceRepeater.Items.Count > 0 && !_item.isReadOnly && !_item.isControlled)
                                    {
                                        RepeaterItem _rptCtrl = _childSurfaceRepeater.Items[0];
                                        // The first item's lnkEdit button carries the child row's
                                        // id in CommandArgument.
                                        LinkButton _lnk = (LinkButton)_rptCtrl.FindControl("lnkEdit");

                                        if (_lnk != null)
                                        {
                                            // int.Parse throws on a missing or non-numeric
                                            // argument. The exception goes to the catch block and
                                            // leads to the error redirect.
                                            int _val = int.Parse(_lnk.CommandArgument);
                                            EditChild(_val, _childSurfaceRepeater.Items[0], false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure in the loop stops the rebinding of the remaining grids. It is logged
            // with the method name and session user, and the page redirects to /error without
            // ending the response.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
