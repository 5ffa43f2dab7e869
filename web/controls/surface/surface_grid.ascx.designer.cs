// Fields that surface_grid.ascx assigns: the controls the grid's code in src/ uses by name.

public partial class controls_surface_surface_grid
{
    protected global::System.Web.UI.UpdatePanel upHeading;
    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.LinkButton btnEdit;
    protected global::System.Web.UI.WebControls.LinkButton btnBulkUpdate;
    protected global::System.Web.UI.WebControls.LinkButton lnkCompareView;
    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;
    protected global::System.Web.UI.UpdatePanel upSurface;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFilterColumns;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txbSearchSurface;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceEntries;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceGrid;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::System.Web.UI.WebControls.Label lblCount;
    protected global::System.Web.UI.WebControls.Button btnPageBack;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txbPageNumber;
    protected global::System.Web.UI.WebControls.Label lblPageCount;
    protected global::System.Web.UI.WebControls.Button btnPageNext;
    protected global::System.Web.UI.UpdatePanel upBulkUpdate;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Label lblBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdate;
}
