using System;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The surface control's members that its code calls and the first commit does not hold.
/// </summary>
public partial class controls_surface_surface : ISurfaceBase
{
    #region Panels

    /// <summary>
    /// Shows the named panel (grid, form, view or compare) and hides the others.
    /// </summary>
    protected void TogglePanels(string panelName)
    {
        pnlSurfaceGrid.Visible = panelName == "pnlSurfaceGrid";
        pnlSurfaceForm.Visible = panelName == "pnlSurfaceForm";
        pnlSurfaceView.Visible = panelName == "pnlSurfaceView";
        pnlSurfaceCompare.Visible = panelName == "pnlSurfaceCompare";
    }

    #endregion
}
