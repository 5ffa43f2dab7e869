// Stand-in for Telerik's RadEditor (Telerik.Web.UI): the HTML is edited as text in a textarea.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadEditor : WebControl, IPostBackDataHandler
    {
        public string Content
        {
            get { return (string)ViewState["Content"] ?? ""; }
            set { ViewState["Content"] = value; }
        }

        /// <summary>
        /// Renders a plain textarea named by UniqueID that holds the HTML-encoded Content, whereas
        /// Telerik's RadEditor renders a rich editing interface with toolbars.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Textarea; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(HttpUtility.HtmlEncode(Content));
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted != null)
            {
                Content = posted;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
