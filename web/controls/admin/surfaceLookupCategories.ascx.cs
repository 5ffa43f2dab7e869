/*
 * Lets the designer add lookup categories and rename existing ones. BindCategories fills the
 * dropdown with the active categories sorted by name and copies the chosen name into a single text
 * box. That one box serves both rename and add: its text is either written onto the selected
 * category or saved as a new active category. Afterwards the list is bound again with the affected
 * category selected.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The designer's lookup categories (oSurfaceLookupCategory): adds a category or renames the chosen
/// one. Categories are shared by every surface; the picklists control edits their values.
/// </summary>
public partial class controls_admin_surfaceLookupCategories : UserControl
{
    protected DropDownList ddCategory;
    protected TextBox txtCategory;
    protected Button btnSaveCategory;
    protected Button btnAddCategory;
    protected Label lblCategoryResult;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Binding only on the first request keeps postbacks from resetting the user's choice
            // before the event handlers read it.
            if (!IsPostBack)
            {
                BindCategories("");
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private void BindCategories(string selectedId)
    {
        ddCategory.Items.Clear();
        foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false))
        {
            ddCategory.Items.Add(new ListItem(category.lookupCategory, category.recId.ToString()));
        }
        // An id that is not in the list, such as the "" passed on first load, leaves the first
        // category selected.
        if (ddCategory.Items.FindByValue(selectedId) != null)
        {
            ddCategory.SelectedValue = selectedId;
        }
        // When there are no categories, the text box is emptied.
        txtCategory.Text = ddCategory.SelectedItem != null ? ddCategory.SelectedItem.Text : "";
    }

    protected void ddCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblCategoryResult.Text = "";
            // Whatever was typed is replaced with the newly chosen name, so a rename starts from
            // the current name.
            txtCategory.Text = ddCategory.SelectedItem.Text;
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSaveCategory_Click(object sender, EventArgs e)
    {
        try
        {
            string name = txtCategory.Text.Trim();
            // A blank name is ignored without any message.
            if (name == "")
            {
                return;
            }
            // Only the row whose id equals the selected value is renamed; its other properties are
            // kept as read.
            foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "recId", ddCategory.SelectedValue, "", "pal_", false))
            {
                category.lookupCategory = name;
                xData.UpdateTyped("recId", category.recId.ToString(), typeof(oSurfaceLookupCategory), category, "pal_", false);
            }
            BindCategories(ddCategory.SelectedValue);
            lblCategoryResult.Text = "The category was saved.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnAddCategory_Click(object sender, EventArgs e)
    {
        try
        {
            string name = txtCategory.Text.Trim();
            if (name == "")
            {
                return;
            }
            oSurfaceLookupCategory category = new oSurfaceLookupCategory();
            category.lookupCategory = name;
            category.isActive = true;
            category.recId = xData.SaveTyped("recId", typeof(oSurfaceLookupCategory), category, "pal_", false);
            // Rebinding with the new id selects the new category and puts its name back into the
            // text box.
            BindCategories(category.recId.ToString());
            lblCategoryResult.Text = "The category was added.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
