/*
 * Copies the MaxDisplayBars dependency property into a MeterViewModel DataContext. The copy runs
 * whenever either the property or the DataContext changes, so the view model matches whichever of
 * the two is set last. When the DataContext is null or of another type, nothing is written.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BidirectionalMeter.xaml
    /// </summary>
    public partial class BidirectionalMeter : UserControl
    {
        public BidirectionalMeter()
        {
            // The handler is attached before InitializeComponent, so a DataContext change made
            // during initialisation is handled too.
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        public int MaxDisplayBars
        {
            get => (int)GetValue(MaxDisplayBarsProperty);
            set => SetValue(MaxDisplayBarsProperty, value);
        }

        /// <summary>
        /// Defaults to 1. The change callback pushes the new value to the view model.
        /// </summary>
        public static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register(
                "MaxDisplayBars",
                typeof(int), 
                typeof(BidirectionalMeter), 
                new PropertyMetadata(1, (o, args) =>
                    {
                        ((BidirectionalMeter)o).UpdateViewModelMaxDisplayBars();
                    }
                )
            );

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
           UpdateViewModelMaxDisplayBars();
        }

        private void UpdateViewModelMaxDisplayBars()
        {
            if (DataContext is MeterViewModel viewModel)
            {
                viewModel.MaxDisplayBars = MaxDisplayBars;
            }
        }
    }
}
