/*
 * Code-behind for a WPF view derived from AssignerControlView, whose content comes from its paired
 * XAML markup.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PRIRORA.Utils;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for SmallScreenCompressorMeter.xaml
    /// </summary>
    public partial class SmallScreenCompressorMeter : AssignerControlView
    {
        public SmallScreenCompressorMeter()
        {
            // Loads that markup; named XAML elements are unset until this runs.
            InitializeComponent();
        }
    }
}
