using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    #region Form

    /// <summary>
    /// Fills the form from the item's stored values, the reverse of SaveSurfaceForm, and makes the
    /// item the current one. An item without a record id leaves every input empty; isNew also
    /// starts again from the first tab.
    /// </summary>
    protected void PopulateSurfaceForm(oSurfaceItem item, bool isNew = false)
    {
        try
        {
            // BindChildGrid and the wizard check below read the form's panels only while it shows.
            TogglePanels("pnlSurfaceForm");
            SurfaceAppItem = item;
            SurfaceAppItemId = item.recId;
            SetFormButtons(handler.ReturnUser());
            if (isNew) ActiveTabPanel = string.Empty;
            PopulateSurfaceFormContentType(item);

            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", item.surfaceId + ",1", "sequence", "pal_", false);
            ArrayList data = item.recId > 0 ? xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", item.surfaceId + "," + item.recId, "recId", "pal_", false) : new ArrayList();
            List<string> childSurfaces = new List<string>();

            foreach (oSurfaceField field in fields)
            {
                // The save updates the field's first stored row; a field without one shows empty.
                oSurfaceFieldData d = data.Cast<oSurfaceFieldData>().FirstOrDefault(r => r.surfaceFieldID == field.recId);
                bool stored = d != null;
                if (!stored) d = new oSurfaceFieldData { surfaceId = item.surfaceId, surfaceItemId = item.recId, surfaceFieldID = field.recId };
                Control input = pnlSurfaceForm.FindControl(field.surfaceFieldName);
                WebControl webInput = input as WebControl;
                if (webInput != null && field.isReadOnly) webInput.Enabled = false;

                switch ((pNums.FieldType)field.surfaceFieldTypeId)
                {
                    case pNums.FieldType.Textbox:
                        SetFormText(input, d.surfaceFieldValueChar);
                        break;

                    case pNums.FieldType.Number:
                        // A controlled number not yet given shows the next counter value; the save
                        // claims it because it differs from the stored 0.
                        int counter = 0;
                        int.TryParse(field.controlledValue, out counter);
                        SetFormText(input, stored ? d.surfaceFieldValueNum.ToString() : field.isControlled ? (counter + 1).ToString() : "");
                        break;

                    case pNums.FieldType.Decimal:
                        SetFormText(input, stored ? d.surfaceFieldValueDecimal.ToString("0.####") : "");
                        break;

                    case pNums.FieldType.TextboxEncrypted:
                        // The save keeps numbers in the decimal column and other text in the text column.
                        SetFormText(input, d.surfaceFieldValueChar != "" ? d.surfaceFieldValueChar : d.surfaceFieldValueDecimal != 0 ? d.surfaceFieldValueDecimal.ToString("0.####") : "");
                        break;

                    case pNums.FieldType.Lookup:
                        if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                        {
                            SelectFormValues(input, new[] { d.surfaceFieldValueChar });
                        }
                        else
                        {
                            SelectFormValues(input, new[] { d.surfaceFieldLookupID.ToString() });
                            SetFormText(pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName), d.surfaceFieldValueChar);
                        }
                        break;

                    case pNums.FieldType.Radio:
                        SelectFormValues(input, new[] { d.surfaceFieldLookupID.ToString() });
                        SetFormText(pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName), d.surfaceFieldValueChar);
                        break;

                    case pNums.FieldType.ListBox:
                        SelectFormValues(input, d.surfaceFieldValueChar.Split(','));
                        break;

                    case pNums.FieldType.Datefield:
                        string date = "";
                        if (d.surfaceFieldValueDate > new DateTime(1900, 1, 1))
                            date = field.surfaceDateTypeId == (int)pNums.DateType.YearOnly ? d.surfaceFieldValueDate.Year.ToString() : d.surfaceFieldValueDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        SetFormText(input, date);
                        break;

                    case pNums.FieldType.Boolean:
                        CheckBox chk = input as CheckBox;
                        if (chk != null) chk.Checked = d.surfaceFieldValueBool;
                        break;

                    case pNums.FieldType.TextArea:
                        HtmlTextArea memo = input as HtmlTextArea;
                        if (memo != null) memo.Value = d.surfaceFieldValueChar;
                        break;

                    case pNums.FieldType.DateRange:
                        // Parts are stored as "~n~value" joined by "~|~"; under setup STUD-1 part 2
                        // is the list <field>2dd instead of the box <field>2.
                        string[] parts = new string[10];
                        foreach (string part in d.surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None))
                        {
                            if (part.Length > 2 && part[0] == '~' && part[2] == '~' && char.IsDigit(part[1])) parts[part[1] - '0'] = part.Substring(3);
                        }
                        for (int i = 1; i <= 6; i++)
                        {
                            SetFormText(pnlSurfaceForm.FindControl(field.surfaceFieldName + i), parts[i] ?? "");
                        }
                        SelectFormValues(pnlSurfaceForm.FindControl(field.surfaceFieldName + "2dd"), new[] { parts[2] ?? "" });
                        break;

                    case pNums.FieldType.CheckList:
                        // Entries are "lookup id~R~text" joined by "~|~"; unchecked boxes stored "~R~".
                        Dictionary<string, string> chosen = new Dictionary<string, string>();
                        foreach (string entry in d.surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None))
                        {
                            int r = entry.IndexOf("~R~");
                            if (r > 0) chosen[entry.Substring(0, r)] = entry.Substring(r + 3);
                        }
                        if (input is Panel)
                        {
                            foreach (CheckBox box in input.Controls.OfType<CheckBox>())
                            {
                                string id = box.ID.Substring(box.ID.LastIndexOf("_") + 1);
                                box.Checked = chosen.ContainsKey(id);
                                SetFormText(box.Parent.FindControl(box.ID + "Text"), box.Checked ? chosen[id] : "");
                            }
                        }
                        else
                        {
                            SelectFormValues(input, chosen.Keys);
                        }
                        break;

                    case pNums.FieldType.Upload:
                        HtmlGenericControl divImage = pnlSurfaceForm.FindControl(field.surfaceFieldName + "Div") as HtmlGenericControl;
                        if (divImage != null) divImage.Style["background-image"] = "url(" + (d.surfaceFieldValueChar != "" ? "/upload/surface/" + d.surfaceFieldValueChar : "/images/placeholder.png") + ")";
                        break;

                    case pNums.FieldType.Module:
                        // Module controls load their row as they save it; the body map is drawn by script.
                        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_", false))
                        {
                            dynamic moduleControl = module.module == "BodyMap" ? null : FindControl(module.objectName + field.surfaceFieldName);
                            if (moduleControl != null) moduleControl.ReloadControl(d, field.alternateView, false);
                        }
                        break;

                    case pNums.FieldType.Button:
                        // surfaceButton_Click reads the visit state from the status button's text,
                        // as it leaves it: the latest visit is open until it is signed out.
                        Button status = input as Button;
                        if (status == null || field.surfaceFieldName != "PatientProfile_PatientStatus") break;
                        bool visitOpen = false;
                        foreach (oMedicalPatientVisitLog visit in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", item.recId.ToString(), "signInDate DESC", "pal_", false))
                        {
                            visitOpen = visit.signOutDate.Year <= 1900;
                            break;
                        }
                        status.Text = visitOpen ? "Status: In Progress" : "Status: Pending";
                        status.AddCssClass(visitOpen ? "btn-success" : "btn-warning");
                        status.RemoveCssClass(visitOpen ? "btn-warning" : "btn-success");
                        status.RemoveCssClass("btn-danger");
                        break;

                    case pNums.FieldType.ChildSurfaceGrid:
                        if (item.recId > 0)
                        {
                            childSurfaces.Add(field.relationalSurface);
                        }
                        else
                        {
                            // A new item has no child rows; the grids drop the last item's rows.
                            Control grid = pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + item.surfaceId + "_" + field.surfaceFieldName);
                            if (grid != null)
                            {
                                foreach (Repeater rpt in grid.Controls.OfType<Repeater>())
                                {
                                    rpt.DataSource = null;
                                    rpt.DataBind();
                                }
                            }
                        }
                        break;
                }
            }

            // Questions that show or hide others (divToggleView) are applied to the loaded answers.
            foreach (oSurfaceField field in fields)
            {
                if (!fields.Cast<oSurfaceField>().Any(f => f.actionType == (int)Enums.ControlAction.Hide && f.actionSource == field.recId)) continue;
                Control source = pnlSurfaceForm.FindControl(field.surfaceFieldName);
                if (source is RadioButtonList) SetToggleViewActionVisibilityRadioButtonList((RadioButtonList)source);
                else if (source is DropDownList) SetToggleViewActionVisibilityPicklist((DropDownList)source);
                else if (source is Panel)
                {
                    foreach (CheckBox box in source.Controls.OfType<CheckBox>())
                    {
                        SetToggleViewActionVisibilityCheckboxList(box);
                    }
                }
            }

            BindSurfaceAttachments(item.recId, false);
            BindSurfaceNotes(item.recId, false);

            // SetFormButtons showed the wizard buttons when this user steps through the wizard; a
            // wizard in progress resumes at the item's last completed tab.
            ArrayList tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                item.surfaceId + ",1,0," + (int)pNums.SurfaceFieldType.Fields, "sequence", "pal_", false);
            if (pnlWizzardButtons.Visible && !item.isWizardCompleted) SetLastTabUsed(tabs);
            else MaintainActiveTab(tabs, false);

            // After the tabs: a single-row child grid fills its labels through PopulateSurfaceView.
            foreach (string childName in childSurfaces)
            {
                foreach (oSurface child in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", childName, "", "pal_", false))
                {
                    BindChildGrid(child.recId);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private static void SetFormText(Control input, string text)
    {
        TextBox box = input as TextBox;
        if (box != null) box.Text = text;
    }

    private static void SelectFormValues(Control input, IEnumerable<string> values)
    {
        ListControl list = input as ListControl;
        if (list == null) return;
        list.ClearSelection();
        foreach (string value in values)
        {
            ListItem li = list.Items.FindByValue(value);
            if (li != null) li.Selected = true;
        }
    }

    /// <summary>
    /// True when another live (not deleted) item of the field's surface already stores this value
    /// in the field: as a whole number for number fields, as text otherwise. A blank value is never
    /// a duplicate.
    /// </summary>
    private bool IsDuplicate(int surfaceItemId, oSurfaceField field, string value, bool isNumber)
    {
        if (string.IsNullOrWhiteSpace(value)) return false;
        string column = "surfaceFieldValueChar";
        if (isNumber)
        {
            int number = 0;
            int.TryParse(value, out number);
            column = "surfaceFieldValueNum";
            value = number.ToString();
        }
        foreach (oSurfaceFieldData d in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID," + column, field.surfaceId + "," + field.recId + "," + value, "", "pal_", false))
        {
            if (d.surfaceItemId != surfaceItemId && xData.VerifyExists("recId", typeof(oSurfaceItem), "recId,isDeleted", d.surfaceItemId + ",0", "", "pal_", false))
            {
                // The save stops without a word of its own, so the refusal is told here.
                lblResult.Text = Server.HtmlEncode(field.surfaceFieldDisplay + " " + value + " is already in use.");
                return true;
            }
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Published surfaces read the same live records here, so their view is the ordinary one.
    /// </summary>
    protected void PopulateSurfaceViewCustom(oSurfaceItem item, bool isChild)
    {
        PopulateSurfaceView(item, isChild);
    }
}
