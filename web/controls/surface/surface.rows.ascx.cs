using System;
using System.Collections;
using System.Configuration;
using System.Net.Mail;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    #region Row and grid edit

    /// <summary>
    /// Opens an item for editing by the grid edit type, as EditChild does for children: in the
    /// grid control's rows in place for GridRow and GridEdit (only its grid saves a row),
    /// otherwise (and always without a row) in the form. The grid control has no form, so it
    /// hands the item to ?mode=form in the parcel.
    /// </summary>
    protected void EditSurface(int itemId, RepeaterItem rptItem = null)
    {
        try
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                // The grid's save and cancel links read the row's item from here.
                SurfaceAppItem = item;
                SurfaceAppItemId = item.recId;
                IsClone = false;
                pNums.SurfaceGridEditType editType = rptItem == null || !(this is controls_surface_surface_grid) ? pNums.SurfaceGridEditType.UserControl : (pNums.SurfaceGridEditType)SurfaceAppGridEditTypeId;
                if (editType == pNums.SurfaceGridEditType.GridRow)
                {
                    ToggleRowEdit(item.recId, item, true, rptItem);
                }
                else if (editType == pNums.SurfaceGridEditType.GridEdit)
                {
                    ToggleGridEdit(true, (Repeater)rptItem.Parent, item.recId, item.surfaceId);
                }
                else if (this is controls_surface_surface_grid)
                {
                    oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = item;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                    parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                    parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsSubChildSurface = IsSubChildSurface;
                    parcel.IsClone = IsClone;
                    Session["SurfaceControlParcel"] = parcel;
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
                else
                {
                    PopulateSurfaceForm(item, false);
                    CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                    CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                    SetPatientType("PatientType_PatientType_PatientType");
                    TogglePanels("pnlSurfaceForm");
                    if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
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
    /// Switches one repeater row between display and edit; SetRowMode moves the values and shows
    /// the row's links. Back in display the row shows the stored values (after a save the new
    /// ones, after a cancel the old ones): SetRowMode's edit mode loads them into the inputs first.
    /// </summary>
    protected void ToggleRowEdit(int itemId, oSurfaceItem item, bool edit, RepeaterItem rptItem)
    {
        ArrayList surfaceData = new ArrayList();
        if (!edit)
        {
            SetRowMode(rptItem, item, true, ref surfaceData);
        }
        SetRowMode(rptItem, item, edit, ref surfaceData);
    }

    /// <summary>
    /// Switches every row of the repeater; a row's item id is its edit link's CommandArgument.
    /// </summary>
    private void ToggleGridEdit(bool edit, Repeater rpt, int itemId, int surfaceId)
    {
        foreach (RepeaterItem rptItem in rpt.Items)
        {
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            if (lnkEdit != null)
            {
                oSurfaceItem item = new oSurfaceItem();
                item.recId = int.Parse(lnkEdit.CommandArgument);
                item.surfaceId = surfaceId;
                ToggleRowEdit(item.recId, item, edit, rptItem);
            }
        }
    }

    #endregion

    #region Registration mail

    /// <summary>
    /// Mails the subject their registration details; true when sent.
    /// </summary>
    private bool SendRegistrationEmail(string firstNames, string surname, string email, string patientNo, string mobile, string registrationDate)
    {
        try
        {
            // A form without the subject's e-mail address has no one to mail; its save goes on.
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }
            using (MailMessage message = new MailMessage(ConfigurationManager.AppSettings["from"], email))
            {
                message.Subject = "Registration";
                message.Body = "Dear " + firstNames + " " + surname + ",\r\n\r\nYou are registered.\r\n\r\nNumber: " + patientNo + "\r\nMobile: " + mobile
                    + "\r\nRegistration date: " + registrationDate + "\r\n\r\n" + ConfigurationManager.AppSettings["WebAddy"];
                mailSender.Send(message);
            }
            return true;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }

    #endregion
}
