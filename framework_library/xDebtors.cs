using framework_business;
using framework_library.oLib;

namespace framework_library
{
    public static class xDebtors
    {
        /// <summary>The record a debtor enquiry opens, kept by the caller in Session["account"].</summary>
        public static object SetAccountItem(int itemId, int surfaceId, oUser user)
        {
            return new oAccountItem
            {
                surfaceId = surfaceId,
                surfaceItemId = itemId,
                userId = user.recId,
                fields = surfaceRecord.ReadFields(surfaceId, itemId)
            };
        }
    }
}
