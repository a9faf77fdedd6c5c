using System.Windows;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Class to describe a touch screen Colour Bar LED
    /// </summary>
    public class ColourBarLed : Led
    {
        /// <summary>
        /// Initializes static members of the <see cref="ColourBarLed"/> class -
        /// Required for theming support.
        /// </summary>
        static ColourBarLed()
        {
            // We need to override the metadata of the DependencyProperty to point towards our ColorBarLed style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColourBarLed), new FrameworkPropertyMetadata(typeof(ColourBarLed)));
        }
    }
}
