/*
 * A Fader subtype whose only addition is its own default style key, so themes can style it
 * separately.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls {

    public class EQFader : Fader {

        static EQFader() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (EQFader),
                                                     new FrameworkPropertyMetadata(typeof (EQFader)));
        }
    }
}
