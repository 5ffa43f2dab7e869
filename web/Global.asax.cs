using System;
using System.Web;
using System.Web.Routing;

namespace ASP
{
    /// <summary>The site's application class; the surface view control reaches it through Context.ApplicationInstance.</summary>
    public class global_asax : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            RouteTable.Routes.MapPageRoute("home", "home", "~/home.aspx");
            RouteTable.Routes.MapPageRoute("error", "error", "~/error.aspx");
            RouteTable.Routes.MapPageRoute("canvas", "pages/{canvas-title}", "~/canvas.aspx");
        }
    }
}

public class Global : ASP.global_asax
{
}
