// Fields that surface_grid.ascx assigns beyond those the grid inherits from controls_surface_surface.

public partial class controls_surface_surface_grid
{
    protected global::System.Web.UI.UpdatePanel upHeading;
    protected global::System.Web.UI.WebControls.LinkButton btnBulkUpdate;
    protected global::System.Web.UI.WebControls.PlaceHolder plcFilterColumns;
    protected global::System.Web.UI.WebControls.Repeater rpt0;
}
