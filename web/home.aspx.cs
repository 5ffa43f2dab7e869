/*
 * Signs a user into the session by choosing from a list of stored users, then shows the canvases.
 * On first load, Page_Load fills the user list and shows canvases straight away if the session
 * already holds a user. btnSignIn_Click fetches the chosen user by recId, stores it in
 * Session["user"] and calls ShowCanvases.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>Stand-in for the sign-in service: puts a seeded user into Session["user"] and lists the canvases.</summary>
public partial class pages_home : Page
{
    protected DropDownList ddUser;
    protected Button btnSignIn;
    protected Panel pnlCanvases;
    protected Label lblUser;
    protected Repeater rptCanvases;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Binding only on the first request keeps the user's dropdown selection on postback.
            if (!IsPostBack)
            {
                ddUser.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "", "", "name", "pal_", false);
                ddUser.DataBind();
                if (Session["user"] != null)
                {
                    ShowCanvases();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("home:", "Page_Load", ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        try
        {
            System.Collections.ArrayList users = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", ddUser.SelectedValue, "", "pal_", false);
            // If no user has the selected recId, the session and page are left unchanged.
            if (users.Count > 0)
            {
                Session["user"] = (oUser)users[0];
                ShowCanvases();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("home:", "btnSignIn_Click", ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private void ShowCanvases()
    {
        // ShowCanvases is only reached once Session["user"] has been set. The name is HTML-encoded
        // so it renders as text.
        lblUser.Text = Server.HtmlEncode(handler.ReturnUser().name);
        rptCanvases.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "", "", "name", "pal_", false);
        rptCanvases.DataBind();
        pnlCanvases.Visible = true;
    }
}
