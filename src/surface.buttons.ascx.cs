/*
 * Handles clicks from the surface form's command buttons in one shared handler and picks the
 * action from the clicked button's ID. One button toggles a patient visit between pending and in
 * progress. Going to in progress saves a new visit log row with a sign-in time; going back to
 * pending stamps a sign-out time on the newest row for this surface item. Each side also restyles
 * the button and rewrites its text, and the next click reads that text to choose its branch. The
 * other buttons copy values between sections of the form, such as patient, spouse, mother and
 * father details into the account-payer, emergency-contact, main-member and spouse sections. They
 * find controls by ID under pnlSurfaceForm and assign text box text, textarea values or dropdown
 * selected positions.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
	/// <summary>
	/// Each button wired to this handler is told apart only by its server ID, and an ID that
	/// matches no case falls through the switch and does nothing. Every copy case finds controls by
	/// ID under pnlSurfaceForm. If a control with that ID is not there, FindControl returns null
	/// and the following property access throws. If the control found is of another type, the cast
	/// throws. The IDs in each case must therefore match the markup exactly.
	/// </summary>
	protected void surfaceButton_Click(object sender, EventArgs e)
	{
		// The cast assumes every control that raises this event is a Button; any other sender
		// throws InvalidCastException before any case runs.
		Button pButton = (Button)sender;
		// The switch uses the ID and not the text, because the status button's text changes at
		// runtime while its ID stays fixed.
		string sButtonID = pButton.ID;
		// C# matches strings in a switch ordinally and case-sensitively, so IDs that differ only
		// in letter case count as different keys.
		switch (sButtonID)
		{

			
			// The status toggle is the only case that writes to storage; every other case changes
			// only control values on the current page.
			case "PatientProfile_PatientStatus":
				// An exact text comparison sets the direction. Only the text 'Status: Pending'
				// starts a visit, and any other text goes to the sign-out branch, including
				// 'Status: In Progress' or text this method never set. For example, a click on
				// 'Status: Pending' saves a log row and shows 'Status: In Progress'; the next
				// click stamps that row's sign-out time and shows 'Status: Pending' again.
				if (pButton.Text == "Status: Pending")
				{
					//Record The Sign-In/Check-In Time
					oMedicalPatientVisitLog pItem = new oMedicalPatientVisitLog();
					// DateTime.Now gives the server's local time, and the sign-out branch stamps
					// its time the same way, so both values come from the same clock.
					pItem.signInDate = DateTime.Now;
					// Links the row to the current surface item. The sign-out branch later queries
					// by this same surfaceItemId to find the row again.
					pItem.surfaceItemId = this.SurfaceAppItemId;
					// Saves a new log row. The key column name 'recId' and the prefix 'pal_'
					// appear again in the query and update calls below. Keep them identical in all
					// three calls, because the sign-out branch looks rows up with the same values.
					xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), pItem, "pal_");
					//Set Button Text & Ccs Classes
					pButton.AddCssClass("btn-success");
					// btn-danger is removed in both branches even though neither branch adds it. A
					// button that arrives with that class therefore loses it on its first click
					// either way.
					pButton.RemoveCssClass("btn-warning");
					pButton.RemoveCssClass("btn-danger");
					// The new text makes the next click take the sign-out branch.
					pButton.Text = "Status: In Progress";
				}
				else
				{
					//Record The Sign-Off/Check-Out Time
					foreach (oMedicalPatientVisitLog pItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", this.SurfaceAppItemId.ToString(), "signInDate DESC", "pal_"))
					{
						// The loop body runs for the first row only. The query orders by
						// signInDate DESC, so that row is the most recent sign-in for this surface
						// item. If no row matches, the body never runs and nothing is written, yet
						// the button below still switches back to Pending.
						pItem.signOutDate = DateTime.Now;
						// The update is keyed by this row's own recId, so only this row changes
						// and earlier visit rows are left as they were.
						xData.UpdateTyped("recId", pItem.recId.ToString(), typeof(oMedicalPatientVisitLog), pItem, "pal_");
						// Stops after the newest row. Without the break, every earlier visit row
						// for this item would get the same sign-out time.
						break;
					}
					//Set Button Text & Ccs Classes
					pButton.AddCssClass("btn-warning");
					// Styling mirrors the sign-in branch: the warning class goes on and the other
					// two come off, so the two states can be told apart by class alone.
					pButton.RemoveCssClass("btn-success");
					pButton.RemoveCssClass("btn-danger");
					// Putting back the pending text makes the next click save a fresh sign-in row
					// instead of changing the one just closed.
					pButton.Text = "Status: Pending";
				}
				// Neither branch calls UpdatePanel.Update, so the new button text and classes
				// reach the browser only in whatever part of the page this postback renders.
				break;

			
			//////////////////////////////////////////////////////////
			/// PatientInformation_PersonResponsibleforAccountPayment
			//////////////////////////////////////////////////////////
			
			case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_IDPassportNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_DateofBirth")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmailAddress")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress1")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress1")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress2")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress2")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress3")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress3")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress4")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress4")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress5")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress5")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress6")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress6")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress1")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress1")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress2")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress2")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress3")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress3")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress4")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress4")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress5")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress5")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress6")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress6")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmployerName")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Occupation")).Text;
				// Copy from patient covers 23 fields, including six postal and six physical
				// address lines held in separate text boxes. The spouse, mother and father copies
				// below set only eleven of these fields and no address lines, so the address boxes
				// keep whatever they held before.
				break;

			// Title is copied by SelectedIndex, that is, by position. If the source selects its
			// third item, the target selects its third item, which is the same title only when
			// both lists hold the same items in the same order. An index past the end of the
			// target list makes the setter throw ArgumentOutOfRangeException. The source IDs here
			// use the prefix 'SpouseDetailsifapplicable_' with a lowercase 'if', and each lookup
			// finds only a control whose ID is spelled exactly that way.
			case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_IDPassportNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_DateofBirth")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_EmailAddress")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_EmployerName")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Occupation")).Text;
				// Values are copied as they stand, with no trimming or checking. An empty spouse
				// field therefore blanks the matching account-payer field.
				break;

			// Same eleven-field mapping as the spouse copy, read from the MotherDetails_ controls.
			case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromMother":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_IDPassportNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_DateofBirth")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_EmailAddress")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_EmployerName")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Occupation")).Text;
				// None of the four account-payer copies calls UpdatePanel.Update, unlike the
				// textarea cases further down. The copied values reach the browser only with
				// whatever part of the page this postback renders.
				break;

			// Same eleven-field mapping again, read from the FatherDetails_ controls. Clicking
			// another copy button afterwards replaces all eleven fields, so the last source
			// clicked wins.
			case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromFather":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_IDPassportNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_DateofBirth")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_EmailAddress")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_EmployerName")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Occupation")).Text;
				// Employer and occupation are copied here, while the emergency-contact copies
				// below leave them out.
				break;

			//////////////////////////////////////////////////////////
			/// PatientInformation_EmergencyContact
			//////////////////////////////////////////////////////////
			
			case "PatientInformation_EmergencyContact_CopyFromFather":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Father";
				// The emergency-contact copy moves six fields from the father: title, names and
				// the three phone numbers. It leaves out the ID number, date of birth and e-mail
				// address. Relationship is then overwritten with the fixed word 'Father', even if
				// the user had typed something else there.
				break;

			// Same six-field mapping as the father case, read from the MotherDetails_ controls.
			case "PatientInformation_EmergencyContact_CopyFromMother":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Mother";
				// Relationship becomes the literal word 'Mother', whatever title or name was
				// copied above it.
				break;

			// Reads the spouse controls through the lowercase-'if' prefix
			// 'SpouseDetailsifapplicable_', the same spelling as the account-payer spouse copy.
			case "PatientInformation_EmergencyContact_CopyFromSpouse":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Spouse";
				// Sets Relationship to 'Spouse'. Clicking any of the three emergency buttons again
				// replaces all seven fields, including Relationship.
				break;

			//////////////////////////////////////////////////////////
			/// PatientInformation_SpouseDetailsIfapplicable
			//////////////////////////////////////////////////////////
			
			case "PatientInformation_SpouseDetailsIfapplicable_CopyPatientAddress":
				((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress")).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Value;
				((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress")).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Value;
				((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_PatientDetails")).Update();
				// Addresses here are HtmlTextArea controls, so they are copied through Value
				// instead of Text. Both the residential and postal values are overwritten.
				// Update() then asks the UpdatePanel with ID upPatientInformation_PatientDetails
				// to re-render in the partial postback response. That ID names the patient-details
				// section.
				break;

			//////////////////////////////////////////////////////////
			/// PatientInformation_PatientDetails
			//////////////////////////////////////////////////////////
			
			case "PatientInformation_PatientDetails_CopyResidentialToPostal":
				((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Value;
				((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_PatientDetails")).Update();
				// Overwrites the postal address with the residential address in the same section,
				// leaving the residential value as it was. The panel Update makes the change show
				// on a partial postback.
				break;
			
			//////////////////////////////////////////////////////////
			/// PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid
			//////////////////////////////////////////////////////////
			
			case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromPatient":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_IDPassportNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_DateofBirth")).Text;
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Gender")).SelectedIndex; 
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmailAddress")).Text;
				((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress")).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Value;
				((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress")).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Value;
				((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid")).Update();
				// Fills the main-member section from the patient details with twelve values:
				// title, surname, first names, ID, date of birth, Gender, three phone numbers,
				// e-mail and the two address textareas. Gender is copied by list position, like
				// Title. Employer and occupation are not copied. The main-member panel is then
				// refreshed so the new values show.
				break;
			
			// Spouse version of the main-member copy. It reads the capital-'I' prefix
			// 'SpouseDetailsIfapplicable_' and sets the same twelve values plus EmployerName,
			// thirteen in all.
			case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromSpouse":
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Title")).SelectedIndex;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Surname")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_FirstNames")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_IDPassportNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_DateofBirth")).Text;
				((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Gender")).SelectedIndex; 
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_MobileNumber")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneH")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneW")).Text;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmailAddress")).Text;
				((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress")).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress")).Value;
				((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress")).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress")).Value;
				((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmployerName")).Text;
				((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_SpouseDetailsIfapplicable")).Update();
				// The panel refreshed here is upPatientInformation_SpouseDetailsIfapplicable, the
				// spouse section that supplied the values. The patient version above refreshes the
				// main-member panel that received its values.
				break;
		}
	}
}
