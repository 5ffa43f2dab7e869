/*
 * Helper routines of the surface control for bulk edits, calculated fields, grid tab and wizard
 * tab state, new or cloned item entry, and compare dropdowns. Bulk inputs are found in
 * pnlBulkUpdate as "bulk_" plus the field name. ClearBulkUpdate blanks them, and SaveBulkUpdate
 * reads them into oSurfaceFieldData objects that it appends to a list the caller supplies. The
 * calculation helpers read and write controls in pnlSurfaceForm, and SetPatientType stores
 * Session["PatientType"], which SetCustomVisible then reads to show either the adult or the baby
 * fields. CloneSurface hands a copied item to the form through Session["SurfaceControlParcel"] and
 * a redirect, while BindCompareDropdowns fills each compare column and renders it through
 * ddlCompare_SelectedIndexChanged. Most methods log exceptions through exception.HandleException
 * and redirect to /error without ending the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using System.Web.UI.HtmlControls;

public partial class controls_surface_surface : ISurfaceBase
{

	#region Clear BulkUpdate

	/// <summary>
	/// Blanks the bulk update inputs so a new bulk edit starts empty. Only Date, Numeric, Lookup
	/// and TextArea fields have their inputs reset, and any other type falls through the switch
	/// untouched. A field whose "bulk_" control is absent is skipped by the null checks.
	/// </summary>
	protected void ClearBulkUpdate(ArrayList bulkFields)
	{
		try
		{
			foreach (oSurfaceField f in bulkFields)
			{
				// Tab and field panels are containers with no "bulk_" input, so they are passed
				// over before the enum conversion.
				if (f.surfaceFieldTypeId == pNums.FieldType.TabPanel.GetHashCode() || f.surfaceFieldTypeId == pNums.FieldType.FieldPanel.GetHashCode()) { continue; }
				// Enum.ToObject accepts any integer, so an id that is not defined in
				// pNums.FieldType converts without error and then matches no case.
				pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId);
				switch (fieldType)
				{
					case pNums.FieldType.Date:
						// The direct cast throws InvalidCastException if a control with this ID
						// exists but is of another type; the catch below handles that.
						TextBox txtDate = (TextBox)pnlBulkUpdate.FindControl("bulk_" + f.surfaceFieldName);
						if (txtDate != null) { txtDate.Text = ""; }
						break;
					case pNums.FieldType.Numeric:
						TextBox txtNumeric = (TextBox)pnlBulkUpdate.FindControl("bulk_" + f.surfaceFieldName);
						if (txtNumeric != null) { txtNumeric.Text = ""; }
						break;
					case pNums.FieldType.Lookup:
						DropDownList ddlLookup = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + f.surfaceFieldName);
						if (ddlLookup != null) { ddlLookup.ClearSelection(); }
						break;
					case pNums.FieldType.TextArea:
						TextBox txtLongString = (TextBox)pnlBulkUpdate.FindControl("bulk_" + f.surfaceFieldName);
						if (txtLongString != null) { txtLongString.Text = ""; }
						break;
				}
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
			// Passing false keeps the redirect from ending the request, so the page lifecycle
			// continues after the catch.
			Response.Redirect("/error",false);
		}
	}


    /// <summary>
    /// Builds one oSurfaceFieldData per bulk field, except Grouping and File fields, for the given
    /// item and appends it to surfaceData; persisting the list is left to the caller. When a stored
    /// value already exists for the field, that object is reused, so its recId and its untouched
    /// value columns carry over. Returns true on success, or false after logging and redirecting.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {
        try
        {
            // Loads every stored value of this item in a single query, keyed by surfaceId and
            // surfaceItemId, so the loop below filters in memory rather than querying once per
            // field.
            DataTable surfaceFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");
            // Clone copies only the schema, giving an empty buffer whose columns match the rows
            // filtered out for each field.
            DataTable tempDataTable = surfaceFieldData.Clone();

            foreach (oSurfaceField bulkField in bulkFields)
            {
                if (bulkField.surfaceFieldTypeId != pNums.FieldType.Grouping.GetHashCode() && bulkField.surfaceFieldTypeId != pNums.FieldType.File.GetHashCode())
                {
                    oSurfaceFieldData data = new oSurfaceFieldData();
                    // Emptied on each pass so rows from the previous field cannot be read as this
                    // field's value.
                    tempDataTable.Clear();
                    (from enVal in surfaceFieldData.AsEnumerable()
                     where enVal.Field<int>("surfaceFieldID") == bulkField.recId
                     select enVal).CopyToDataTable<DataRow>(tempDataTable, LoadOption.OverwriteChanges);

                    // Only the first matching row is taken. With no match, data stays the fresh
                    // object created above.
                    foreach (oSurfaceFieldData d in utils.ConvertDataTableToList(tempDataTable, typeof(oSurfaceFieldData)))
                    {
                        data = d;
                        break;
                    }

                    // The keys are set after the copy, so even a fresh object is tied to this
                    // field and item.
                    data.surfaceFieldID = bulkField.recId;
                    data.surfaceId = _surfaceItem.surfaceId;
                    data.surfaceItemId = _surfaceItem.recId;

                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), bulkField.surfaceFieldTypeId))
                    {
                        // TryParse leaves 0 when the text does not parse, so "12a" or an empty box
                        // stores 0. A field named ParentSurfaceItemId is never overwritten here
                        // and keeps its stored value.
                        case pNums.FieldType.Integer:
                            TextBox txb = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (txb != null)
                            {
                                if (bulkField.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    int i = 0;
                                    int.TryParse(txb.Text, out i);
                                    data.surfaceFieldValueNum = i;
                                }
                            }
                            break;
                        // As with integers, text that fails to parse stores 0; parsing follows the
                        // current culture.
                        case pNums.FieldType.Decimal:
                            TextBox txbDecimal = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (txbDecimal != null)
                            {
                                decimal d = 0;
                                decimal.TryParse(txbDecimal.Text, out d);
                                data.surfaceFieldValueDecimal = d;
                            }
                            break;
                        case pNums.FieldType.Lookup:
                            DropDownList ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (ddl != null)
                            {
                                // A lookup with a relationalObject other than "" or "0" stores the
                                // selected value as text. Otherwise the value is parsed into
                                // surfaceFieldLookupID, and an empty selection gives 0.
                                if (bulkField.relationalObject.Length > 0 && bulkField.relationalObject != "0")
                                {
                                    data.surfaceFieldValueChar = ddl.SelectedValue.ToString();
                                }
                                else
                                {
                                    int i = 0;
                                    int.TryParse(ddl.SelectedValue, out i);
                                    data.surfaceFieldLookupID = i;
                                }
                            }
                            break;
                        case pNums.FieldType.TextArea:
                            TextBox txbtext = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (txbtext != null)
                            {
                                data.surfaceFieldValueChar = txbtext.Text;
                            }
                            break;
                    }
                    // Added even when no control was found or the type has no case, so such fields
                    // are saved with their stored values under the keys set above.
                    surfaceData.Add(data);
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
            return false;
        }
    }
	#endregion

	#region Calculate Actions

	/// <summary>
	/// Writes the whole years between the source date and now into the destination box. Nothing
	/// happens when the source is empty or either box is missing.
	/// </summary>
	private void CalculateAge(string sourceID, string destinationID)
	{
		oAge age = new oAge();
		TextBox txtSource = (TextBox)pnlSurfaceForm.FindControl(sourceID);
		TextBox txtDest = (TextBox)pnlSurfaceForm.FindControl(destinationID);

		if (txtSource != null && txtSource.Text != string.Empty &&
			txtDest != null)
		{
			age = utils.FormatAge(utils.formatStringToDate(txtSource.Text), DateTime.Now);

			txtDest.Text = age.years.ToString();
		}
	}

	/// <summary>
	/// Maps sourceValue to a band in another surface, whose id is held in actionValue. Rows are
	/// sorted by Bottom. The first row is open below and matches when value &lt;= Top, the last row
	/// is open above and matches when value &gt;= Bottom, and middle rows match inclusively on both
	/// ends. Example with bands 0–10 A, 11–20 B and 21–30 C: 25 fails rows one and two, then the
	/// last row matches because 25 &gt;= 21, giving "C"; -5 gives "A". Returns "" when the id is
	/// not positive, a column is missing, or no band matches.
	/// </summary>
	private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
	{
		string returnValue = "";

		try
		{
			int lookupSurfaceId = 0;
			Int32.TryParse(lookupField.actionValue, out lookupSurfaceId);

			if (lookupSurfaceId > 0)
			{
				DataTable dt = xData.GetSurfaceDataAll(lookupSurfaceId, true, false);

				foreach (DataColumn c in dt.Columns)
				{
					// Renaming by suffix frees the band logic from the lookup surface's own column
					// prefixes. A second column with the same suffix would collide with the name
					// already assigned and throw, which lands in the catch.
					if (c.ColumnName.EndsWith("_Bottom")) { c.ColumnName = "Bottom"; }
					else if (c.ColumnName.EndsWith("_Top")) { c.ColumnName = "Top"; }
					else if (c.ColumnName.EndsWith("_Lookup")) { c.ColumnName = "Lookup"; }
				}

				if (dt.Columns["Bottom"] != null && dt.Columns["Top"] != null && dt.Columns["Lookup"] != null)
				{
					// Sorting only affects DefaultView, so the rows are iterated through ToTable()
					// to get them in Bottom order.
					dt.DefaultView.Sort = "Bottom";
					int ctr = 0;
					foreach (DataRow r in dt.DefaultView.ToTable().Rows)
					{
						decimal bottom = new decimal();
						// A Bottom that fails to parse is tolerated only on the first row, which
						// never compares against bottom; on any other row it skips the row.
						if (!Decimal.TryParse(r["Bottom"].ToString(), out bottom))
						{ if (ctr != 0) { continue; } }

						decimal top = new decimal();
						// Likewise, a Top that fails to parse is tolerated only on the last row,
						// which never compares against top.
						if (!Decimal.TryParse(r["Top"].ToString(), out top))
						{ if (ctr != dt.Rows.Count - 1) { continue; } }

						if (ctr == 0)
						{
							if (sourceValue <= top)
							{
								returnValue = r["Lookup"].ToString();
								break;
							}
						}
						else if (ctr == dt.Rows.Count - 1)
						{
							if (sourceValue >= bottom)
							{
								returnValue = r["Lookup"].ToString();
								break;
							}
						}
						else
						{
							if (sourceValue >= bottom && sourceValue <= top)
							{
								returnValue = r["Lookup"].ToString();
								break;
							}
						}


						ctr = ctr + 1;
					}
				}
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error",false); }

		return returnValue;
	}

	/// <summary>
	/// Same band lookup as the oSurfaceField overload, but it reads the lookup surface id from the
	/// row's actionValue column for callers that hold raw field rows.
	/// </summary>
	private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
	{
		string returnValue = "";

		try
		{
			int lookupSurfaceId = 0;
			Int32.TryParse(lookupFieldRow["actionValue"].ToString(), out lookupSurfaceId);

			if (lookupSurfaceId > 0)
			{
				DataTable dt = xData.GetSurfaceDataAll(lookupSurfaceId, true, false);

				foreach (DataColumn c in dt.Columns)
				{
					if (c.ColumnName.EndsWith("_Bottom")) { c.ColumnName = "Bottom"; }
					else if (c.ColumnName.EndsWith("_Top")) { c.ColumnName = "Top"; }
					else if (c.ColumnName.EndsWith("_Lookup")) { c.ColumnName = "Lookup"; }
				}

				if (dt.Columns["Bottom"] != null && dt.Columns["Top"] != null && dt.Columns["Lookup"] != null)
				{
					dt.DefaultView.Sort = "Bottom";
					int ctr = 0;
					foreach (DataRow r in dt.DefaultView.ToTable().Rows)
					{
						decimal bottom = new decimal();
						if (!Decimal.TryParse(r["Bottom"].ToString(), out bottom))
						{ if (ctr != 0) { continue; } }

						decimal top = new decimal();
						if (!Decimal.TryParse(r["Top"].ToString(), out top))
						{ if (ctr != dt.Rows.Count - 1) { continue; } }

						if (ctr == 0)
						{
							if (sourceValue <= top)
							{
								returnValue = r["Lookup"].ToString();
								break;
							}
						}
						else if (ctr == dt.Rows.Count - 1)
						{
							if (sourceValue >= bottom)
							{
								returnValue = r["Lookup"].ToString();
								break;
							}
						}
						else
						{
							if (sourceValue >= bottom && sourceValue <= top)
							{
								returnValue = r["Lookup"].ToString();
								break;
							}
						}


						ctr = ctr + 1;                        
					}
				}
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error",false); }

		return returnValue;
	}

	/// <summary>
	/// Stores 1 in Session["PatientType"] when the selected text contains "Adult" (a case-sensitive
	/// match) and 2 otherwise, then reapplies field visibility. An empty list has no SelectedItem,
	/// and the resulting exception is caught.
	/// </summary>
	private void SetPatientType(string sourceID)
	{
		try
		{
			DropDownList ddlSource = (DropDownList)pnlSurfaceForm.FindControl(sourceID);

			if (ddlSource != null)
			{
				if (ddlSource.SelectedItem.Text.Contains("Adult")) { Session["PatientType"] = 1; }
				else { Session["PatientType"] = 2; }

				SetCustomVisible();
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error",false); }
	}

	/// <summary>
	/// Writes the birthday derived from the source text as dd/MM/yyyy. Unlike CalculateAge, it runs
	/// even when the source text is empty, so that case is left to utils.FormatBirthdayFromID.
	/// </summary>
	private void CalculatebirthdayFromID(string sourceID, string destinationID)
	{
		oAge age = new oAge();
		TextBox txtSource = (TextBox)pnlSurfaceForm.FindControl(sourceID);
		TextBox txtDest = (TextBox)pnlSurfaceForm.FindControl(destinationID);

		if (txtSource != null && txtDest != null)
		{
			txtDest.Text = utils.FormatBirthdayFromID(txtSource.Text).ToString("dd/MM/yyyy");
		}
	}

	#endregion

	#region KeepSelectedGridTab

    /// <summary>
    /// Reselects the grid tab that holds the given repeater after a postback. The repeater ID must
    /// be "rpt" followed by an integer field id, because Int32.Parse throws otherwise and this
    /// method has no catch.
    /// </summary>
    private void KeepSelectedGridTab(System.Web.UI.WebControls.Repeater repeater)
	{
		if (SurfaceApp != null)
		{
			if (MainGridOptions.isTabbed)
			{
                int surfaceFieldId = Int32.Parse(repeater.ID.Replace("rpt", ""));
				// Active, top-level TabPanel fields ordered by sequence. Their order has to match
				// the list items in #gSurfaceTabs for the positional eq() selector to hit the
				// right tab.
				ArrayList tabList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + pNums.FieldType.TabPanel.GetHashCode(), "sequence", "pal_");
				int tabSelectedIndex = 0;
				foreach (oSurfaceField tab in tabList)
				{
					tabSelectedIndex = tabSelectedIndex + 1;
                    if (tab.recId == surfaceFieldId)
					{
						// tabSelectedIndex is 1-based while eq() is 0-based, so the third tab
						// produces li:eq(2).
						string jsCode = "$('#gSurfaceTabs li:eq(" + (tabSelectedIndex - 1) + ") a').tab('show');";

						// The fixed key means only one ClickGridTab script of this page type is
						// emitted per response.
						ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ClickGridTab", jsCode, true);
						break;
					}
				}
			}
		}
	}

	#endregion

	#region Build Control

	/// <summary>
	/// Builds the surface app template for each module record matching the Surfaces module, using
	/// the module's control path. The method is static and uses no page or session state.
	/// </summary>
	internal static void BuildControl(oSurface surface)
	{
		foreach(oModule module in xData.GetTypedByCriteriaSpecific("recId",typeof(oModule),"recId",((int)pNums.Module.Surfaces).ToString(),"","pal_"))
		{
			surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
		}
	}

	#endregion

	#region New Item

	/// <summary>
	/// Opens a blank form for a new item. On a "STUD-1" setup, it first checks whether the user has
	/// exam numbers left for each GenerateStudyRegisterNumber control field, and it shows a modal
	/// instead of the form when none remain.
	/// </summary>
	private void NewItem()
	{
		oSurface surface = SurfaceApp;
		
		// Clearing the current item, clone flag and active tab first keeps the new form from
		// inheriting the previous item's state.
		SurfaceAppItem = null;
		SurfaceAppItemId = 0;
		IsClone = false;
		ActiveTabPanel = string.Empty;

		oSurfaceItem surfaceItem = new oSurfaceItem();
		surfaceItem.surfaceId = surface.recId;

		bool noExamNumbersLeft = false;

		//Exam Nr Check:
		if (handler.ReturnSetup(false).code == "STUD-1")
		{
			foreach (oSurfaceField cf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,actionType", surfaceItem.surfaceId + ",1," + pNums.FieldType.ControlField.GetHashCode() + "," + pNums.SurfaceFieldActionType.GenerateStudyRegisterNumber.GetHashCode(), "", "pal_"))
			{
				int userId = 0;
				// Without a user in session, the procedure is queried with userId 0.
				if(utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;

				List<oDynamicParam> paramList = new List<oDynamicParam>();

				oDynamicParam userParam = new oDynamicParam();
				userParam.paramDisplayName = "userId"; 
				userParam.paramObject = userId;
				paramList.Add(userParam);

				// Only the row count of the procedure's result is used here.
				DataTable codesLeft = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", paramList, "pal_",false);
                
                // No rows means no exam numbers remain. The modal is shown instead of the form,
                // and noExamNumbersLeft keeps the form from opening.
                if (codesLeft.Rows.Count == 0)
				{
					noExamNumbersLeft = true;

					System.Web.UI.WebControls.Label lblHeader = (Label)FindControl("lblModCleanTitle");
					System.Web.UI.WebControls.Literal litBody = (System.Web.UI.WebControls.Literal)FindControl("litModCleanBody");
					if (lblHeader != null && litBody != null)
					{
						lblHeader.Text = "All Exam Numbers used";
						StringBuilder sb = new StringBuilder();

						sb.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Alex or Jordan to re-issue Exam Numbers to your profile.");

						litBody.Text = sb.ToString();

					}
					// The modal ID carries the surface name so that each surface on the page opens
					// its own modal.
					ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
				}
			}
		}
		if (!noExamNumbersLeft)
		{
			PopulateSurfaceForm(surfaceItem, true);
			TogglePanels("pnlSurfaceForm");
			// The form modal is opened only for surfaces marked isModal; otherwise the toggled
			// panel is shown inline.
			if(SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
		}
	}


    /// <summary>
    /// Packs the surface and the item with recId itemId, flagged as a clone, into
    /// Session["SurfaceControlParcel"] and redirects to the same page in form mode. If no item
    /// matches, the method does nothing.
    /// </summary>
    protected void CloneSurface(int itemId) {
        try {
            //get the surface item clone it and send it off
            foreach (oSurfaceItem svItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString())) {
                IsClone = true;
                framework_business.pNums.SurfaceGridEditType svEditType = (framework_business.pNums.SurfaceGridEditType)Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);
                oSurfaceControlParcel svParcel = new oSurfaceControlParcel();
                svParcel.SurfaceApp = SurfaceApp;

                svParcel.SurfaceAppItem = svItem;

                svParcel.IsClone = true;

                Session["SurfaceControlParcel"] = svParcel;

                // Splitting on '?' drops the existing query string, leaving mode=form as the only
                // parameter.
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
	#endregion

	#region Custom Visible

	/// <summary>
	/// Shows adult-only fields when Session["PatientType"] is 1 and baby-only fields when it is 2;
	/// any other number hides both sets. Each patient information update panel that is present is
	/// then told to refresh. Nothing happens when the session value is missing.
	/// </summary>
	private void SetCustomVisible()
	{
		try
		{
			if (utils.verifySession("PatientType"))
			{
				// A non-numeric session value makes Convert throw, which the catch handles.
				bool showAdultFields = (System.Convert.ToInt32(Session["PatientType"].ToString()) == 1);
				bool showBabyFields = (System.Convert.ToInt32(Session["PatientType"].ToString()) == 2);

				pNums.PatientType thePatient = ((pNums.PatientType)System.Convert.ToInt32(Session["PatientType"].ToString()));

				//Patient Details
				Control c = this.FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
				if (c != null) c.Visible = showAdultFields;				
				
				c = this.FindControl("srtPatientInformation_PatientDetails_TelephoneH");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_TelephoneW");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_EmailAddress");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_EmployerName");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_Occupation");
				if (c != null) c.Visible = showAdultFields;
				
				c = this.FindControl("srtPatientInformation_PatientDetails_Age");
				if (c != null) c.Visible = showBabyFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
				if (c != null) c.Visible = showBabyFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
				if (c != null) c.Visible = showBabyFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
				if (c != null) c.Visible = showBabyFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
				if (c != null) c.Visible = showBabyFields;

				c = this.FindControl("srtPatientInformation_PatientDetails_Placeholder");
				if (c != null) c.Visible = showBabyFields;

				//Mother Details for Babies
				c = this.FindControl("divfPatientInformation_MotherDetails");
				if (c != null) c.Visible = showBabyFields;

				//Father Details for Babies
				c = this.FindControl("divfPatientInformation_FatherDetails");
				if (c != null) c.Visible = showBabyFields;

				//Spouse Details for Adults
				c = this.FindControl("divfPatientInformation_SpouseDetailsifapplicable");
				if (c != null) c.Visible = showAdultFields;

				//Person Responsible for Payment
				c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
				if (c != null) c.Visible = showBabyFields;

				c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
				if (c != null) c.Visible = showBabyFields;

				//Emergency Contact
				c = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
				if (c != null) c.Visible = showAdultFields;

				c = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
				if (c != null) c.Visible = showBabyFields;

				c = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
				if (c != null) c.Visible = showBabyFields;

				// Visibility is changed on the server, so each panel that exists is updated
				// explicitly to re-render the change during a partial postback.
				if (this.FindControl("upPatientInformation_PatientDetails") != null)
				{
					UpdatePanel updatePanel = (UpdatePanel)this.FindControl("upPatientInformation_PatientDetails");
					updatePanel.Update();
				}
				if (this.FindControl("upPatientInformation_SpouseDetailsifapplicable") != null)
				{
					UpdatePanel updatePanel = (UpdatePanel)this.FindControl("upPatientInformation_SpouseDetailsifapplicable");
					updatePanel.Update();
				}
				if (this.FindControl("upPatientInformation_FatherDetails") != null)
				{
					UpdatePanel updatePanel = (UpdatePanel)this.FindControl("upPatientInformation_FatherDetails");
					updatePanel.Update();
				}
				if (this.FindControl("upPatientInformation_MotherDetails") != null)
				{
					UpdatePanel updatePanel = (UpdatePanel)this.FindControl("upPatientInformation_MotherDetails");
					updatePanel.Update();
				}
				if (this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null)
				{
					UpdatePanel updatePanel = (UpdatePanel)this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment");
					updatePanel.Update();
				}
				if (this.FindControl("upPatientInformation_EmergencyContact") != null)
				{
					UpdatePanel updatePanel = (UpdatePanel)this.FindControl("upPatientInformation_EmergencyContact");
					updatePanel.Update();
				}
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error",false); }
	}

	#endregion

	#region Bind Compare Dropdowns
	/// <summary>
	/// Fills every compare column's dropdown, using the first active filter field that is
	/// comparable, by sequence, as the display text. Dropdowns are found as
	/// ddlCompare_{column}__{surfaceId}, with __{parentSurface} appended when a parent surface is
	/// given. Data comes from the child surface procedure for a child surface, from the current
	/// item's children when a parent is named, or otherwise from stored field values. If no
	/// comparable field exists, nothing is bound.
	/// </summary>
	protected void BindCompareDropdowns(oSurface surface, string parentSurface = "")
	{
		try
		{
			oSurfaceField dataTextFormatField = null;
			foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isFilter,isComparable", surface.recId + ",1,1,1", "sequence", "pal_"))
			{
				dataTextFormatField = f;
				break;
			}

			if (dataTextFormatField != null)
			{
				// Columns are 1-based, and this number is what ddlCompare_SelectedIndexChanged
				// reads back as the depth.
				for (int ctr = 1; ctr <= surface.columnCount; ctr++)
				{
					DropDownList ddlCompare = null;

					if (parentSurface != "")
					{
						if (pnlSurfaceCompare.FindControl("ddlCompare_" + ctr + "__" + surface.recId + "__" + parentSurface) != null)
						{
							ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + ctr + "__" + surface.recId + "__" + parentSurface);
						}
					}
					else
					{
						if (pnlSurfaceCompare.FindControl("ddlCompare_" + ctr + "__" + surface.recId) != null)
						{
							ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + ctr + "__" + surface.recId);
						}
					}

					if (IsChildSurface)
					{
						DataTable dtCompare = new DataTable();
						List<oDynamicParam> paramList = new List<oDynamicParam>();
						oDynamicParam surfaceparam = new oDynamicParam();
						surfaceparam.paramDisplayName = "SurfaceID";
						surfaceparam.paramObject = SurfaceApp.recId;
						paramList.Add(surfaceparam);
						oDynamicParam parentSurfaceParam = new oDynamicParam();
						parentSurfaceParam.paramDisplayName = "ParentSurfaceItemId";
						parentSurfaceParam.paramObject = ParentSurfaceItemId;
						paramList.Add(parentSurfaceParam);
						dtCompare = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList, "pal_");

						ddlCompare.DataSource = dtCompare;
						ddlCompare.DataValueField = "itemID";
						ddlCompare.DataTextField = dataTextFormatField.surfaceFieldName;


						if (dataTextFormatField.surfaceFieldTypeId == pNums.FieldType.TelerikDate.GetHashCode())
						{
							// An expression column converts the field's value to DateTime so that
							// the dd/MM/yyyy format string can apply to it.
							dtCompare.Columns.Add("dateField", typeof(DateTime), dataTextFormatField.surfaceFieldName);

							ddlCompare.DataTextField = "dateField";

							ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
						}
					}
					else if (parentSurface != "")
					{
						// With a parent surface but no current item, no data source is set, so the
						// bind below yields an empty list.
						DataTable dtCompare = new DataTable();
						if (SurfaceAppItem != null)
						{
							List<oDynamicParam> paramList = new List<oDynamicParam>();
							oDynamicParam surfaceparam = new oDynamicParam();
							surfaceparam.paramDisplayName = "SurfaceID";
							surfaceparam.paramObject = surface.recId;
							paramList.Add(surfaceparam);
							oDynamicParam parentSurfaceParam = new oDynamicParam();
							parentSurfaceParam.paramDisplayName = "ParentSurfaceItemId";
							parentSurfaceParam.paramObject = SurfaceAppItem.recId;
							paramList.Add(parentSurfaceParam);
							dtCompare = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList, "pal_");

							ddlCompare.DataSource = dtCompare;
							ddlCompare.DataValueField = "itemID";
							ddlCompare.DataTextField = dataTextFormatField.surfaceFieldName;


							if (dataTextFormatField.surfaceFieldTypeId == pNums.FieldType.TelerikDate.GetHashCode())
							{
								dtCompare.Columns.Add("dateField", typeof(DateTime), dataTextFormatField.surfaceFieldName);

								ddlCompare.DataTextField = "dateField";

								ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
							}
						}
					}
					else
					{
						// Each stored value row supplies its surfaceItemId as the option value.
						// Only the TelerikDate and TextBox types set a text column.
						ddlCompare.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId + "," + dataTextFormatField.recId, "", "pal_");
						ddlCompare.DataValueField = "surfaceItemId";


						pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), dataTextFormatField.surfaceFieldTypeId);
						switch (fieldType)
						{
							case pNums.FieldType.TelerikDate:
								ddlCompare.DataTextField = "surfaceFieldValueDate";
								ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
								break;
							case pNums.FieldType.TextBox:
								ddlCompare.DataTextField = "surfaceFieldValueChar";
								break;
						}
					}                    

					ddlCompare.DataBind();

					//pre-select dropdowns
					if (ctr > 3 && ddlCompare.Items.Count > 3)
					{
						ddlCompare.SelectedIndex = 3;
						ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
					}
					else if (ctr > 2 && ddlCompare.Items.Count > 2)
					{
						ddlCompare.SelectedIndex = 2;
						ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
					}
					else if (ctr > 1 && ddlCompare.Items.Count > 1)
					{
						ddlCompare.SelectedIndex = 1;
						ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
					}
					else
					{
						// The handler still runs here, so the column renders its default first
						// item.
						ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
					}
				}
			}
		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error",false); }
	}

    /// <summary>
    /// Renders the item selected in a compare dropdown. The depth is the single character after the
    /// first underscore, so "ddlCompare_2__15" gives 2. A third "__" segment names a child
    /// template: "ddlCompare_2__15__kids" has two "__" pairs (length difference 4) and yields
    /// "kids".
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            DropDownList dd = (DropDownList)sender;
            int depth = Convert.ToInt32(dd.ID.Substring(dd.ID.IndexOf('_') + 1, 1));
            string selvalue = dd.SelectedValue;
            string childTemplateName = "";
            if (dd.ID.Length - dd.ID.Replace("__", "").Length > 2)
            {
                childTemplateName = dd.ID.Substring(dd.ID.LastIndexOf("__") + 2);
            }

            // Only the first item whose recId equals the selected value is rendered.
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", selvalue, "", "pal_", false))
            {
                PopulateSurfaceCompareView(item, depth, childTemplateName);
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
	#endregion

	#region Last Tab Used
	/// <summary>
	/// Sets up the form as a wizard that shows one tab at a time. It resumes at
	/// SurfaceAppItem.lastTabCompleted when that tab is still visible to the user, and otherwise at
	/// the first visible tab. It hides the other tabs, labels the shown one "(Step n of m)", picks
	/// the Previous, Cancel, Next or Finish buttons, and stores the tab's index in a cookie.
	/// </summary>
	private void SetLastTabUsed(ArrayList fieldTabs)
	{
		int lastTabId = 0;
		try
		{
			int maxCtr = 0;
			int panelCntr = 0;
			int maxTabs = 0;

			foreach (oSurfaceField f in fieldTabs)
			{
				// A tab is visible when it is not hidden from the wizard and the user's type is at
				// least its access level.
				if (f.isHiddenFromWizzard || User.userType < f.accessLevel) { /* do nothing */ }
				else
				{
					maxTabs = maxTabs + 1;
				}
			}

			int ctr = 0;
			oSurfaceField field;
			for (ctr = 0; ctr < fieldTabs.Count; ctr++)
			{
				field = (oSurfaceField)fieldTabs[ctr];
				if (field.isHiddenFromWizzard || User.userType < field.accessLevel) { /* do nothing */ }
				else
				{
					// maxCtr is the 1-based position of the last visible tab in the full list,
					// hidden tabs included. For tabs [A visible, B hidden, C visible], maxTabs is
					// 2 and maxCtr is 3.
					maxCtr = ctr + 1;
				}
			}

			if (SurfaceAppItem != null)
			{
				lastTabId = SurfaceAppItem.lastTabCompleted;
			}
			// A last tab that is now hidden or gone is no place to resume: the first visible tab shows.
			if (!fieldTabs.Cast<oSurfaceField>().Any(f => f.recId == lastTabId && !f.isHiddenFromWizzard && User.userType >= f.accessLevel)) lastTabId = 0;

			int loopCtr = 0;
			foreach (oSurfaceField tab in fieldTabs)
			{
				loopCtr = loopCtr + 1;

				// The cookie is keyed by surface name and created once. The value written below is
				// the shown tab's zero-based position in the full list.
				if (System.Web.HttpContext.Current.Response.Cookies["fsurfaceTabs" + SurfaceApp.name] == null) System.Web.HttpContext.Current.Response.Cookies.Add(new HttpCookie("fsurfaceTabs" + SurfaceApp.name));
				HttpCookie fsurfaceTab = System.Web.HttpContext.Current.Response.Cookies["fsurfaceTabs" + SurfaceApp.name];


				if (tab.isHiddenFromWizzard || User.userType < tab.accessLevel)
				{
					HtmlGenericControl li_Hidden = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + tab.surfaceFieldName);
					if (li_Hidden != null) li_Hidden.Attributes.Add("style", "display: none");
				}
				else
				{
					panelCntr = panelCntr + 1;
					if (lastTabId > 0)
					{
						HtmlGenericControl li_Tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + tab.surfaceFieldName);
						// When resuming, a first tab that is not the resume tab is hidden and
						// skipped. Unlike the fresh path, this branch has no null check on li_Tab.
						if (loopCtr == 1 && tab.recId != lastTabId)
						{
							li_Tab.Attributes.Add("style", "display: none");
							continue;
						}
						if (tab.recId == lastTabId)
						{
							btnPrevious.Visible = true;
							btnCancelWizzard.Visible = false;
							li_Tab.Attributes.Remove("style");
							ActiveTabPanel = li_Tab.ClientID;

							// Resuming at the third entry of the list stores "2".
							fsurfaceTab.Value = ((loopCtr) - 1).ToString();

							if (pnlSurfaceForm.FindControl("lbl_f" + tab.surfaceFieldName) != null)
							{
								Label theLabel = (Label)pnlSurfaceForm.FindControl("lbl_f" + tab.surfaceFieldName);
								// The Contains check stops repeated postbacks from appending the
								// step text twice. panelCntr counts visible tabs up to this one,
								// so the second of three visible tabs reads "(Step 2 of 3)".
								if (!theLabel.Text.Contains("(Step ")) theLabel.Text = theLabel.Text + " (Step " + panelCntr + " of " + maxTabs + ")";
							}

							// Only the last visible tab gets Finish. The validation group is the
							// li ID without "li_", so "li_fDetails" gives "fDetails".
							if (loopCtr == maxCtr)
							{
								btnFinish.Visible = true;
								btnFinish.ValidationGroup = li_Tab.ID.Replace("li_", "");
								btnNext.Visible = false;
							}
							else
							{
								btnFinish.Visible = false;
								btnNext.Visible = true;
								btnNext.ValidationGroup = li_Tab.ID.Replace("li_", "");
							}
							// Tabs after the resume tab are left as rendered, because the loop
							// ends here.
							break;
						}
						else
						{
							// Visible tabs before the resume tab are reset to class tb-item and
							// hidden.
							li_Tab.Attributes.Remove("style");
							li_Tab.Attributes.Remove("class");
							li_Tab.Attributes.Add("class", "tb-item");
							li_Tab.Attributes.Add("style", "display: none");
						}
					}
					else
					{
						HtmlGenericControl li_Tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + tab.surfaceFieldName);
						if (li_Tab != null)
						{
							// With nothing to resume, the first visible tab is shown.
							if (panelCntr == 1)
							{
								// The first tab has nothing before it: Cancel, not Previous.
								btnPrevious.Visible = false;
								btnCancelWizzard.Visible = true;
								li_Tab.Attributes.Remove("style");
								ActiveTabPanel = li_Tab.ClientID;

								fsurfaceTab.Value = ((loopCtr) - 1).ToString();

								if (pnlSurfaceForm.FindControl("lbl_f" + tab.surfaceFieldName) != null)
								{
									Label theLabel = (Label)pnlSurfaceForm.FindControl("lbl_f" + tab.surfaceFieldName);
									if (!theLabel.Text.Contains("(Step ")) theLabel.Text = theLabel.Text + " (Step " + panelCntr + " of " + maxTabs + ")";
								}

								if (loopCtr == maxCtr)
								{
									btnFinish.Visible = true;
									btnFinish.ValidationGroup = li_Tab.ID.Replace("li_", "");
									btnNext.Visible = false;
								}
								else
								{
									btnFinish.Visible = false;
									btnNext.Visible = true;
									btnNext.ValidationGroup = li_Tab.ID.Replace("li_", "");
								}
							}
							else
							{
								li_Tab.Attributes.Remove("style");
								li_Tab.Attributes.Remove("class");
								li_Tab.Attributes.Add("class", "tb-item");
								li_Tab.Attributes.Add("style", "display: none");
							}
						}
					}
				}
			}

		}
		catch (Exception ex) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error",false); }

	}
	#endregion

}
