/*
 * Replaces the image held in one surface item's image field. ReloadControl reads the field's
 * stored path and shows it. The upload handler reads the item and field ids from Session at upload
 * time and checks that the extension maps to an image type other than SVG. It then resizes the
 * file from a shared temp folder into the item's folder, updates or creates the oSurfaceFieldData
 * row, and reloads.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;

/// <summary>
/// Puts an uploaded image into an image field: the record is Session["surfaceImageItemId"] and the
/// field Session["surfaceImageFieldId"], both set by the surface's image edit link. The image is
/// stored as the form's Upload fields store theirs: "itemId/file" under ~/upload/surface/.
/// </summary>
public partial class controls_admin_imageUpload : UserControl, IControlBase
{
    protected Image imgCurrent;
    protected RadAsyncUpload radImage;
    protected Button btnUploadImage;
    protected Label lblImageResult;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The modal sits in an UpdatePanel; files travel only with a full postback.
        ScriptManager.GetCurrent(Page).RegisterPostBackControl(btnUploadImage);
    }

    /// <summary>Shows the field's current image.</summary>
    public void ReloadControl()
    {
        // The image is hidden first, so a field with no row, or only empty values, shows nothing.
        // If several rows match, the last non-empty one wins.
        imgCurrent.Visible = false;
        foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", Convert.ToInt32(Session["surfaceImageItemId"]) + "," + Convert.ToInt32(Session["surfaceImageFieldId"]), "", "pal_", false))
        {
            if (data.surfaceFieldValueChar != "")
            {
                imgCurrent.ImageUrl = ResolveUrl("~/upload/surface/" + data.surfaceFieldValueChar);
                imgCurrent.Visible = true;
            }
        }
    }

    protected void radImage_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        try
        {
            int itemId = Convert.ToInt32(Session["surfaceImageItemId"]);
            int fieldId = Convert.ToInt32(Session["surfaceImageFieldId"]);
            string extension = e.File.GetExtension();
            // The MIME type is looked up from the extension alone, prefixed with "file". ".png"
            // maps to "image/png" and passes, while ".svg" maps to "image/svg+xml" and ".txt" to
            // "text/plain", and both are turned away.
            string mimeType = MimeMapping.GetMimeMapping("file" + extension);
            if (!mimeType.StartsWith("image/") || mimeType == "image/svg+xml")
            {
                lblImageResult.Text = "Please choose an image file.";
                return;
            }

            // A fresh GUID name keeps uploads from overwriting one another in the shared temp
            // folder and in the item's folder.
            string fileName = Guid.NewGuid().ToString() + extension;
            string tempFolder = Server.MapPath("~/upload/temp/");
            string itemFolder = Server.MapPath("~/upload/surface/" + itemId + "/");
            utils.validateFolder(tempFolder);
            utils.validateFolder(itemFolder);
            e.File.SaveAs(tempFolder + fileName);
            utils.ResizeImageMaxWidth(tempFolder + fileName, itemFolder, fileName, true, true, 800);

            oSurfaceFieldData data = null;
            // Only the first stored row for this item and field is used and updated.
            foreach (oSurfaceFieldData stored in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "", "pal_", false))
            {
                data = stored;
                break;
            }
            if (data == null)
            {
                data = new oSurfaceFieldData();
                data.surfaceItemId = itemId;
                data.surfaceFieldID = fieldId;
                // A new row takes its surfaceId from the item; if no item matches, surfaceId is
                // left unset.
                foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
                {
                    data.surfaceId = item.surfaceId;
                }
            }
            // The path is stored relative to ~/upload/surface/, so item 12 gives "12/<guid>.png",
            // which ReloadControl resolves back to a URL.
            data.surfaceFieldValueChar = itemId + "/" + fileName;
            if (data.recId > 0)
            {
                xData.UpdateTyped("recId", data.recId.ToString(), typeof(oSurfaceFieldData), data, "pal_", false);
            }
            else
            {
                data.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), data, "pal_", false);
            }

            lblImageResult.Text = "The image was saved.";
            ReloadControl();
            // The full postback closed the modal this control sits in; show it again with the image.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "reopenImage" + ClientID, "$('#" + btnUploadImage.ClientID + "').closest('.modal').modal('show');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("imageUpload:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
