using System.Windows;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Button template for the ColourPickerButton
    /// </summary>
    public class ColorPickerButton : PriroraButton
    {
        /// <summary>
        /// Control constructor
        /// </summary>
        static ColorPickerButton()
        {
            // OverrideMetadata needs to be called for the default style to be used
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ColorPickerButton),
                                                     new FrameworkPropertyMetadata(typeof (ColorPickerButton)));
        }
    }
}
