using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A ScrollViewer with its own default style, meant to avoid simultaneous ScrollBar visibility changes and parent size changes.
    /// The simultaneous changes can lead to weird behavior because, for example, removing a ScrollBar might mean more space is available to
    /// the parent control leading to a lower height scroll viewer leading to the ScrollBar reappearing if now it is no longer large enough.
    /// </summary>
    public class DelayScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Static Ctor to overide the default style.
        /// </summary>
        static DelayScrollViewer()
        {
            // Points the default style lookup at this type so the control uses its own theme style
            // instead of the ScrollViewer one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DelayScrollViewer), new FrameworkPropertyMetadata(typeof(DelayScrollViewer)));
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public DelayScrollViewer()
        {
        }
    }
}
