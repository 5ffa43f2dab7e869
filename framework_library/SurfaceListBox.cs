using System.Web.UI.WebControls;

namespace framework_library
{
    /// <summary>
    /// The list box the surface markup uses: Mono's ListBox.GetSelectedIndices throws on a list with no
    /// items, where the code expects an empty selection.
    /// </summary>
    public class SurfaceListBox : ListBox
    {
        public override int[] GetSelectedIndices()
        {
            return Items.Count == 0 ? new int[0] : base.GetSelectedIndices();
        }
    }
}
