using System;
using System.Collections;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The canvas page behind /pages/{canvas-title}: hosts the canvas's surface in the control the canvas
/// names (the surface's own generated control when it names none), and takes the grid control's
/// hand-off (?mode=form|view with Session["SurfaceControlParcel"]) into the surface's own control.
/// </summary>
public partial class pages_canvas : Page
{
    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";

    protected Label lblCanvas;
    protected PlaceHolder plcSurface;
    protected Panel pnlToolbar;
    protected PlaceHolder plcChildApp;
    protected PlaceHolder plcChildAppSub;

    private ISurfaceBase surfaceControl;
    private oSurfaceControlParcel parcel;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        try
        {
            if (Session["user"] == null)
            {
                Response.Redirect("/home", false);
                return;
            }
            ArrayList canvases = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", handler.GetRoutedData("canvas-title"), "", "pal_", false);
            ArrayList surfaces = canvases.Count == 0 ? new ArrayList() : xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ((oCanvas)canvases[0]).surfaceId.ToString(), "", "pal_", false);
            if (surfaces.Count == 0)
            {
                Response.Redirect("/home", false);
                return;
            }
            oCanvas canvas = (oCanvas)canvases[0];
            oSurface surface = (oSurface)surfaces[0];
            Title = canvas.display;
            lblCanvas.Text = Server.HtmlEncode(canvas.display);

            string mode = Request.QueryString["mode"];
            if (!IsPostBack && (mode == "form" || mode == "view") && utils.verifySession("SurfaceControlParcel"))
            {
                parcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                utils.disposeSession("SurfaceControlParcel");
            }
            string path = controlPath + canvas.control;
            if (canvas.control == "" || mode == "form" || mode == "view")
            {
                path = surfacePath + surface.name + ".ascx";
                if (!File.Exists(Server.MapPath(path)))
                {
                    foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", "10", "", "pal_", false))
                    {
                        surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
                    }
                }
            }
            surfaceControl = (ISurfaceBase)LoadControl(path);
            surfaceControl.ID = "surface" + surface.recId;
            surfaceControl.SurfaceApp = surface;
            plcSurface.Controls.Add(surfaceControl);
        }
        catch (Exception ex)
        {
            exception.HandleException("canvas:", "OnInit", ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// A child's save that had to create its parent item bubbles SaveParentSurfaceItem up its
    /// parents, which are this page's modal, not the control that opened the child. It is handed
    /// to that control: the child in the first modal when a child of a child is open, otherwise
    /// the canvas's surface.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        ISurfaceBase opener = plcChildAppSub.Controls.Count > 0 && plcChildApp.Controls.Count > 0 ? plcChildApp.Controls[0] as ISurfaceBase : surfaceControl;
        return opener != null && opener.BubbleFromChild(source, args);
    }

    /// <summary>
    /// The hand-off is opened once every control has loaded, so the surface's own first-load choice
    /// of panel does not replace it.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
        base.OnLoadComplete(e);
        if (parcel != null && surfaceControl != null)
        {
            surfaceControl.SurfaceApp = parcel.SurfaceApp;
            surfaceControl.ChildParentSurfaceId = parcel.ChildParentSurfaceId;
            surfaceControl.ChildParentSurfaceItemId = parcel.ChildParentSurfaceItemId;
            surfaceControl.ParentSurfaceId = parcel.ParentSurfaceId;
            surfaceControl.ParentSurfaceItemId = parcel.ParentSurfaceItemId;
            surfaceControl.IsChildSurface = parcel.IsChildSurface;
            surfaceControl.IsSubChildSurface = parcel.IsSubChildSurface;
            surfaceControl.IsClone = parcel.IsClone;
            oSurfaceItem item = parcel.SurfaceAppItem ?? new oSurfaceItem { surfaceId = parcel.SurfaceApp.recId };
            // As a parent does for the child it opens: the view's child grids and child links read the item id.
            surfaceControl.SurfaceAppItem = item;
            surfaceControl.SurfaceAppItemId = item.recId;
            surfaceControl.ReloadControl(item, Request.QueryString["mode"] == "view", item.recId == 0);
        }
    }

    #region Toolbar

    // The page's own Save and Save as draft act on the open form through the control's SaveControl.
    protected void btnSaveControl_Click(object sender, EventArgs e)
    {
        surfaceControl.SaveControl(true, false, false);
    }

    protected void btnDraftControl_Click(object sender, EventArgs e)
    {
        surfaceControl.SaveControl(false, true, false);
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        Control form = surfaceControl == null ? null : surfaceControl.FindControl("pnlSurfaceForm");
        pnlToolbar.Visible = form != null && form.Visible;
    }

    #endregion
}
