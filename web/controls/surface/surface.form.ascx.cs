using System;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    // TEMPORARY compile stubs: replaced by real bodies.
    protected void PopulateSurfaceForm(oSurfaceItem item, bool isNew = false) { throw new NotImplementedException(); }
    private bool IsDuplicate(int surfaceItemId, oSurfaceField field, string value, bool isNumber) { throw new NotImplementedException(); }
    protected void PopulateSurfaceViewCustom(oSurfaceItem item, bool isChild) { throw new NotImplementedException(); }
}
