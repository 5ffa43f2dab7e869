/*
 * Lists the stored notes of one surface record, newest first, and saves new notes typed into the
 * editor. The one-argument ReloadControl resolves the field id to a field name, keeps the record
 * id and that name in ViewState, clears the editor, then calls the parameterless ReloadControl,
 * which queries and binds the notes. btnSaveNote_Click reads the same two ViewState values, so a
 * save only targets a record after the one-argument overload has run. Without it, the id reads as
 * 0 and the name as empty.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;

/// <summary>
/// A record's notes, newest first, with an editor to add one. The grid and surface controls call
/// ReloadControl(oSurfaceFieldData) with the record (surfaceItemId) and the notes field
/// (surfaceFieldID; 0 means every note of the record).
/// </summary>
public partial class controls_module_surfacenotes : UserControl, IControlBase
{
    protected Repeater rptNotes;
    protected Label lblNoNotes;
    protected RadEditor radNote;
    protected Button btnSaveNote;

    public void ReloadControl(oSurfaceFieldData data)
    {
        string fieldName = "";
        // The loop keeps the name of the last matching field. If nothing matches, for example with
        // surfaceFieldID 0, fieldName stays empty and the notes are not filtered by field.
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", data.surfaceFieldID.ToString(), "", "pal_", false))
        {
            fieldName = field.surfaceFieldName;
        }
        // ViewState keeps both values across postbacks such as the save click.
        ViewState["notesItemId"] = data.surfaceItemId;
        ViewState["notesFieldName"] = fieldName;
        radNote.Content = "";
        ReloadControl();
    }

    public void ReloadControl()
    {
        int itemId = Convert.ToInt32(ViewState["notesItemId"]);
        string fieldName = Convert.ToString(ViewState["notesFieldName"]);

        // Criteria names and values are parallel comma lists matched by position. A field name
        // adds a fourth pair, for example ",fieldName" and ",Comments".
        string criteria = "moduleId,entityId,typeId";
        string values = Convert.ToInt32(AppModule.Surface) + "," + itemId + "," + Convert.ToInt32(pNums.NoteType.Notes);
        if (fieldName != "")
        {
            criteria += ",fieldName";
            values += "," + fieldName;
        }
        ArrayList notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), criteria, values, "dateSaved DESC", "pal_", false);

        rptNotes.DataSource = notes;
        rptNotes.DataBind();
        // The empty-list label shows only when the query returned no notes.
        lblNoNotes.Visible = notes.Count == 0;
    }

    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser user = handler.ReturnUser();

            oNote note = new oNote();
            note.moduleId = Convert.ToInt32(AppModule.Surface);
            note.typeId = Convert.ToInt32(pNums.NoteType.Notes);
            note.entityId = Convert.ToInt32(ViewState["notesItemId"]);
            note.fieldName = Convert.ToString(ViewState["notesFieldName"]);
            // The title combines the saving user's name with the formatted current time.
            note.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
            note.caption = radNote.Content;
            note.dateSaved = DateTime.Now;
            note.isActive = true;
            note.userIdSaved = user.recId;
            note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);

            radNote.Content = "";
            // Rebinding makes the new note appear at the top of the list.
            ReloadControl();
        }
        catch (Exception ex)
        {
            exception.HandleException("notes:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect lets the current request finish instead of aborting it.
            Response.Redirect("/error", false);
        }
    }
}
