using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Extensions to DependencyObject that add capabilities useful for retrieving or modifying the controls in the visual tree.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Returns all the visual children in the visual tree of a dependency object, of the specified type.
        /// </summary>
        /// <returns>Recurses through all the children of a dependency object and returns children of the specified type.</returns>
        public static IEnumerable<T> GetVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                // The recursion happens for every child, matched or not, so results come in
                // depth-first pre-order: a parent is yielded before its own descendants.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    // Recursing with a null child yields nothing because of the guard at the top.
                    foreach (T childOfChild in GetVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
