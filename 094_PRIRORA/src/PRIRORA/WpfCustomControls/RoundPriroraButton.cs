/*
 * Round variant of PriroraButton whose only change is pointing the default style key at this type.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls
{
    public class RoundPriroraButton : PriroraButton
    {
        static RoundPriroraButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RoundPriroraButton), new FrameworkPropertyMetadata(typeof(RoundPriroraButton)));
        }
    }
}
