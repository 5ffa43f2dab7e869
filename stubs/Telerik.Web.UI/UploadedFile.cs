// Stand-in for Telerik's UploadedFile (Telerik.Web.UI): one posted file.
using System.IO;
using System.Web;

namespace Telerik.Web.UI
{
    public class UploadedFile
    {
        private readonly HttpPostedFile posted;

        public UploadedFile(HttpPostedFile posted)
        {
            this.posted = posted;
        }

        // Some browsers post the whole client path; only the name is kept.
        public string FileName
        {
            get { return Path.GetFileName(posted.FileName); }
        }

        public string ContentType
        {
            get { return posted.ContentType; }
        }

        /// <summary>The extension with its dot, e.g. ".png".</summary>
        public string GetExtension()
        {
            return Path.GetExtension(FileName);
        }

        public void SaveAs(string fileName)
        {
            posted.SaveAs(fileName);
        }
    }
}
