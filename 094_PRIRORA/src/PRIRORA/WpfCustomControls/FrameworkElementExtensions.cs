#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#endregion

namespace PRIRORA.WpfCustomControls
{
  public static class FrameworkElementExtensions
  {
    /// <summary>
    /// Returns an empty Rect when the logical parent is not a Visual, so callers see no
    /// intersection.
    /// </summary>
    public static Rect GetBoundingRectInParentVisual(this FrameworkElement frameworkElement)
    {
      var visual = frameworkElement.Parent as Visual;
      if (visual == null)
        return new Rect();
      // Throws if the logical parent is not also a visual ancestor of the element.
      var transform = frameworkElement.TransformToAncestor(visual);
      var topLeft = transform.Transform(new Point(0.0, 0.0));
      var bottomRight = transform.Transform(new Point(frameworkElement.ActualWidth, frameworkElement.ActualHeight));
      return new Rect(topLeft, bottomRight);
    }

    /// <summary>
    /// Get all children of some type in my parent that intersect my bounding rectangle.
    /// </summary>
    public static IEnumerable<TFrameworkElement> GetAllIntersectingInParentPanel<TFrameworkElement>(this TFrameworkElement targetElement) where TFrameworkElement : FrameworkElement
    {
      // Only elements hosted directly in a Panel are compared; anything else yields an empty
      // sequence.
      var parentPanel = targetElement.Parent as Panel;
      if (parentPanel == null)
        return Enumerable.Empty<TFrameworkElement>();
      var parentPanel2 = parentPanel;
      var element = targetElement;
      var rect = element.GetBoundingRectInParentVisual();
      
      // Evaluated lazily, so the bounds of siblings are read when the result is enumerated, while
      // rect is captured now.
      return parentPanel2.Children.OfType<TFrameworkElement>()
        .Where(fe => fe != element)
        .Where(fe => rect.IntersectsWith(fe.GetBoundingRectInParentVisual()));
    }

    /// <summary>
    /// Brings this framework element to the front of its parent panel.
    /// </summary>
    /// <returns>True if successful, false if this element's Parent is not a Panel.</returns>
    public static bool BringToFrontInPanel<TFrameworkElement>(this TFrameworkElement targetElement) where TFrameworkElement : FrameworkElement
    {
      var parentPanel = targetElement.Parent as Panel;
      if (parentPanel == null)
        return false;
      var parentPanel2 = parentPanel;
      var element = targetElement;
      // Only siblings of the same type are reset to 0; other children keep their ZIndex.
      foreach (var fe in parentPanel2.Children.OfType<TFrameworkElement>().Where(fe => fe != element))
        Panel.SetZIndex(fe, 0);
      Panel.SetZIndex(element, 1);
      return true;
    }

    /// <summary>
    /// Finds the nearest visual parent of some type, returns null if no parent is that type.
    /// </summary>
    public static T FindVisualParent<T>(this FrameworkElement element, int level = 1) where T : FrameworkElement
    {
      var parentCount = 0;
      var testElement = element;
      DependencyObject parent;
      do
      {
        
        if (testElement is T)
        {
          parentCount++;
          if (parentCount == level)
          {
            return (T) testElement;
          }
        }

        parent = VisualTreeHelper.GetParent(testElement);
        // Stops at the first non-FrameworkElement ancestor, such as a ContentElement or a plain
        // Visual.
        testElement = parent as FrameworkElement;
      } while (testElement != null);

      return null;
    }
  }
}
