/*
 * Static helpers that walk the WPF visual tree: FindChild searches downward, depth first, for the
 * first element of a type and optional name, and FindParent climbs to the nearest ancestor of a
 * type.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.DanteStageboxGUI
{
    public class GuiNavigation
    {
        public static T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                var childType = child as T;
                // Only children that are not T are searched into, so a T whose name does not match
                // is skipped together with everything below it.
                if (childType == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    if(foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement == null || frameworkElement.Name != childName)
                        continue;

                    foundChild = (T)child;
                    break;
                }
                else
                {
                    // With a null or empty childName the first T met in this depth-first order is
                    // returned.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;

            // The search begins at the direct parent, so child itself is never returned.
            var parent = parentObject as T;
            return parent ?? FindParent<T>(parentObject);
        }
    }
}
