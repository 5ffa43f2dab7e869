/*
 * Adds or removes one CSS class name on a WebControl by splitting its CssClass on spaces, so other
 * classes are kept and a name is never added twice.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace framework_library
{
    public static class webControlExtensions
    {
        public static void AddCssClass(this WebControl control, string cssClass)
        {
            List<string> classes = SplitClasses(control.CssClass);
            if (!classes.Contains(cssClass))
            {
                classes.Add(cssClass);
                control.CssClass = string.Join(" ", classes);
            }
        }

        public static void RemoveCssClass(this WebControl control, string cssClass)
        {
            List<string> classes = SplitClasses(control.CssClass);
            // Every copy of the name is removed. CssClass is rewritten only when something
            // changed, and the rewrite also collapses extra spaces.
            if (classes.RemoveAll(c => c == cssClass) > 0)
            {
                control.CssClass = string.Join(" ", classes);
            }
        }

        private static List<string> SplitClasses(string cssClass)
        {
            return (cssClass ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
