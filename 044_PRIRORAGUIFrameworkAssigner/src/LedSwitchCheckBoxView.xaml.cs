/*
 * Code-behind for the LED switch check box view; besides loading its XAML, it adds one dependency
 * property, SetViewboxStretch, so users of the view can choose how a viewbox is stretched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LedSwitchCheckBoxView.xaml
    /// </summary>
    public partial class LedSwitchCheckBoxView
    {
        public LedSwitchCheckBoxView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the viewbox stretch property.
        /// </summary>
        public static readonly DependencyProperty SetViewboxStretchProperty =
            DependencyProperty.Register("SetViewboxStretch", typeof (Stretch), typeof (LedSwitchCheckBoxView));

        /// <summary>
        /// The property is registered without metadata, so its default is Stretch.None, the zero
        /// value of the enum.
        /// </summary>
        public Stretch SetViewboxStretch
        {
            get { return (Stretch) GetValue(SetViewboxStretchProperty); }
            set { SetValue(SetViewboxStretchProperty, value); }
        }
    }
}
