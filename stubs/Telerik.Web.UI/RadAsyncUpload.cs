// Stand-in for Telerik's RadAsyncUpload (Telerik.Web.UI): a plain file input. The posted files
// are read from the request on the postback and FileUploaded is raised once for each of them.
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public delegate void FileUploadedEventHandler(object sender, FileUploadedEventArgs e);

    public class RadAsyncUpload : WebControl, IPostBackDataHandler
    {
        private readonly List<UploadedFile> uploadedFiles = new List<UploadedFile>();

        public event FileUploadedEventHandler FileUploaded;

        public List<UploadedFile> UploadedFiles
        {
            get { return uploadedFiles; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Input; }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // A file input posts nothing to Request.Form, so the page would never hand this
            // control its post data unless it is registered for the next postback.
            Page.RegisterRequiresPostBack(this);
            if (Page.Form != null)
            {
                Page.Form.Enctype = "multipart/form-data";
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute("multiple", "multiple");
            base.AddAttributesToRender(writer);
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            uploadedFiles.Clear();
            HttpFileCollection files = Page.Request.Files;
            string[] keys = files.AllKeys;
            for (int i = 0; i < keys.Length; i++)
            {
                HttpPostedFile posted = files[i];
                // An input left empty still posts a part, with no file name and no bytes.
                if (keys[i] == UniqueID && !string.IsNullOrEmpty(posted.FileName))
                {
                    uploadedFiles.Add(new UploadedFile(posted));
                }
            }
            return uploadedFiles.Count > 0;
        }

        public void RaisePostDataChangedEvent()
        {
            foreach (UploadedFile file in uploadedFiles)
            {
                FileUploaded?.Invoke(this, new FileUploadedEventArgs(file));
            }
        }
    }
}
