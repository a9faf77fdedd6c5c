using System.Windows;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Button template for the ColourPickerButton
    /// </summary>
    public class ColorPopupButton : PriroraButton
    {
        /// <summary>
        /// Control constructor
        /// </summary>
        static ColorPopupButton()
        {
            //We signal we are going to use a different default style by
            //overriding the metadata of DefaultStyleKeyProperty.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ColorPopupButton),
                                                     new FrameworkPropertyMetadata(typeof (ColorPopupButton)));
        }
    }
}
