/*
 * Edits a surface's grid settings and chooses which numeric fields its grid totals. ReloadControl
 * takes the surface from Session, keeps its id in ViewState, and fills the form from the stored
 * options row (or a blank one) and from the active Integer and Decimal fields. The save handler
 * reads that id back, writes the options row, adds or deletes aggregate rows to match the checked
 * boxes, and rebuilds the surface's generated control. GetOptions and FindAggregate serve both
 * paths.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The designer's grid options: edits the oSurfaceGridOptions row of Session["surface"] (set by the
/// surface before ReloadControl) and which numeric fields the grid totals (oSurfaceGridAggregate).
/// </summary>
public partial class controls_admin_surfaceGrids : UserControl, IControlBase
{
    protected CheckBox chkAllowView;
    protected CheckBox chkAllowEdit;
    protected CheckBox chkAllowClone;
    protected CheckBox chkAllowRemove;
    protected CheckBox chkAllowFilter;
    protected CheckBox chkShowWizardStatus;
    protected CheckBox chkShowAggregate;
    protected CheckBox chkIsTabbed;
    protected TextBox txtAddAccessType;
    protected TextBox txtViewAccessType;
    protected TextBox txtEditAccessType;
    protected TextBox txtCloneAccessType;
    protected TextBox txtRemoveAccessType;
    protected DropDownList ddGridEditType;
    protected TextBox txtPagingCount;
    protected TextBox txtDefaultSort;
    protected CheckBoxList cblAggregates;
    protected Button btnSaveGridOptions;
    protected Label lblGridOptionsResult;

    public void ReloadControl()
    {
        // Session["surface"] must hold an oSurface before this is called. The id goes into
        // ViewState so a save applies to this surface even if Session changes in between.
        int surfaceId = ((oSurface)Session["surface"]).recId;
        ViewState["gridSurfaceId"] = surfaceId;
        lblGridOptionsResult.Text = "";

        oSurfaceGridOptions options = GetOptions(surfaceId);
        chkAllowView.Checked = options.allowView;
        chkAllowEdit.Checked = options.allowEdit;
        chkAllowClone.Checked = options.allowClone;
        chkAllowRemove.Checked = options.allowRemove;
        chkAllowFilter.Checked = options.allowFilter;
        chkShowWizardStatus.Checked = options.showWizardStatus;
        chkShowAggregate.Checked = options.showAggregate;
        chkIsTabbed.Checked = options.isTabbed;
        txtAddAccessType.Text = options.addAccessType.ToString();
        txtViewAccessType.Text = options.viewAccessType.ToString();
        txtEditAccessType.Text = options.editAccessType.ToString();
        txtCloneAccessType.Text = options.cloneAccessType.ToString();
        txtRemoveAccessType.Text = options.removeAccessType.ToString();
        txtPagingCount.Text = options.pagingCount.ToString();
        txtDefaultSort.Text = options.defaultSort;

        // The list is cleared first so repeated reloads don't stack duplicate items.
        ddGridEditType.Items.Clear();
        // Several names share an id; each id is listed once, under its first name.
        foreach (string name in Enum.GetNames(typeof(pNums.SurfaceGridEditType)))
        {
            string id = ((int)Enum.Parse(typeof(pNums.SurfaceGridEditType), name)).ToString();
            if (ddGridEditType.Items.FindByValue(id) == null)
            {
                ddGridEditType.Items.Add(new ListItem(name, id));
            }
        }
        // If the stored id has no list item, the first item stays selected.
        if (ddGridEditType.Items.FindByValue(options.surfaceGridEditTypeId.ToString()) != null)
        {
            ddGridEditType.SelectedValue = options.surfaceGridEditTypeId.ToString();
        }

        // Totals are summed with Convert.ToDecimal, so only number fields are offered.
        ArrayList aggregates = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false);
        cblAggregates.Items.Clear();
        // Only active fields are offered, in sequence order. Each box starts checked when an
        // aggregate row already exists for that field.
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surfaceId + ",1", "sequence", "pal_", false))
        {
            if (field.surfaceFieldTypeId == (int)pNums.FieldType.Integer || field.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
            {
                ListItem item = new ListItem(field.surfaceFieldDisplay, field.recId.ToString());
                item.Selected = FindAggregate(aggregates, field.recId) != null;
                cblAggregates.Items.Add(item);
            }
        }
    }

    /// <summary>The surface's options row, or a new one when the surface has none yet.</summary>
    private oSurfaceGridOptions GetOptions(int surfaceId)
    {
        // The first matching row is returned. A new object is not stored here; the save handler
        // treats it as new because its recId is not above 0.
        foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false))
        {
            return options;
        }
        oSurfaceGridOptions newOptions = new oSurfaceGridOptions();
        newOptions.surfaceId = surfaceId;
        return newOptions;
    }

    private static oSurfaceGridAggregate FindAggregate(ArrayList aggregates, int fieldId)
    {
        // Scans rows that were already read and returns the first row for the field, or null when
        // there is none.
        foreach (oSurfaceGridAggregate aggregate in aggregates)
        {
            if (aggregate.surfaceFieldId == fieldId)
            {
                return aggregate;
            }
        }
        return null;
    }

    protected void btnSaveGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
            int surfaceId = Convert.ToInt32(ViewState["gridSurfaceId"]);
            // The options are read again from the store rather than kept from ReloadControl, so
            // properties that are not on this form keep their stored values.
            oSurfaceGridOptions options = GetOptions(surfaceId);
            options.allowView = chkAllowView.Checked;
            options.allowEdit = chkAllowEdit.Checked;
            options.allowClone = chkAllowClone.Checked;
            options.allowRemove = chkAllowRemove.Checked;
            options.allowFilter = chkAllowFilter.Checked;
            options.showWizardStatus = chkShowWizardStatus.Checked;
            options.showAggregate = chkShowAggregate.Checked;
            options.isTabbed = chkIsTabbed.Checked;
            int number;
            // Text that is not a whole number, including an empty box, is saved as 0; for example
            // "abc" and "" both become 0.
            options.addAccessType = int.TryParse(txtAddAccessType.Text, out number) ? number : 0;
            options.viewAccessType = int.TryParse(txtViewAccessType.Text, out number) ? number : 0;
            options.editAccessType = int.TryParse(txtEditAccessType.Text, out number) ? number : 0;
            options.cloneAccessType = int.TryParse(txtCloneAccessType.Text, out number) ? number : 0;
            options.removeAccessType = int.TryParse(txtRemoveAccessType.Text, out number) ? number : 0;
            // 0 pages by the default of 50 rows.
            options.pagingCount = int.TryParse(txtPagingCount.Text, out number) ? number : 0;
            // The value is one of the enum ids that ReloadControl put in the list.
            options.surfaceGridEditTypeId = int.Parse(ddGridEditType.SelectedValue);
            options.defaultSort = txtDefaultSort.Text.Trim();
            if (options.recId > 0)
            {
                xData.UpdateTyped("recId", options.recId.ToString(), typeof(oSurfaceGridOptions), options, "pal_", false);
            }
            else
            {
                options.recId = xData.SaveTyped("recId", typeof(oSurfaceGridOptions), options, "pal_", false);
            }

            // Each box is compared with the current rows, so only changes are written. A checked
            // box with no row adds one, an unchecked box with a row deletes it, and any other case
            // writes nothing, so saving twice never duplicates a row. Rows for fields not in the
            // list are left as they are.
            ArrayList aggregates = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false);
            foreach (ListItem item in cblAggregates.Items)
            {
                oSurfaceGridAggregate aggregate = FindAggregate(aggregates, int.Parse(item.Value));
                if (item.Selected && aggregate == null)
                {
                    aggregate = new oSurfaceGridAggregate();
                    aggregate.surfaceId = surfaceId;
                    aggregate.surfaceFieldId = int.Parse(item.Value);
                    aggregate.recId = xData.SaveTyped("recId", typeof(oSurfaceGridAggregate), aggregate, "pal_", false);
                }
                else if (!item.Selected && aggregate != null)
                {
                    xData.DeleteTyped("recId", aggregate.recId.ToString(), typeof(oSurfaceGridAggregate));
                }
            }
            // The totalled columns are written into the surface's generated control, so it is built again.
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                // The control path comes from the Surfaces module's row, and the rebuild runs once
                // per matching module row.
                foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Module.Surfaces).ToString(), "", "pal_", false))
                {
                    surfaceHandler.BuildSurfaceAppTemplate(surface, "~/controls/" + module.control, "~/controls/surface/", true);
                }
            }
            lblGridOptionsResult.Text = "The grid options were saved.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceGrids", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
