// Fields that surface_form.ascx assigns: the controls the form's code in src/ uses by name.

public partial class controls_surface_surface_form
{
    protected global::System.Web.UI.UpdatePanel upSurface;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceForm;
    protected global::System.Web.UI.WebControls.Button btnPrevious;
    protected global::System.Web.UI.WebControls.Button btnNext;
    protected global::System.Web.UI.WebControls.Button btnFinish;
    protected global::System.Web.UI.WebControls.Button btnCancelWizzard;
}
