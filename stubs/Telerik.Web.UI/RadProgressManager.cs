// Stand-in for Telerik's RadProgressManager (Telerik.Web.UI): uploads post with the page, so
// there is no progress to report and nothing is rendered.
using System.Web.UI;

namespace Telerik.Web.UI
{
    public class RadProgressManager : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
