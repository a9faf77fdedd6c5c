/*
 * A ButtonView that adds two bindable flags: IsHighlighted, false by default, and AllowHighlight,
 * true by default. Neither flag is read in this class.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner {
    public class HighlightButtonView : ButtonView {
        /// <summary>
        /// UIPropertyMetadata with a default of false, so a new view starts unhighlighted.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(HighlightButtonView), new UIPropertyMetadata(false));

        public static readonly DependencyProperty AllowHighlightProperty = DependencyProperty.Register(
            "AllowHighlight", typeof (bool), typeof (HighlightButtonView), new UIPropertyMetadata(true));

        public bool IsHighlighted {
            get => (bool) GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }

        public bool AllowHighlight {
            get => (bool) GetValue(AllowHighlightProperty);
            set => SetValue(AllowHighlightProperty, value);
        }
    }
}
