/*
 * Loads its markup and subscribes a data-context-changed handler whose body is empty, so a new
 * DataContext triggers no extra work here.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    ///     Interaction logic for CompressorMeter.xaml
    /// </summary>
    public partial class CompressorMeter
    {
        public CompressorMeter()
        {
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
        }
    }
}
