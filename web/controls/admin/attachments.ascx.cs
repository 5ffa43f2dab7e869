/*
 * Lists and adds file attachments for one record. ReloadControl copies the module id, entity id
 * and field name from Session into ViewState and binds the Repeater. The upload handler later
 * reads those ViewState copies, saves the file to disk, writes an oAttachment row and binds again.
 * Images go through a temp folder and are resized into image/ and thumb/, other files go straight
 * into file/, and FileUrl builds links that follow the same layout.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;

/// <summary>
/// A record's files: lists the attachments of Session["moduleId"] / Session["entityId"], newest
/// first, and uploads more, stored with the field name Session["fieldNameFile"]. The grid and
/// surface controls set those values, then call ReloadControl.
/// </summary>
public partial class controls_admin_attachments : UserControl, IControlBase
{
    protected Repeater rptFiles;
    protected Label lblNoFiles;
    protected RadAsyncUpload radFiles;
    protected Button btnUploadFiles;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The modal sits in an UpdatePanel; files travel only with a full postback.
        ScriptManager.GetCurrent(Page).RegisterPostBackControl(btnUploadFiles);
    }

    public void ReloadControl()
    {
        // The values are kept in ViewState so the upload postback uses the record this control was
        // loaded for, even if Session changes in between. A missing Session value becomes 0 or an
        // empty string.
        ViewState["moduleId"] = Convert.ToInt32(Session["moduleId"]);
        ViewState["entityId"] = Convert.ToInt32(Session["entityId"]);
        ViewState["fieldNameFile"] = Convert.ToString(Session["fieldNameFile"]);
        BindFiles();
    }

    private void BindFiles()
    {
        // The values are joined in the same order as the field names, so module 7 and entity 42
        // give "7,42".
        ArrayList files = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", ViewState["moduleId"] + "," + ViewState["entityId"], "dateSaved DESC", "pal_", false);
        rptFiles.DataSource = files;
        rptFiles.DataBind();
        lblNoFiles.Visible = files.Count == 0;
    }

    /// <summary>Images are kept resized under image/, other files as they came under file/.</summary>
    protected string FileUrl(object dataItem)
    {
        oAttachment attachment = (oAttachment)dataItem;
        // Any type other than File counts as an image, so its link points into image/. For
        // example, folder "surface/42" and name "42_abcdefghi.jpg" give
        // ~/upload/surface/42/image/42_abcdefghi.jpg.
        string folder = attachment.typeId == Convert.ToInt32(pNums.AttachmentType.File) ? "/file/" : "/image/";
        return ResolveUrl("~/upload/" + attachment.folderName + folder + attachment.fileName);
    }

    protected void radFiles_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        try
        {
            oUser user = handler.ReturnUser();
            int entityId = Convert.ToInt32(ViewState["entityId"]);
            string extension = e.File.GetExtension();

            oAttachment attachment = new oAttachment();
            attachment.moduleId = Convert.ToInt32(ViewState["moduleId"]);
            attachment.entityId = entityId;
            attachment.fieldName = Convert.ToString(ViewState["fieldNameFile"]);
            attachment.isActive = true;
            // The type follows the content type the upload reports: anything starting with "image"
            // is stored as Image, and the rest as File.
            attachment.typeId = e.File.ContentType.StartsWith("image") ? Convert.ToInt32(pNums.AttachmentType.Image) : Convert.ToInt32(pNums.AttachmentType.File);
            attachment.folderName = "surface/" + entityId;
            attachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            // The stored name is the entity id, an underscore, a string from utils.RandomString
            // and the original extension, so entity 42 and "report.pdf" give "42_" plus that
            // string plus ".pdf". The name without its extension is kept in display.
            attachment.fileName = entityId + "_" + utils.RandomString(9, true) + extension;
            attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];
            attachment.userIdSaved = user.recId;
            attachment.dateSaved = DateTime.Now;

            // All of an entity's attachments share ~/upload/surface/{entityId}/, whatever the
            // module.
            string uploadFolder = Server.MapPath("~/upload/" + attachment.folderName + "/");
            if (attachment.typeId == Convert.ToInt32(pNums.AttachmentType.Image))
            {
                utils.validateFolder(uploadFolder + "temp/");
                utils.validateFolder(uploadFolder + "thumb/");
                utils.validateFolder(uploadFolder + "image/");
                // The upload is saved into temp/ first, and both resized copies are made from that
                // saved file.
                e.File.SaveAs(uploadFolder + "temp/" + attachment.fileName);
                utils.ResizeCropImagePrecise(uploadFolder + "temp/" + attachment.fileName, uploadFolder + "thumb/", attachment.fileName, 383, 264, false);
                utils.ResizeImage(uploadFolder + "temp/" + attachment.fileName, uploadFolder + "image/", attachment.fileName, 400, true, true);
            }
            else
            {
                utils.validateFolder(uploadFolder + "file/");
                e.File.SaveAs(uploadFolder + "file/" + attachment.fileName);
            }
            // The row is written only after the file is on disk, so a failed save or resize throws
            // before any record exists.
            attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_", false);

            BindFiles();
            // The full postback closed the modal this control sits in; show it again with the list.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "reopenFiles" + ClientID, "$('#" + btnUploadFiles.ClientID + "').closest('.modal').modal('show');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false means the response is not ended at once; the redirect is sent when the
            // page finishes.
            Response.Redirect("/error", false);
        }
    }
}
