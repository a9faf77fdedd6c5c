using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// This class contains some usefull methods that helps to interact with adorners.
    /// </summary>
    public static class AdornerUtils
    {
        /// <summary>
        /// <para>Returns the FrameworkElement that contains the adorner layers.</para>
        /// <para>This method tries to check if this element is from a Popup;</para>
        /// <para>If not, just returns the top-level element.</para>
        /// </summary>
        /// <param name="elem">The FrameworkElement</param>
        /// <returns>The FrameworkElement that contains the adorner layers.</returns>
        public static FrameworkElement GetAdornerLayerOwner(FrameworkElement elem)
        {
            // Elements not yet connected to a presentation source return null.
            PresentationSource topWindow = PresentationSource.FromVisual(elem);
            FrameworkElement adornerLayerOwner = null;
            
            if(topWindow != null)
            {
                // A popup hosts its content in its own root visual whose Parent is the Popup, so
                // the adorner layers sit under the popup child, not under the window.
                Popup popup = ((FrameworkElement)topWindow.RootVisual).Parent as Popup;
                if(popup != null)
                {
                    adornerLayerOwner = popup.Child as FrameworkElement;
                }
                else
                {
                    // Window.GetWindow returns null for elements outside any Window, which leaves
                    // the result null.
                    var ownerWindow = Window.GetWindow(elem);
                    if(ownerWindow != null)
                    {
                        adornerLayerOwner = ownerWindow.Content as FrameworkElement;
                    }
                }
            }

            return adornerLayerOwner;
        }

        /// <summary>
        /// Returns the AdornerLayer of the specified visual.
        /// </summary>
        /// <param name="owner">The visual that owns of the desired adorner layer.</param>
        /// <returns>The AdornerLayer of owner.</returns>
        public static AdornerLayer GetAdornerLayer(Visual owner)
        {
            // AdornerLayer.GetAdornerLayer throws on a null visual, so null is returned instead.
            if(owner == null)
            {
                return null;
            }

            return AdornerLayer.GetAdornerLayer(owner);
        }
    }
}
