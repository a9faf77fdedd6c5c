/*
 * Code-behind for a WPF meter bar derived from CompressorMeterBar; it adds no logic beyond loading
 * its XAML markup.
 */
using System.Windows.Controls;
using PRIRORA.Types;
using PRIRORA.Utils;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for StandardCompressorMeterBar.xaml
    /// </summary>
    public partial class StandardCompressorMeterBar : CompressorMeterBar
    {
        public StandardCompressorMeterBar()
        {
            InitializeComponent();
        }
    }
}
