using System.Web.UI;
using System.Web.UI.WebControls;

namespace framework_library
{
    /// <summary>
    /// The multi-line box the bulk update uses: Mono indents a text area's closing tag, and a browser
    /// posts that whitespace back as the box's value, more of it on each postback.
    /// </summary>
    public class SurfaceTextArea : TextBox
    {
        public SurfaceTextArea()
        {
            TextMode = TextBoxMode.MultiLine;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            int indent = writer.Indent;
            writer.Indent = 0;
            base.Render(writer);
            writer.Indent = indent;
        }
    }
}
