/*
 * Content control that exposes a BarStyle dependency property. The StyleTypedProperty attribute
 * declares that property's target as PriroraProgressBar, so design tools and XAML know which style
 * type it expects. The constructor only loads the XAML layout, and this class neither reads nor
 * applies the style itself.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;

    [StyleTypedProperty(Property = "BarStyle", StyleTargetType = typeof(WpfCustomControls.PriroraProgressBar))]
    public partial class RealValueBarView : ContentControl
    {
        #region property : BarStyle

        /// <summary>
        /// BarStyle targets PriroraProgressBar, as the StyleTypedProperty attribute declares; null
        /// keeps the default style.
        /// </summary>
        public static readonly DependencyProperty BarStyleProperty =
        DependencyProperty.Register("BarStyle",
                                    typeof(Style),
                                    typeof(RealValueBarView), new PropertyMetadata(null));

        public Style BarStyle
        {
            get => (Style)GetValue(BarStyleProperty);
            set => SetValue(BarStyleProperty, value);
        }

        #endregion

        #region Constructor

        public RealValueBarView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
