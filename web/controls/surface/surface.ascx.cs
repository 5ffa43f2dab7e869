using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The surface control's members that its code calls.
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

    #region Form buttons

    // Save, the single save and the save link store the record and stay on the form.
    protected void btnSave_Click(object sender, EventArgs e)
    {
        PerformSave(true, false);
    }

    protected void btnSaveAndNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (PerformSave(true, false))
            {
                NewItem();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    // Back to the grid after the save, as Cancel, Back and the view's Cancel go back without one.
    protected void btnSaveBack_Click(object sender, EventArgs e)
    {
        if (PerformSave(true, false))
        {
            if (IsChildSurface)
            {
                // As after the wizard's Finish: the parent posts back and its grid shows the saved child.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "forceRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
            }
            btnCancelWizzard_Click(sender, e);
        }
    }

    #endregion
}
