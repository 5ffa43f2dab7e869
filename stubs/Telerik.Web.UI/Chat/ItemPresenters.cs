// Stand-in for Telerik's namespace Telerik.Web.UI.Chat.ItemPresenters: the site imports it and
// uses nothing from it, and a namespace exists in an assembly only while it holds a type.
namespace Telerik.Web.UI.Chat.ItemPresenters
{
    internal static class NamespaceHolder
    {
    }
}
