using System.Diagnostics.CodeAnalysis;

namespace Synetors.Controls.Reports
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// Extensions for <see cref="FrameworkElement"/>
    /// </summary>
    internal static class FrameworkElementExtensions
    {
        /// <summary>
        /// A helper method that typecasts the result of VisualTreeHelper.FindName instead of
        /// returning the FrameworkElement which then needs to be converted to the type of the expected
        /// child.
        /// </summary>
        /// <typeparam name="T">The type of child to locate.</typeparam>
        /// <param name="element">The element to search (search is based on name).</param>
        /// <param name="name">The name of the element to find.</param>
        /// <returns>A child element of type T if it is found, null otherwise.</returns>
        public static T FindChild<T>(this FrameworkElement element, string name) where T : UIElement
        {
            // FindName searches the element's namescope. The result is null both when no element
            // has the name and when the found element is not a T.
            return element.FindName(name) as T;
        }

        /// <summary>
        /// Gets the visual parents of the current framework element using both VisualTreeHelper (needed for ListBox) and Popup's parents.
        /// </summary>
        /// <param name="initial">The initial.</param>
        /// <returns>An IEnumerable contraining the visual parents.</returns>
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement initial)
        {
            return GetVisualAncestors(initial, false);
        }

        /// <summary>
        /// Gets the visual parents of the current framework element using both VisualTreeHelper (needed for ListBox) and Popup's parents.
        /// </summary>
        /// <param name="initial">The initial.</param>
        /// <param name="includeSelf">if set to <c>true</c> the <paramref name="initial"/> element will be included as first visual ancestor; otherwise <c>false</c>.</param>
        /// <returns>An IEnumerable contraining the visual parents.</returns>
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement initial, bool includeSelf)
        {
            // Because this is an iterator, nothing runs until enumeration starts. That includes
            // the use of initial, so a null element fails on the first MoveNext, not at the call.
            if (includeSelf)
            {
                yield return initial;
            }

            // An element hosted as a Popup's child has the popup as its logical parent. The popup
            // is yielded before any visual parent.
            Popup parent = initial.Parent as Popup;

            if (parent != null)
            {
                yield return parent;
            }

            FrameworkElement element = VisualTreeHelper.GetParent(initial) as FrameworkElement;

            while (element != null)
            {
                yield return element;

                // When the visual tree gives no parent, the walk falls back to the logical Parent.
                // The walk ends at the first ancestor that is not a FrameworkElement.
                element = (VisualTreeHelper.GetParent(element) as FrameworkElement) ?? (element.Parent as FrameworkElement);
            }
        }

        /// <summary>
        /// Gets the visual descendants of the element that are of type T, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T;
                if (found != null)
                {
                    yield return found;
                }

                foreach (var descendant in child.FindVisualChildren<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
