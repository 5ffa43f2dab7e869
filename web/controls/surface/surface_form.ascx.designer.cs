// The controls the form's code in src/ uses by name; no markup loads this control (?mode=form opens
// the surface's own control).

public partial class controls_surface_surface_form
{
    protected global::System.Web.UI.UpdatePanel upSurface;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceForm;
    protected global::System.Web.UI.WebControls.Button btnPrevious;
    protected global::System.Web.UI.WebControls.Button btnNext;
    protected global::System.Web.UI.WebControls.Button btnFinish;
    protected global::System.Web.UI.WebControls.Button btnCancelWizzard;
}
