/*
 * Code-behind for the panner graph view. Beyond loading its XAML, it only registers ShowArrows, a
 * flag that defaults to true and that the code-behind itself never reads.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using UtilsLib;

    /// <summary>
    /// Logica di interazione per PannerGraphView.xaml
    /// </summary>
    public partial class PannerGraphView
    {
        public PannerGraphView()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty ShowArrowsProperty =
            DependencyProperty.Register("ShowArrows", typeof(bool), typeof(PannerGraphView), new PropertyMetadata(true));

        public bool ShowArrows
        {
            get => (bool)GetValue(ShowArrowsProperty);
            set => SetValue(ShowArrowsProperty, value);
        }
    }
}
