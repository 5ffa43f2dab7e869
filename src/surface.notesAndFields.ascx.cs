/*
 * Renders a surface item's notes with their attachments, takes file uploads for the item or for a
 * note, and prepares the field editor and the inline layout tools of the surface form. Notes and
 * attachments are read through xData and written into a container's InnerHtml as Bootstrap
 * collapse panels. The add-file and add-note buttons store their own ID in hidden fields, and the
 * upload and save handlers copy that ID into each record's fieldName. The note upload handler and
 * the save and cancel buttons share ViewState["newNote"]: the first uploaded file creates and
 * saves the note, later files attach to it, and save or cancel clears it. Field editing binds the
 * lookup lists first, then PopulateFieldFormValues selects a field's stored values in them and
 * rebinds dependent lists as it goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Reflection;
using System.Text;
using System.Collections;
using System.Drawing;
using Telerik.Web.UI;
using System.Configuration;
using System.IO;


using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    #region Notes

    /// <summary>
    /// Builds the notes markup in a StringBuilder and assigns it to parentControl only at the end.
    /// A query that returns nothing, or an exception part way through, therefore leaves the
    /// container blank instead of half-filled.
    /// </summary>
    private void BindNotes(int itemId, System.Web.UI.HtmlControls.HtmlGenericControl parentControl)
    {
        try
        {
            // The container is emptied before anything else, so an early return still clears notes
            // from an earlier render.
            parentControl.InnerHtml = "";

            ArrayList alNotes = new ArrayList();

            string fieldName = "";
            // The ID "TitleLabelfNotes" gives "Title". The IndexOf test is "> 0", not ">= 0", so
            // an ID that starts with "LabelfNotes" drops to the else branch, where "TitlefNotes"
            // or "TitlevNotes" also give "Title".
            if (parentControl.ID.IndexOf("LabelfNotes") > 0)
                fieldName = parentControl.ID.Replace("LabelfNotes", "");
            else
                fieldName = parentControl.ID.Replace("fNotes", "").Replace("vNotes", "");

            // The criteria names and values are both comma-joined and pair up by position: the
            // Surface module, this item and the Notes note type.
            foreach (oNote note in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId",
                            Convert.ToInt32(AppModule.Surface).ToString() + "," + itemId.ToString() + "," + Convert.ToInt32(pNums.NoteType.Notes).ToString(), "", db, false))
            {
                alNotes.Add(note);
            }

            // With no notes the container stays empty from the assignment above.
            if (alNotes == null || alNotes.Count <= 0) { return; }

            // Sorts newest first by dateSaved, so the expanded panel below always belongs to the
            // latest note.
            oNote[] Notes = alNotes.OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // True only until the first panel is written, so that panel alone gets Bootstrap's
            // "in" class and opens expanded; the rest start collapsed.
            bool InOn = true;

            foreach (oNote Note in Notes)
            {
                // Each panel and its body get IDs built from the note's recId, which keeps the
                // toggle targets of different notes apart.
                sb.Append("<div style=\"margin-bottom:5px\" class=\"panel panel-success\" runat=\"server\" id=\"divfNote" + Note.recId.ToString() + "\" > ");
                sb.AppendLine("<div style=\"padding:0px 0px 0px 5px\" class=\"panel-heading\">");
                // The title is HTML-encoded because it is plain text holding a user's name and a
                // date.
                sb.AppendLine(System.Web.HttpUtility.HtmlEncode(Note.title));
                sb.AppendLine("<a role=\"button\" data-toggle=\"collapse\" class=\"pull-right\" data-parent=\"#accordion\" ");
                // href and aria-controls both name "tog<recId>", the ID the collapsible body
                // receives just below.
                sb.AppendLine(" href=\"#tog" + Note.recId.ToString() + "\" aria-expanded=\"true\" aria-controls=\"tog" + Note.recId.ToString() + "\">");
                sb.AppendLine("<span class=\"glyphicon glyphicon-resize-vertical\" aria-hidden=\"true\"></span>");
                sb.AppendLine("</a>");
                sb.AppendLine("</div>");

                if (InOn)
                {
                    sb.AppendLine("<div id=\"tog" + Note.recId.ToString() + "\" class=\"panel-collapse collapse in\" role=\"tabpanel\" aria-labelledby=\"headingOne\">");
                    InOn = false;
                }
                else
                {
                    sb.AppendLine("<div id=\"tog" + Note.recId.ToString() + "\" class=\"panel-collapse collapse\" role=\"tabpanel\" aria-labelledby=\"headingOne\">");
                }

                sb.AppendLine("<div class=\"panel-body\">");
                sb.AppendLine("<div class=\"row\">");
                sb.AppendLine("<div class=\"col-md-12\">");
                sb.AppendLine("<div class=\"form-horizontal\">");
                sb.AppendLine("<div class=\"row\">");

                if (Note.customValue != string.Empty)
                {
                    sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">");

                    // Looks up the note's type by its typeId and writes that type's customItem as
                    // the label in front of the value.
                    foreach (oNoteType noteType in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType),
                                      "recId", Note.typeId.ToString(), "", db, false))
                    {
                        sb.AppendLine("<b>" + System.Web.HttpUtility.HtmlEncode(noteType.customItem) + ": ");
                    }

                    sb.AppendLine(System.Web.HttpUtility.HtmlEncode(Note.customValue) + "</b></div>");
                }

                // The caption is editor HTML, so it goes through Ganss HtmlSanitizer to keep the
                // permitted markup instead of being encoded like the other fields.
                sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">" + new Ganss.Xss.HtmlSanitizer().Sanitize(Note.caption) + "</div>");

                // Note attachments are stored by radUploadNotes_FileUploaded under the Note module
                // with the note's recId as entityId, so this query finds exactly those files.
                ArrayList alAttachment = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId",
                        Convert.ToInt32(AppModule.Note).ToString() + "," + Note.recId.ToString(), "", db, false);

                if (alAttachment.Count > 0)
                {
                    sb.AppendLine("<div class=\"list-group\">");

                    foreach (oAttachment attachment in alAttachment)
                    {
                        string userName = "";

                        // Only the first matching user is used. If none matches, the name stays
                        // empty and the caption reads "( - date)".
                        foreach (ovUserShared subUser in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId",
                           attachment.userIdSaved.ToString(), "", db, false))
                        {
                            userName = subUser.name;
                            break;
                        }

                        // The caption shows who saved the file and when. Only the image preview
                        // uses it.
                        string cap = "(" + userName + " - " + utils.fixDate(attachment.dateSaved) + ")";

                        string filePath = "";
                        string logicalPath = "";
                        string fileHtml = "";

                        // File attachments link straight to the stored file. Every other type is
                        // treated as an image and opens in the preview modal.
                        if (attachment.typeId == Convert.ToInt32(pNums.AttachmentType.File))
                        {
                            // radUpload_FileUploaded saves non-image files under "<folder>/file/",
                            // so the first try uses that subfolder.
                            filePath = Server.MapPath("~/upload/" + attachment.folderName + "/file/" + attachment.fileName);
                            logicalPath = attachment.sourcePath + "/upload/" + attachment.folderName + "/file/" + attachment.fileName;

                            // When the file is not found there, the "/file" segment is taken out
                            // of both paths and the link is built from the result.
                            if (!File.Exists(filePath))
                            {
                                filePath = filePath.Replace("/file", "");
                                logicalPath = logicalPath.Replace("/file", "");
                            }

                            // The link opens the file in a new tab. Its 20×20 icon comes from
                            // GetFileTypeImage, given the physical path.
                            fileHtml = "<a class=\"list-group-item\" href=\"" + System.Web.HttpUtility.HtmlEncode(logicalPath) + "\" target=\"_blank\"><img " +
                                " height=\"20px\" width=\"20px\"" +
                                " src=\"" + GetFileTypeImage(filePath) + "\" />" + System.Web.HttpUtility.HtmlEncode(attachment.display) + "</a>";
                        }
                        else
                        {
                            // Images are read from "<folder>/image/", where the upload handlers
                            // write the resized copy.
                            filePath = Server.MapPath("~/upload/" + attachment.folderName + "/image/" + attachment.fileName);
                            logicalPath = attachment.sourcePath + "/upload/" + attachment.folderName + "/image/" + attachment.fileName;

                            // The anchor's href is "#", so clicking does not navigate. It opens
                            // the #image-preview modal and hands it the encoded title, caption and
                            // image URL in data attributes.
                            fileHtml = "<a class=\"palette-preview list-group-item\" href=\"#\"" +
                            " data-toggle=\"modal\" data-title=\"" + System.Web.HttpUtility.HtmlEncode(attachment.display) + "\" data-caption=\"" + System.Web.HttpUtility.HtmlEncode(cap) + "\"" +
                            " data-target=\"#image-preview\" data-image=\"" + System.Web.HttpUtility.HtmlEncode(logicalPath) + "\"><img " +
                            " height=\"20px\" width=\"20px\"" +
                            " src=\"" + GetFileTypeImage(filePath) + "\" />" + System.Web.HttpUtility.HtmlEncode(attachment.display) + "</a>";
                        }

                        sb.AppendLine(fileHtml);
                    }

                    sb.AppendLine("</div>");
                }

                // These seven closings match the outer panel div and the six divs opened from the
                // collapse wrapper down to the inner row.
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
            }

            // Reached only when every note rendered. An exception skips this and leaves the
            // container empty.
            parentControl.InnerHtml = sb.ToString();
        }
        catch (Exception Ex)
        {
            // Redirect with false does not end the response by throwing; the method simply returns
            // after logging.
            exception.HandleException("Task:", MethodBase.GetCurrentMethod().Name, Ex, Session["user"], true);
            Response.Redirect("/error", false); 

        }
    }

     /// <summary>
     /// Opens the add-file modal of this surface and records which field's button asked for it.
     /// </summary>
     protected void btnfAddFile_Click(object sender, EventArgs e)
    {
        LinkButton button = (LinkButton)sender;
        // radUpload_FileUploaded copies this ID into the attachment's fieldName, so each button's
        // uploads stay tagged to its field.
        hfFieldNameFile.Value = button.ID;
        // Both child modals are scrolled to the top first. Each script has its own key, so the
        // three registrations do not replace one another.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModalScroll", " $(\"#modChildApp\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModalScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);
        // The modal ID carries the surface name, so several surface controls on one page each open
        // their own modal.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModal", "$('#modAddFile" + this.SurfaceApp.name + "').modal();", true);
        upAddFile.Update();
    }

    /// <summary>
    /// Resets the add-note modal and opens it, recording which field's button asked for it.
    /// </summary>
    protected void btnfAddNotes_Click(object sender, EventArgs e)
    {
        // The custom-value label and block are cleared and hidden, and the editor is emptied, so
        // nothing from an earlier note is carried into this one.
        lblNoteTypeCustom.Text = string.Empty;
        divNoteCustom.Visible = false;

        radNewNote.Content = "";
        LinkButton button = (LinkButton)sender;
        // Read back by the note upload and save handlers as the note's and attachment's fieldName.
        hfFieldNameNote.Value = button.ID;
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalScroll", " $(\"#modChildApp\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModal", "$('#modAddNote" + this.SurfaceApp.name + "').modal();", true);
        upAddNote.Update();
    }

    /// <summary>
    /// Stores one uploaded file against the surface item and records it as an attachment.
    /// </summary>
    protected void radUpload_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment vAttachment = new oAttachment();

        try
        {
            oUser CUser = new oUser();

            // With no user in session, the handler alerts and stops before anything is written to
            // disk or the database.
            if (utils.verifySession("user")) CUser = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            // An item with id 0 has not been saved yet. It is saved first so the attachment can
            // point at its id; if that save fails the upload is dropped.
            if (this.SurfaceAppItemId == 0)
            {
                if (!PerformSave(false, false)) return;
            }

            int itemId = this.SurfaceAppItemId;

            vAttachment.entityId = itemId;
            vAttachment.fieldName = hfFieldNameFile.Value;
            vAttachment.moduleId = Convert.ToInt32(AppModule.Surface);
            vAttachment.isActive = true;
            // A MIME type such as "image/png" makes this an Image attachment; anything else, for
            // example "application/pdf", makes it a File.
            vAttachment.typeId = e.File.ContentType.StartsWith("image") ? Convert.ToInt32(pNums.AttachmentType.Image) : Convert.ToInt32(pNums.AttachmentType.File);

            // All uploads for item 42 go under "surface/42".
            string fldr = "surface/";           
            fldr += itemId.ToString();

            vAttachment.folderName = fldr;

            int userId = CUser.recId;

            if (vAttachment.recId > 0)
            {
                vAttachment.userIdUpdated = userId;
                vAttachment.dateUpdated = DateTime.Now;
            }
            else
            {
                vAttachment.userIdSaved = userId;
                vAttachment.dateSaved = DateTime.Now;
            }

            // For "report.pdf" on item 42, display is "report" and fileName becomes "42_" plus
            // nine random characters plus ".pdf", so two uploads of the same name do not overwrite
            // each other.
            vAttachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            vAttachment.fileName = vAttachment.entityId.ToString() + "_" + utils.RandomString(9, true) + Path.GetExtension(e.File.FileName);

            // Four subfolders under the item folder hold the resized image, the thumbnail, the raw
            // upload and non-image files. All of them are checked through validateFolder before
            // anything is saved.
            string serverFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/image/");
            string thumbFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/thumb/");
            string tempFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/temp/");
            string fileFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/file/");

            utils.validateFolder(serverFolder);
            utils.validateFolder(thumbFolder);
            utils.validateFolder(tempFolder);
            utils.validateFolder(fileFolder);

            // sourcePath comes from the WebAddy app setting. BindNotes puts it in front of
            // "/upload/..." to form the link.
            vAttachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // An image is first saved raw to temp. A 383×264 thumbnail is cropped from that copy,
            // and a copy resized to 400 is written to the image folder that BindNotes links to.
            if (vAttachment.typeId == Convert.ToInt32(pNums.AttachmentType.Image))
            {
                e.File.SaveAs(tempFolder + vAttachment.fileName);
                utils.ResizeCropImagePrecise((tempFolder + vAttachment.fileName), thumbFolder, vAttachment.fileName, 383, 264, false);
                utils.ResizeImage(tempFolder + vAttachment.fileName, serverFolder, vAttachment.fileName, 400, true, true);
            }
            else { 
                 // Non-image files are saved unchanged under the file folder, the first place
                 // BindNotes looks for them.
                 e.File.SaveAs(fileFolder + vAttachment.fileName);
            }

            if (vAttachment.recId > 0)
            {
                xData.UpdateTyped("recId", vAttachment.recId.ToString(), typeof(oAttachment), vAttachment, db, false);
                utils.disposeSession("Attachment");
            }
            else
            {
                // SaveTyped returns the new record's key, which is kept on the object.
                vAttachment.recId = xData.SaveTyped("recId", typeof(oAttachment), vAttachment, db, false);
            }
        }
        catch (Exception Ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, Ex,
                Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// After the file modal closes, the item's attachments are rebound for the current view or form
    /// mode, and a client postback of the form panel shows them.
    /// </summary>
    protected void btnCloseFileModal_Click(object sender, EventArgs e)
    {
        if (this.SurfaceAppItemId != 0)
        {
            BindSurfaceAttachments(this.SurfaceAppItemId, pnlSurfaceView.Visible);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
        }
    }

    /// <summary>
    /// Stores an uploaded file as an attachment of a note, creating that note the first time a file
    /// arrives.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment vAttachment = new oAttachment();

        try
        {
            oUser CUser = new oUser();

            if (utils.verifySession("user")) CUser = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            oNote curNote = new oNote();

            int itemId;

            // With no note held in ViewState, the first file saves a new note from the editor's
            // current content. That note is kept in ViewState so later files attach to the same
            // note and do not create new ones.
            if (ViewState["newNote"] == null)
            {
                if (this.SurfaceAppItemId == 0)
                {
                    // An unsaved item is saved first so the note has an entityId; if that save
                    // fails the file is dropped.
                    if (!PerformSave(false, false)) return;
                }

                itemId = this.SurfaceAppItemId;

                curNote.caption = radNewNote.Content;
                curNote.dateSaved = DateTime.Now;
                curNote.entityId = itemId;
                curNote.fieldName = hfFieldNameNote.Value;
                curNote.isActive = true;
                curNote.moduleId = Convert.ToInt32(AppModule.Surface);
                // The title is the user's name and the formatted current date, for example "Ann
                // (date)". BindNotes shows it encoded in the panel heading.
                curNote.title = CUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                curNote.typeId = Convert.ToInt32(pNums.NoteType.Notes);
                curNote.userIdSaved = CUser.recId;

                // The custom value is set only when the dropdown has a selected item; otherwise
                // the note keeps whatever oNote starts with.
                if (ddNoteCustom.SelectedItem != null) curNote.customValue = ddNoteCustom.SelectedItem.Text;

                // The note must have its recId before it goes into ViewState, because every
                // attachment below uses that id as its entityId.
                curNote.recId = xData.SaveTyped("recId", typeof(oNote), curNote, db, false);
                ViewState["newNote"] = curNote;
            }
            else {
                // Later files reuse the stored note, including its recId, so each file in the
                // batch joins the same note.
                curNote = (oNote)ViewState["newNote"];
            }

            // Linking by note id under the Note module is what BindNotes queries to list a note's
            // files.
            vAttachment.entityId = curNote.recId;
            vAttachment.fieldName = hfFieldNameNote.Value;
            vAttachment.moduleId = Convert.ToInt32(AppModule.Note);
            vAttachment.isActive = true;
            vAttachment.typeId = e.File.ContentType.StartsWith("image") ? Convert.ToInt32(pNums.AttachmentType.Image) : Convert.ToInt32(pNums.AttachmentType.File);

            // The folder uses SurfaceAppItem.recId, so note files share the item's folder with its
            // direct attachments.
            string fldr = "surface/";
            fldr += this.SurfaceAppItem.recId.ToString();

            vAttachment.folderName = fldr;

            int userId = CUser.recId;

            if (vAttachment.recId > 0)
            {
                vAttachment.userIdUpdated = userId;
                vAttachment.dateUpdated = DateTime.Now;
            }
            else
            {
                vAttachment.userIdSaved = userId;
                vAttachment.dateSaved = DateTime.Now;
            }

            vAttachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            vAttachment.fileName = vAttachment.entityId.ToString() + "_" + utils.RandomString(9, true) + Path.GetExtension(e.File.FileName);

            string serverFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/image/");
            string thumbFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/thumb/");
            string tempFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/temp/");
            string fileFolder = Server.MapPath("~/upload/" + vAttachment.folderName + "/file/");

            utils.validateFolder(serverFolder);
            utils.validateFolder(thumbFolder);
            utils.validateFolder(tempFolder);
            utils.validateFolder(fileFolder);

            vAttachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // Here the image is resized into the image folder first, and the thumbnail is cropped
            // from that resized copy, not from the raw temp file.
            if (vAttachment.typeId == Convert.ToInt32(pNums.AttachmentType.Image))
            {
                e.File.SaveAs(tempFolder + vAttachment.fileName);
                utils.ResizeImage((tempFolder + vAttachment.fileName), serverFolder, vAttachment.fileName, 400, true);
                utils.ResizeCropImagePrecise((serverFolder + vAttachment.fileName), thumbFolder, vAttachment.fileName, 383, 264, false);
            }
            else
            {
                e.File.SaveAs(fileFolder + vAttachment.fileName);
            }

            if (vAttachment.recId > 0)
            {
                xData.UpdateTyped("recId", vAttachment.recId.ToString(), typeof(oAttachment), vAttachment, db, false);
                utils.disposeSession("Attachment");
            }
            else
            {
                vAttachment.recId = xData.SaveTyped("recId", typeof(oAttachment), vAttachment, db, false);
            }
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
                Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
        // A note the upload started is done with; the next files start a note of their own.
        ViewState["newNote"] = null;
        // Rebinds only for a saved item, so files already uploaded to the started note appear in
        // the list.
        if (this.SurfaceAppItemId != 0)
        {
            BindSurfaceNotes(this.SurfaceAppItemId, pnlSurfaceView.Visible);
        }
    }

    /// <summary>
    /// Saves a note typed in the modal, unless an upload has already created it, then refreshes the
    /// notes list.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser CUser = new oUser();

            // Without a session user the handler sends the browser home and saves nothing.
            if (utils.verifySession("user"))
            {
                CUser = (oUser)Session["user"];
            }
            else
            {
                Response.Redirect("/home", false);
                return;
            }

            // When uploads already created the note, it is in the database with the content as it
            // stood at the first upload. The else branch only clears ViewState so the next note
            // starts fresh.
            if (ViewState["newNote"] == null)
            {
            
            // An unsaved item is saved first so the note has an entityId; if that save fails
            // nothing is written.
            if (this.SurfaceAppItemId == 0)
            {
                if (!PerformSave(false, false)) return;
            }

            int itemId = this.SurfaceAppItemId;

            oNote curNote = new oNote();

            curNote.caption = radNewNote.Content;
            curNote.dateSaved = DateTime.Now;
            curNote.entityId = itemId;
            curNote.isActive = true;
            curNote.moduleId = Convert.ToInt32(AppModule.Surface);
            curNote.title = CUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
            curNote.fieldName = hfFieldNameNote.Value;
            curNote.typeId = Convert.ToInt32(pNums.NoteType.Notes);
            curNote.userIdSaved = CUser.recId;

            // This path does not set customValue, unlike the upload path.
            curNote.recId = xData.SaveTyped("recId", typeof(oNote), curNote, db, false);
            }
            else
                ViewState["newNote"] = null;

            // Rebinds with the current view or form mode, then the startup script posts the form
            // panel back to show the change.
            BindSurfaceNotes(this.SurfaceAppItemId, pnlSurfaceView.Visible);

            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
        }
        catch (Exception Ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, Ex,
                Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

   
    #region Inline Field Management

    /// <summary>
    /// Shows or hides the layout toolbar and each active field's inline edit, add, delete and move
    /// controls and inline panel, all in one call.
    /// </summary>
    private void EnableInlineButtons(bool show = true)
    {
        try
        {
            // Without a loaded surface nothing is toggled and InlineApp is left as it was.
            if (this.SurfaceApp != null)
            {
                btnNewField.Visible = show;
                btnManagePicklists.Visible = show;
                btnGrid.Visible = show;
                lblPipe1.Visible = show;
                lblPipe2.Visible = show;
                btnLookCat.Visible = show;
                // Only active fields of this surface are visited. Their controls are found by a
                // prefix plus surfaceFieldName, such as "lnkInEd" + "Title".
                foreach (oSurfaceField surfacefield in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", this.SurfaceApp.recId.ToString() + ",1", "sequence", db, false))
                {
                    // A field may lack any of these controls; a null result is skipped, so missing
                    // buttons cause no error.
                    LinkButton editbu = (LinkButton)pnlSurfaceForm.FindControl("lnkInEd" + surfacefield.surfaceFieldName);
                    if (editbu != null)
                        editbu.Visible = show;
                    LinkButton adbu = (LinkButton)pnlSurfaceForm.FindControl("lnkInAd" + surfacefield.surfaceFieldName);
                    if (adbu != null)
                        adbu.Visible = show;
                    LinkButton delbu = (LinkButton)pnlSurfaceForm.FindControl("lnkInDel" + surfacefield.surfaceFieldName);
                    if (delbu != null)
                        delbu.Visible = show;
                    HtmlAnchor movebu = (HtmlAnchor)pnlSurfaceForm.FindControl("lnkInMove" + surfacefield.surfaceFieldName);
                    if (movebu != null)
                        movebu.Visible = show;
                    Panel pnl = (Panel)pnlSurfaceForm.FindControl("pnlInline" + surfacefield.surfaceFieldName);
                    if (pnl != null)
                        pnl.Visible = show;
                }

                // The surface is put in session as InlineApp every time the buttons are toggled,
                // whether shown or hidden.
                Session["InlineApp"] = this.SurfaceApp;
            }
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    // Tabs, groups (in their update panels) and field wrappers srt<field> nest in the form: each control in the order shown.
    private static IEnumerable<Control> FormControls(Control parent)
    {
        // Depth-first pre-order: a control comes before its children, and parent itself is not
        // returned. The recursion goes as deep as the controls nest.
        foreach (Control ctrl in parent.Controls)
        {
            yield return ctrl;
            foreach (Control child in FormControls(ctrl))
                yield return child;
        }
    }

    /// <summary>
    /// Walks the form in display order and stores each field's position as its sequence, then saves
    /// all changed fields in one collection update.
    /// </summary>
    private void SaveFieldPositions()
    {
        try
        {
            if (this.SurfaceApp != null)
            {
                int surfaceId = this.SurfaceApp.recId;

                // Three separate counters number list items, div wrappers and inputs
                // independently, each from 1 in the order they appear. The first "li_f" control
                // gets 1 even when divs came before it.
                int hasLiItems = 0;
                int hasDivItems = 0;
                int hasInputItems = 0;

                ArrayList alFields = new ArrayList();

                // Controls without an ID are skipped, and so are IDs that match no branch below or
                // whose name matches no field of this surface.
                foreach (Control ctrl in FormControls(pnlSurfaceForm))
                {
                    if (ctrl.ID != null)
                    {
                        ArrayList alSurfaceFields = new ArrayList();
                        string fieldName = string.Empty;
                        int sequence = 0;

                        // "li_fName" gives the field "Name", numbered among the list items.
                        if (ctrl.ID.StartsWith("li_f"))
                        {
                            hasLiItems++;
                            fieldName = ctrl.ID.Replace("li_f", "");
                            sequence = hasLiItems;
                        }
                        else if (ctrl.ID.StartsWith("divf"))
                        {
                            hasDivItems++;
                            fieldName = ctrl.ID.Replace("divf", "");
                            sequence = hasDivItems;
                        }
                        else if (ctrl.ID.StartsWith("srt"))
                        {
                            // "srtName" gives "Name". Wrappers and plain input IDs share the input
                            // counter, so each occurrence of either kind advances it.
                            hasInputItems++;
                            fieldName = ctrl.ID.Substring(3);
                            sequence = hasInputItems;
                        }
                        else if (!ctrl.ID.StartsWith("val")
                               && !ctrl.ID.StartsWith("lnk")
                               && !ctrl.ID.StartsWith("up")
                               && !ctrl.ID.StartsWith("req")
                               && !ctrl.ID.StartsWith("pnl")
                               && !ctrl.ID.StartsWith("lbl")
                               )
                        {
                            // Any other ID not starting with one of the listed prefixes is taken
                            // as the field name itself. Validators, links, update panels, required
                            // markers, panels and labels are excluded this way.
                            hasInputItems++;
                            fieldName = ctrl.ID;
                            sequence = hasInputItems;
                        }

                        // A surface id of 0 or an empty name skips the lookup, so unsaved surfaces
                        // are never updated.
                        if (surfaceId > 0 && fieldName != string.Empty)
                        {
                            alSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName",
                                               surfaceId.ToString() + "," + fieldName, "", db, false);

                            // Only the first match for the surface and name gets the sequence; the
                            // break ignores any duplicates.
                            foreach (oSurfaceField surfaceField in alSurfaceFields)
                            {
                                surfaceField.sequence = sequence;
                                alFields.Add(surfaceField);
                                break;
                            }

                        }
                    }
                }

                // Nothing is written when no field was matched. The success message appears only
                // when the collection update reports true.
                if (alFields.Count > 0)
                {
                    if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), alFields, db, false))
                    {
                        pnlResult.Visible = true;
                        lblResult.Text = "Layout was saved successfully.";
                        upSurface.Update();
                    }
                }

            }
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Field Management

    /// <summary>
    /// Fills the field type list with active types ordered by recId, then lets ToggleFieldTypes
    /// adjust the form to the selection.
    /// </summary>
    private void BindFieldTypes()
    {
        try
        {
            DataTable dtFieldTypes = xData.GetTypedByCriteriaSpecificTable
                                     ("recId", typeof(oSurfaceFieldType), "isActive", "1", "recId", db, false);

            ddFieldTypes.DataSource = dtFieldTypes;
            ddFieldTypes.DataTextField = "surfaceFieldType";
            ddFieldTypes.DataValueField = "recId";
            ddFieldTypes.DataBind();

            ToggleFieldTypes();
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Lists the fields of this surface that can serve as a parent for the field type now selected.
    /// </summary>
    private void BindParentFields()
    {
        oSurface vsurface = new oSurface();
          
        try
        {
            if (this.SurfaceApp != null)
            {
                vsurface = this.SurfaceApp;

                // The type filter is 2 unless the selected field type is 2, in which case it is 1.
                // int.Parse throws on an empty selection, which lands in the catch below.
                int fieldType = 2;

                if (int.Parse(ddFieldTypes.SelectedValue) == 2) fieldType = 1;

                DataTable dtSurfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId",
                    vsurface.recId.ToString() + "," + fieldType.ToString(), "sequence", db, false);  

                ddParentFields.DataSource = dtSurfaceFields;
                ddParentFields.DataTextField = "surfaceFieldDisplay";
                ddParentFields.DataValueField = "recId";
                ddParentFields.DataBind();

                // "None" with value 0 is inserted after binding, so it stays first and stands for
                // no parent.
                ddParentFields.Items.Insert(0, new ListItem("None", "0"));

            }
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["user"], true);
            Response.Redirect("/error", false); 
        }
    }

    /// <summary>
    /// Binds active lookup categories by name, and the active picklist modules, each behind a
    /// "select..." entry with value 0.
    /// </summary>
    private void BindLookupCategories()
    {
        try
        {
            DataTable dtLookupCategories = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", 
                                           db, false);

            ddLookupCategory.DataSource = dtLookupCategories;
            ddLookupCategory.DataValueField = "recId";
            ddLookupCategory.DataTextField = "lookupCategory";
            ddLookupCategory.DataBind();
            ddLookupCategory.Items.Insert(0, new ListItem("select...", "0"));

            // Module items take their objectName as the value. PopulateFieldFormValues matches
            // that against the field's relationalObject.
            DataTable dtModules = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "isActive,isPicklist", "1,1", "module", 
                                           db, false);

            foreach (DataRow row in dtModules.Rows)
            {
                ddModuleLookup.Items.Add(new ListItem(row["module"].ToString(), row["objectName"].ToString()));
            }

            ddModuleLookup.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["user"], true);
            Response.Redirect("/error", false); 
        }
    }

    /// <summary>
    /// Binds the active action types by recId, with "select..." (0) first.
    /// </summary>
    private void BindActionTypes()
    {
        try
        {
            DataTable dtActionTypes = xData.GetTypedByCriteriaSpecificTable
                                                ("recId", typeof(oSurfaceActionType), "isActive", "1", "recId", db, false);

            ddActionTypes.DataSource = dtActionTypes;
            ddActionTypes.DataTextField = "actionType";
            ddActionTypes.DataValueField = "recId";
            ddActionTypes.DataBind();

            ddActionTypes.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["admin"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the active actions of the given action type. With "0" the query asks for action type
    /// 0.
    /// </summary>
    private void BindActions(string actionTypeId)
    {
        try
        {
            DataTable dtActions = xData.GetTypedByCriteriaSpecificTable
                                                ("recId", typeof(oSurfaceAction), "isActive,actionType", "1," + actionTypeId, "recId", db, false);

            ddActions.DataSource = dtActions;
            ddActions.DataTextField = "action";
            ddActions.DataValueField = "recId";
            ddActions.DataBind();

            ddActions.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["admin"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds every active field whose type is among fieldTypeIds as a source for an action. The
    /// "~()" token is passed on to the query helper in front of the ids, which the Age case joins
    /// with "|". Fields of all surfaces are listed, not only this one.
    /// </summary>
    private void BindActionSource(string fieldTypeIds)
    {
        try
        {
            DataTable dtSurfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "isActive,surfaceFieldTypeId",
                   "1,~()" + fieldTypeIds, "recId", db, false);

            ddActionSource.DataSource = dtSurfaceFields;
            ddActionSource.DataTextField = "surfaceFieldDisplay";
            ddActionSource.DataValueField = "recId";
            ddActionSource.DataBind();
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
               Session["admin"], true);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Offers sequence values 0 to 49. PopulateFieldFormValues adds a larger stored value when a
    /// field needs one.
    /// </summary>
    private void BindSequence()
    {
        try
        {
            for (int i = 0; i < 50; i++)
            {
                ddSequence.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }
        }
        catch (Exception Ex)
        {
            exception.HandleException("Content:", MethodBase.GetCurrentMethod().Name, Ex,
               (object)0, true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies a stored field into the field editor. The order matters: each list is selected only
    /// after the list it depends on has been bound.
    /// </summary>
    private void PopulateFieldFormValues(ref oSurfaceField _SurfaceField)
    {
        try
        {
            chkActiveField.Checked = _SurfaceField.isActive;
            chkGridActive.Checked = _SurfaceField.isGrid;
            chkFilter.Checked = _SurfaceField.isFilter;
            chkRequired.Checked = _SurfaceField.required;
            chkIsAutoPostback.Checked = _SurfaceField.isAutoPostback;
            chkHiddenField.Checked = _SurfaceField.isHidden;
            chkHiddenWizzard.Checked = _SurfaceField.isHiddenFromWizzard;
            chkReadOnlyField.Checked = _SurfaceField.isReadOnly;
            chkUnique.Checked = _SurfaceField.isUnique;

            txtLength.Value = _SurfaceField.length.ToString();
            txtDisplay.Value = _SurfaceField.surfaceFieldDisplay;
            txtPlaceholder.Value = _SurfaceField.placeholder;

            // The field type is selected before BindParentFields runs, because the parent list is
            // filtered by the selected type.
            if (ddFieldTypes.Items.FindByValue(_SurfaceField.surfaceFieldTypeId.ToString()) != null) ddFieldTypes.SelectedValue = _SurfaceField.surfaceFieldTypeId.ToString();
            
            BindParentFields();

            // A sequence of 0 leaves the list's current selection untouched.
            if (_SurfaceField.sequence > 0)
            {
                // The list offers 0-49; a sequence beyond it is added, so that a save keeps it.
                if (ddSequence.Items.FindByValue(_SurfaceField.sequence.ToString()) == null) ddSequence.Items.Add(_SurfaceField.sequence.ToString());
                ddSequence.SelectedValue = _SurfaceField.sequence.ToString();
            }

            // A category or module missing from its list is left unselected instead of raising an
            // error.
            if (ddLookupCategory.Items.FindByValue(_SurfaceField.lookupCategory.ToString()) != null) 
                ddLookupCategory.SelectedValue = _SurfaceField.lookupCategory.ToString();

            if (_SurfaceField.relationalObject.ToString().Length > 0 && ddModuleLookup.Items.FindByValue(_SurfaceField.relationalObject.ToString()) != null) 
                ddModuleLookup.SelectedValue = _SurfaceField.relationalObject.ToString();

            // A parent id of 0 keeps "None", the first item inserted by BindParentFields.
            if (_SurfaceField.parentId > 0) 
                ddParentFields.SelectedValue = _SurfaceField.parentId.ToString();

            // When the related surface is in the list it is selected, and its fields are bound so
            // the related-field selection below has items to match; otherwise the list falls back
            // to "0".
            if (ddSurfaceApps.Items.FindByValue(_SurfaceField.relationalSurface) != null) 
            {
                if (ddSurfaceApps.Items.FindByValue(_SurfaceField.relationalSurface) != null) 
                    ddSurfaceApps.SelectedValue = _SurfaceField.relationalSurface;
                
                BindSurfaceAppFields(_SurfaceField.relationalSurface);
            }
            else 
            {
                ddSurfaceApps.SelectedValue = "0";
            }

            // Runs after BindSurfaceAppFields, so a stored related field can be found. Any other
            // value falls back to "0".
            if (ddSurfaceAppFields.Items.FindByValue(_SurfaceField.relationalFields) != null) 
                ddSurfaceAppFields.SelectedValue = _SurfaceField.relationalFields;
            else 
                ddSurfaceAppFields.SelectedValue = "0";

            // contentId goes to the content list for Content fields and to the composite list for
            // Composite fields; other types ignore it.
            if (_SurfaceField.contentId != 0)
            {
                if (_SurfaceField.surfaceFieldTypeId == Convert.ToInt32(pNums.FieldType.Content)) 
                    ddContent.SelectedValue = _SurfaceField.contentId.ToString();
                
                if (_SurfaceField.surfaceFieldTypeId == Convert.ToInt32(pNums.FieldType.Composite)) 
                    ddComposite.SelectedValue = _SurfaceField.contentId.ToString();
            }

            // The controlled value box is shown only for controlled fields, but its text is filled
            // in either way.
            chkIsControlled.Checked = _SurfaceField.isControlled;

            if (chkIsControlled.Checked)
            {
                controlledValue.Visible = true;
            }
            else controlledValue.Visible = false;

            txtControlledValue.Value = _SurfaceField.controlledValue;
            txtControlText.Value = _SurfaceField.controlText;

            // An action type missing from the list leaves the action groups as they are.
            if (ddActionTypes.Items.FindByValue(_SurfaceField.actionType.ToString()) != null)
            {
                ddActionTypes.SelectedValue = _SurfaceField.actionType.ToString();
                // Actions are bound for the stored type before the stored action is looked up in
                // them.
                BindActions(_SurfaceField.actionType.ToString());
                actionGroup.Visible = true;

                if (ddActions.Items.FindByValue(_SurfaceField.action.ToString()) != null)
                {
                    ddActions.SelectedValue = _SurfaceField.action.ToString();

                    string name = ddActions.SelectedItem.Text;

                    // The chosen action's display name decides which field types may feed it.
                    switch (name)
                    {
                        case "Copy":

                            // Copy takes sources of the same type as the field being edited.
                            BindActionSource(ddFieldTypes.SelectedValue);

                            break;

                        case "VAT":

                            // VAT takes Decimal fields as sources.
                            BindActionSource(Convert.ToInt32(pNums.FieldType.Decimal).ToString());

                            break;

                        case "Age":

                            // Age takes DateTime or Date fields, passed as two ids joined with
                            // "|".
                            BindActionSource(Convert.ToInt32(pNums.FieldType.DateTime).ToString() + "|"
                                             + Convert.ToInt32(pNums.FieldType.Date).ToString());


                            break;


                        case "Gender":

                            // Gender takes Picklist fields as sources.
                            BindActionSource(Convert.ToInt32(pNums.FieldType.Picklist).ToString());

                            break;

                        // Any other action rebinds nothing, so the source list keeps its earlier
                        // items.
                        default:

                            break;
                    }

                    // The source group is shown for every found action. The stored source is
                    // selected only if it is in the current list.
                    actionSourceGroup.Visible = true;

                    if (ddActionSource.Items.FindByValue(_SurfaceField.actionSource.ToString()) != null)
                    {
                        ddActionSource.SelectedValue = _SurfaceField.actionSource.ToString();
                    }

                }
            }
        }
        catch (Exception Ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, Ex,
                    0, true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
