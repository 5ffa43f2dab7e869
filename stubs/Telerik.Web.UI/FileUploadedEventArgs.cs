// Stand-in for Telerik's FileUploadedEventArgs (Telerik.Web.UI): the file of one FileUploaded event.
using System;

namespace Telerik.Web.UI
{
    public class FileUploadedEventArgs : EventArgs
    {
        public FileUploadedEventArgs(UploadedFile file)
        {
            File = file;
        }

        public UploadedFile File { get; private set; }
    }
}
