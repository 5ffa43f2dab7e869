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

	private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData) {
        try {
            var fields= (ArrayList)xData.GetTypedByCriteriaSpecific("recId",
                typeof(oSurfaceField),
                "surfaceId",
                surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);


            var fieldData=(DataTable)xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId",
                surfaceItem.surfaceId.ToString() + "," + surfaceItem.recId.ToString(), "recId", "pal_", false);
            DataTable dtFieldDataUnique=(DataTable)new DataTable();
            dtFieldDataUnique=fieldData.Clone();
            Label label = null;
            
            LinkButton editLink = null;
            LinkButton saveLink = null;
            LinkButton deleteLink = null;
            LinkButton cancelLink = null;
            LinkButton viewLink=null;
            editLink = (LinkButton)repeaterItem.FindControl("lnkEdit");
            saveLink = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            deleteLink = (LinkButton)repeaterItem.FindControl("lnkRemove");
            cancelLink = (LinkButton)repeaterItem.FindControl("lnkCancel");
            viewLink=(LinkButton)repeaterItem.FindControl("lnkView");
            HtmlTableCell thEditCell=(HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDeleteCell=(HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");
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
            foreach (RepeaterItem rItem in ((Repeater)repeaterItem.Parent).Items)
            {
                if (rItem != repeaterItem)
                {
                    LinkButton linkEdit = null;
                    LinkButton linkRemove = null;
                    linkEdit = (LinkButton)rItem.FindControl("lnkEdit");
                    linkRemove = (LinkButton)rItem.FindControl("lnkRemove");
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
              dtFieldDataUnique.Clear();
              var qq=  fieldData.AsEnumerable().Where(enVal => enVal.Field<int>("surfaceFieldID") == field.recId);
              qq.CopyToDataTable(dtFieldDataUnique, LoadOption.OverwriteChanges);
          
                foreach (oSurfaceFieldData unqSurfaceFieldData in (ArrayList)utils.ConvertDataTableToList(dtFieldDataUnique, typeof(oSurfaceFieldData)))
                {
                    unqSurfaceFieldData.surfaceFieldID = field.recId;
                    unqSurfaceFieldData.surfaceId = surfaceItem.surfaceId;
                    unqSurfaceFieldData.surfaceItemId = surfaceItem.recId;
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
                    
                    if ((field.isGrid && field.isActive && field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2 && field.surfaceFieldTypeId != 16 && field.surfaceFieldTypeId != 12 &&
                        field.surfaceFieldTypeId != 10 && field.surfaceFieldTypeId != 24 && field.surfaceFieldTypeId != 18 &&
                        field.surfaceFieldTypeId != 28 && field.surfaceFieldTypeId != 22 && field.surfaceFieldTypeId != 14
                        && field.surfaceFieldTypeId != 11 && field.surfaceFieldTypeId != 29 && field.surfaceFieldTypeId != 23
                        && field.surfaceFieldTypeId != 21 && field.surfaceFieldTypeId != 19 && field.surfaceFieldTypeId != 13
                        && field.surfaceFieldTypeId != 27) || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        Label label1 = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label label2 = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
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
                                        label1.Text = HttpUtility.HtmlEncode(text);
                                        label2.Text = HttpUtility.HtmlEncode(text);
                                    }
                                    else
                                    {
                                        textBox.AddCssClass("noShow");
                                        unqSurfaceFieldData.surfaceFieldValueChar = textBox.Text;
                                        label1.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                        label2.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                    }
                                }

                                break;
                            case pNums.FieldType.fieldTypeNumber:
                                TextBox textBox2 = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textBox2 != null)
                                {
                                    if (editMode)
                                    {
                                        textBox2.RemoveCssClass("noShow");
                                        string text = String.Empty;
                                    
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = dtFieldDataUnique.Rows[0]["surfaceFieldValueNum"].ToString();
                                        textBox2.Text = text;
                                        label1.Text = text;
                                        label2.Text = text;
                                    }
                                    else
                                    {
                                        textBox2.AddCssClass("noShow");
                                        int num = 0;
                                        int.TryParse(textBox2.Text, out num);
                                        unqSurfaceFieldData.surfaceFieldValueNum = num;
                                        label1.Text = unqSurfaceFieldData.surfaceFieldValueNum.ToString();
                                        label2.Text = unqSurfaceFieldData.surfaceFieldValueNum.ToString();
                                    }
                                }

                                break;
                            case pNums.FieldType.fieldTypeMoney:
                                TextBox textBox3 = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textBox3 != null)
                                {
                                    if (editMode)
                                    {
                                        textBox3.RemoveCssClass("noShow");
                                        string text = String.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = dtFieldDataUnique.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        textBox3.Text = text;
                                        label1.Text = text;
                                        label2.Text = text;
                                    }
                                    else
                                    {
                                        textBox3.AddCssClass("noShow");
                                        decimal num2 = 0m;
                                        decimal.TryParse(textBox3.Text, out num2);
                                        unqSurfaceFieldData.surfaceFieldValueDecimal = num2;
                                        label2.Text = utils.returnFormattedDecimal(Convert.ToString(
                                            unqSurfaceFieldData.surfaceFieldValueDecimal), prefix: false);
                                        label1.Text = utils.returnFormattedDecimal(Convert.ToString(
                                           unqSurfaceFieldData.surfaceFieldValueDecimal), prefix: false);
                                    }
                                }

                                break;
                            case pNums.FieldType.fieldTypeLookup:
                                DropDownList textBox4 = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textBox4 != null)
                                {
                                    if (editMode)
                                    {
                                        textBox4.RemoveCssClass("noShow");
                                        string text = String.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = dtFieldDataUnique.Rows[0]["surfaceFieldLookupID"].ToString();
                                        if (textBox4.Items.FindByValue(text) != null)
                                            textBox4.SelectedValue = text;
                                        label2.Text = HttpUtility.HtmlEncode(textBox4.SelectedItem.Text);
                                        label1.Text = HttpUtility.HtmlEncode(textBox4.SelectedItem.Text);

                                    }
                                    else
                                    {
                                        textBox4.AddCssClass("noShow");
                                        int selectedValue = 0;
                                        int.TryParse(textBox4.SelectedValue, out selectedValue);
                                        unqSurfaceFieldData.surfaceFieldLookupID = selectedValue;
                                        label2.Text = HttpUtility.HtmlEncode(textBox4.SelectedItem.Text);
                                        label1.Text = HttpUtility.HtmlEncode(textBox4.SelectedItem.Text);
                                    }
                                }

                                break;
                            case pNums.FieldType.fieldTypeLookupMulti:
                                ListBox textBox5 = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textBox5 != null)
                                {
                                    if (editMode)
                                    {
                                        String lbl = label2.Text; 
                                        
                                       textBox5.ClearSelection();
                                       string[] splitlbl=lbl.Split(';');
                                       foreach(string itm in splitlbl)
                                       {
                                        foreach(ListItem nitm in textBox5.Items)
                                        {
                                            if(nitm.Text.Trim()==itm.Trim())
                                                nitm.Selected=true;
                                        }
                                       }
                                       textBox5.Visible=true;
                                        
                                       
                                    }
                                    else
                                    {
                                        textBox5.Visible=false;
                                    }
                                }

                                break;
                            case pNums.FieldType.fieldTypeDate:
                                TextBox textBox6 = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textBox6 != null)
                                {
                                    HtmlGenericControl parentControl = (HtmlGenericControl)textBox6.Parent;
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
                                        textBox6.RemoveCssClass("noShow");
                                        string text = string.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            text = Convert.ToDateTime(dtFieldDataUnique.Rows[0]["surfaceFieldValueDate"].ToString())
                                                .ToString("dd/MM/yyyy");
                                        textBox6.Text = text;
                                        label2.Text = text;
                                        label1.Text = text;
                                    }
                                    else
                                    {
                                        textBox6.AddCssClass("noShow");
                                        if (textBox6.Text != string.Empty)
                                        {
                                            unqSurfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(textBox6.Text);
                                            label2.Text = unqSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            label1.Text = unqSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }


                                    }
                                }

                                break;
                             case pNums.FieldType.fieldTypeBoolean:
                                if (repeaterItem.FindControl(field.surfaceFieldName)?.GetType().Name == "CheckBox")
                                {
                                    CheckBox textBox7 = (CheckBox) repeaterItem.FindControl(field.surfaceFieldName);
                                    CheckBox lblchkControl = (CheckBox) repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (textBox7 != null && lblchkControl!=null)
                                    {
                                        textBox7.Visible=editMode;
                                        if (editMode)
                                        {
                                            lblchkControl.AddCssClass("noShow");
                                            textBox7.RemoveCssClass("noShow");
                                            bool value = false;
                                            if (dtFieldDataUnique.Rows.Count > 0)
                                                value =
                                                    Convert.ToBoolean(dtFieldDataUnique.Rows[0]["surfaceFieldValueBool"].ToString()
                                                        );
                                            textBox7.Checked = value;
                                            lblchkControl.Checked = value;
                                            if (value)
                                                label1.Text = "Yes";
                                            else
                                                label1.Text = "No";

                                        }
                                        else
                                        {
                                            lblchkControl.RemoveCssClass("noShow");
                                            textBox7.AddCssClass("noShow");
                                            unqSurfaceFieldData.surfaceFieldValueBool = textBox7.Checked;
                                            lblchkControl.Checked = textBox7.Checked;
                                            if (unqSurfaceFieldData.surfaceFieldValueBool)
                                                label1.Text = "Yes";
                                            else
                                                label1.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName)?.GetType().Name == "HtmlInputCheckBox")
                                {
                                HtmlInputCheckBox textBox7 = (HtmlInputCheckBox) repeaterItem.FindControl(field.surfaceFieldName);
                                HtmlInputCheckBox lblchkControl = (HtmlInputCheckBox) repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                if (textBox7 != null && lblchkControl != null)
                                {
                                    textBox7.Visible = editMode;
                                    if (editMode)
                                    {
                                        lblchkControl.Attributes.Add("class", "noShow");
                                        textBox7.Attributes.Remove("class");
                                        bool value = false;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            value =
                                                Convert.ToBoolean(dtFieldDataUnique.Rows[0]["surfaceFieldValueBool"].ToString()
                                                    );
                                        textBox7.Checked = value;
                                        lblchkControl.Checked = value;
                                        if (value)
                                            label1.Text = "Yes";
                                        else
                                            label1.Text = "No";

                                    }
                                    else
                                    {
                                        lblchkControl.Attributes.Remove("class");
                                        textBox7.Attributes.Add("class", "noShow");
                                        unqSurfaceFieldData.surfaceFieldValueBool = textBox7.Checked;
                                        lblchkControl.Checked = textBox7.Checked;
                                        if (unqSurfaceFieldData.surfaceFieldValueBool)
                                            label1.Text = "Yes";
                                        else
                                            label1.Text = "No";
                                    }
                                }
                                }
                                break;
                            case pNums.FieldType.fieldTypeMemo:
                                HtmlTextArea htmlText = (HtmlTextArea)repeaterItem.FindControl(field.surfaceFieldName);
                                
                                
                                if (htmlText != null)
                                {

                                    
                                    if (editMode)
                                    {
                                        if (htmlText.Attributes["class"] != null)
                                            htmlText.Attributes["class"] = htmlText.Attributes["class"].Replace("noShow", "");
                                        string htmlVal = string.Empty;
                                        if (dtFieldDataUnique.Rows.Count > 0)
                                            htmlVal = dtFieldDataUnique.Rows[0]["surfaceFieldValueChar"].ToString();
                                        htmlText.Value = htmlVal;
                                        label2.Text = HttpUtility.HtmlEncode(htmlVal);
                                        label1.Text = HttpUtility.HtmlEncode(htmlVal);
                                    }
                                    else
                                    {
                                        htmlText.Attributes.Add("class", "noShow");
                                        unqSurfaceFieldData.surfaceFieldValueChar =htmlText.Value;
                                        label2.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                        label1.Text = HttpUtility.HtmlEncode(unqSurfaceFieldData.surfaceFieldValueChar);
                                    }
                                }
                                break;
                        }
                    }
                    surfaceData.Add(unqSurfaceFieldData);
                    break;
                }

            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"],
                true);
            Response.Redirect("/error", false);
        }
    }
}
