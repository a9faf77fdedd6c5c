/*
 * A ContentControl that carries a Fader and a style for a zero-value text element as dependency
 * properties, so templates and bindings can read both; it holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner {
    /// <summary>
    /// The attribute declares that ZeroTextElementStyle takes styles whose target type is
    /// FaderLabelsView, which style-aware tools read.
    /// </summary>
    [StyleTypedProperty(Property = "ZeroTextElementStyle", StyleTargetType = typeof (FaderLabelsView))]
    public class FaderLabelsView : ContentControl {
        public FaderLabelsView() : base() { }

        /// <summary>
        /// Defaults to null, so a template reading Fader before a binding supplies one gets
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty FaderProperty = DependencyProperty.Register(
            "Fader", typeof (Fader), typeof (FaderLabelsView), new PropertyMetadata(default(Fader)));

        public static readonly DependencyProperty ZeroTextElementStyleProperty = DependencyProperty.Register(
            "ZeroTextElementStyle", typeof (Style), typeof (FaderLabelsView), new PropertyMetadata(default(Style)));

        public Fader Fader {
            get { return (Fader) GetValue(FaderProperty); }
            set { SetValue(FaderProperty, value); }
        }

        public Style ZeroTextElementStyle {
            get { return (Style) GetValue(ZeroTextElementStyleProperty); }
            set { SetValue(ZeroTextElementStyleProperty, value); }
        }
    }
}
