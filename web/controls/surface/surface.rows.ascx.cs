using System;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    // TEMPORARY compile stubs: replaced by real bodies.
    private bool SendRegistrationEmail(string firstNames, string surname, string email, string patientNo, string mobile, string registrationDate) { throw new NotImplementedException(); }
    protected void EditSurface(int itemId, RepeaterItem rptItem = null) { throw new NotImplementedException(); }
    protected void ToggleRowEdit(int itemId, oSurfaceItem item, bool edit, RepeaterItem rptItem) { throw new NotImplementedException(); }
    private void ToggleGridEdit(bool edit, Repeater rpt, int itemId, int surfaceId) { throw new NotImplementedException(); }
}
