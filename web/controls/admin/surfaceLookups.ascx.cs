/*
 * Lets the designer edit the values of one lookup category, with the category dropdown driving
 * everything. BindLookups lists that category's oSurfaceLookup rows in an editable Repeater. The
 * save handler writes each row back, and the add handler inserts a new active value. Both then
 * rebind the list and call RebuildSurfaces, so every surface that uses the category regenerates
 * its control.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The designer's picklists: adds and changes the values (oSurfaceLookup) of the chosen lookup
/// category. Lookup fields pick their category by id, so categories are shared by every surface;
/// the lookup categories control adds and renames them.
/// </summary>
public partial class controls_admin_surfaceLookups : UserControl, IControlBase
{
    protected DropDownList ddCategory;
    protected Repeater rptLookups;
    protected Button btnSaveLookups;
    protected TextBox txtNewDisplay;
    protected TextBox txtNewCustomCode;
    protected Button btnAddLookup;
    protected Label lblLookupResult;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                // Later postbacks rely on the restored controls, so the selection and any typed
                // values reach the handlers.
                ReloadControl();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    public void ReloadControl()
    {
        lblLookupResult.Text = "";
        // The current selection is passed back in, so a reload keeps the same category while it is
        // still active and also picks up categories added elsewhere; otherwise the first category
        // is selected.
        BindCategories(ddCategory.SelectedValue);
        BindLookups();
    }

    private void BindCategories(string selectedId)
    {
        ddCategory.Items.Clear();
        foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false))
        {
            ddCategory.Items.Add(new ListItem(category.lookupCategory, category.recId.ToString()));
        }
        if (ddCategory.Items.FindByValue(selectedId) != null)
        {
            ddCategory.SelectedValue = selectedId;
        }
    }

    private void BindLookups()
    {
        // An empty category list leaves "" selected, which matches no lookup.
        rptLookups.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId", ddCategory.SelectedValue, "display", "pal_", false);
        rptLookups.DataBind();
    }

    /// <summary>
    /// A lookup field's values are written into its surface's generated control, so the control of
    /// every surface with a field of this category is built again.
    /// </summary>
    private void RebuildSurfaces()
    {
        // This tracks surfaces already built, so a surface with several fields of this category is
        // built only once; for example, two fields on surface 5 give one BuildControl call.
        Hashtable built = new Hashtable();
        // Fields are found by their lookupCategory matching the selected category id.
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "lookupCategory", ddCategory.SelectedValue, "", "pal_", false))
        {
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", field.surfaceId.ToString(), "", "pal_", false))
            {
                if (!built.ContainsKey(surface.recId))
                {
                    built[surface.recId] = true;
                    controls_surface_surface.BuildControl(surface);
                }
            }
        }
    }

    protected void ddCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblLookupResult.Text = "";
            BindLookups();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSaveLookups_Click(object sender, EventArgs e)
    {
        try
        {
            foreach (RepeaterItem row in rptLookups.Items)
            {
                // Each row carries its lookup id in a hidden field. The row is read again, and
                // only display, custom code and active are overwritten.
                string lookupId = ((HiddenField)row.FindControl("hfLookupId")).Value;
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_", false))
                {
                    lookup.display = ((TextBox)row.FindControl("txtDisplay")).Text.Trim();
                    lookup.customCode = ((TextBox)row.FindControl("txtCustomCode")).Text.Trim();
                    lookup.isActive = ((CheckBox)row.FindControl("chkActive")).Checked;
                    xData.UpdateTyped("recId", lookup.recId.ToString(), typeof(oSurfaceLookup), lookup, "pal_", false);
                }
            }
            // Rebinding first shows the saved values; the rebuild then writes them into the
            // generated controls.
            BindLookups();
            RebuildSurfaces();
            lblLookupResult.Text = "The values were saved.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnAddLookup_Click(object sender, EventArgs e)
    {
        try
        {
            string display = txtNewDisplay.Text.Trim();
            // A blank display or an empty category list adds nothing. When a category is selected,
            // its value is a category id, so int.Parse succeeds.
            if (display == "" || ddCategory.SelectedItem == null)
            {
                return;
            }
            oSurfaceLookup lookup = new oSurfaceLookup();
            lookup.categoryId = int.Parse(ddCategory.SelectedValue);
            lookup.display = display;
            lookup.customCode = txtNewCustomCode.Text.Trim();
            lookup.isActive = true;
            lookup.recId = xData.SaveTyped("recId", typeof(oSurfaceLookup), lookup, "pal_", false);

            // The inputs are cleared so the next value starts empty.
            txtNewDisplay.Text = "";
            txtNewCustomCode.Text = "";
            BindLookups();
            RebuildSurfaces();
            lblLookupResult.Text = "The value was added.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
