using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>The canvas page behind /pages/{canvas-title}: hosts the canvas's surface.</summary>
public partial class pages_canvas : Page
{
    protected Label lblCanvas;
    protected PlaceHolder plcSurface;

    protected oCanvas Canvas;

    protected override void OnInit(EventArgs e)
    {
        if (Session["user"] == null)
        {
            Response.Redirect("/home", true);
        }
        ArrayList canvases = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", handler.GetRoutedData("canvas-title"), "", "pal_", false);
        if (canvases.Count == 0)
        {
            Response.Redirect("/home", true);
        }
        Canvas = (oCanvas)canvases[0];
        Title = Canvas.display;
        lblCanvas.Text = Server.HtmlEncode(Canvas.display);
        base.OnInit(e);
    }
}
