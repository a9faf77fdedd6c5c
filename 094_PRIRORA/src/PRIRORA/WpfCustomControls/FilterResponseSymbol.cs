using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Control for drawing FilterResponseSymbol images.
    /// </summary>
    public class FilterResponseSymbol : Control
    {
        #region Constructor

        /// <summary>
        /// The control's look comes from a default style keyed on this type; the control draws
        /// nothing itself.
        /// </summary>
        static FilterResponseSymbol()
        {
            // Without this override the default style of Control would apply and this type's
            // template would not be found.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterResponseSymbol), new FrameworkPropertyMetadata(typeof(FilterResponseSymbol)));
        }

        #endregion Constructor


        #region Dependency properties

        /// <summary>
        /// DependencyProperty for <see cref="IsBandPass" /> property.
        /// </summary>
        public static readonly DependencyProperty IsBandPassProperty = DependencyProperty.Register(
            "IsBandPass", typeof(bool), typeof(FilterResponseSymbol), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the symbol should draw band pass curves.
        /// </summary>
        /// <value><c>true</c> when draw band pass; otherwise, <c>false</c>.</value>
        public bool IsBandPass
        {
            get { return (bool)GetValue(IsBandPassProperty); }
            set { SetValue(IsBandPassProperty, value); }
        }

        #endregion Dependency properties
    }
}
