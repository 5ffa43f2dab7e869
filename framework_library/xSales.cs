using framework_business;
using framework_library.oLib;

namespace framework_library
{
    public static class xSales
    {
        /// <summary>The record the sales page opens, kept by the caller in Session["sales"]; an unknown id gives an empty contact.</summary>
        public static object SetSalesContact(int itemId)
        {
            oSalesContact contact = new oSalesContact { surfaceItemId = itemId };
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                contact.surfaceId = item.surfaceId;
                contact.fields = surfaceRecord.ReadFields(item.surfaceId, itemId);
            }
            return contact;
        }
    }
}
