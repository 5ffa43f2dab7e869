using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// Links a record to a user: the record is Session["userLinkItemId"] (set by the grid's user-link
/// buttons), and its userLink takes the chosen user's recId.
/// </summary>
public partial class controls_module_userLink : UserControl, IControlBase
{
    protected DropDownList ddUser;
    protected Button btnSaveUserLink;
    protected Label lblUserLinkResult;

    public void ReloadControl()
    {
        int itemId = Convert.ToInt32(Session["userLinkItemId"]);
        // The session value can be replaced by another grid before Save, so the record is kept
        // with this control.
        ViewState["userLinkItemId"] = itemId;
        lblUserLinkResult.Text = "";

        ddUser.Items.Clear();
        ddUser.Items.Add(new ListItem("(no user)", "0"));
        foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "", "", "name", "pal_", false))
        {
            ddUser.Items.Add(new ListItem(user.name + " (" + user.email + ")", user.recId.ToString()));
        }

        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
        {
            if (ddUser.Items.FindByValue(item.userLink.ToString()) != null)
            {
                ddUser.SelectedValue = item.userLink.ToString();
            }
        }
    }

    protected void btnSaveUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            int itemId = Convert.ToInt32(ViewState["userLinkItemId"]);
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                item.userLink = int.Parse(ddUser.SelectedValue);
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
                {
                    lblUserLinkResult.Text = "The link was saved.";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("userLink:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
