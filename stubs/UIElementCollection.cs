// Stand-in for Silverlight's UIElementCollection being a collection of UIElement
// (IEnumerable<UIElement>); WPF's is not generic, so LINQ's Where does not reach it.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls
{
    public static class UIElementCollectionStandIn
    {
        extension(UIElementCollection children)
        {
            public IEnumerable<UIElement> Where(Func<UIElement, bool> predicate)
            {
                return children.Cast<UIElement>().Where(predicate);
            }
        }
    }
}
