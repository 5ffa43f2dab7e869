using System.Collections;
using System.Web;

namespace framework_business
{
    /// <summary>The request-level lookups the controls share: the signed-in user, the setup row and the route.</summary>
    public static class handler
    {
        // Callers dereference the result at once, so an empty user stands in for no session user.
        public static oUser ReturnUser()
        {
            oUser user = HttpContext.Current.Session["user"] as oUser;
            return user ?? new oUser();
        }

        // Callers pass false (or nothing); the flag changes nothing.
        public static oSetup ReturnSetup(bool flag = false)
        {
            ArrayList rows = xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "", "", "", "pal_", false);
            return rows.Count > 0 ? (oSetup)rows[0] : new oSetup();
        }

        // Callers test the result with Contains, so a missing value is "".
        public static string GetRoutedData(string key)
        {
            object value;
            if (HttpContext.Current.Request.RequestContext.RouteData.Values.TryGetValue(key, out value) && value != null)
            {
                return value.ToString();
            }
            return "";
        }
    }
}
