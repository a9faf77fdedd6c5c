/*
 * Code-behind for the graph view; it switches to a mini mode whenever its rendered height drops
 * below 100 pixels.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.ThetaPan {
    /// <summary>
    /// Interaction logic for ThetaPanGraphView.xaml
    /// </summary>
    public partial class ThetaPanGraphView
    {
        public ThetaPanGraphView() {
            InitializeComponent();
        }

        public static readonly DependencyProperty IsMiniProperty = DependencyProperty.Register(
            "IsMini", typeof(bool), typeof(ThetaPanGraphView),
            new PropertyMetadata(false));

        public bool IsMini
        {
            get { return (bool) GetValue(IsMiniProperty); }
            set { SetValue(IsMiniProperty, value); }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            // Updated only on size changes and false by default: a height of 99.9 sets mini mode,
            // while 100 clears it.
            IsMini = ActualHeight < 100.0;
        }
    }
}
