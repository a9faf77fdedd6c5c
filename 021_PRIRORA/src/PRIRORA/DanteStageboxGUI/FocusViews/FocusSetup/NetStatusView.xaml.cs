/*
 * Code-behind for the network status view; the constructor loads its XAML markup and does nothing
 * else.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.NetIO;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    public partial class NetStatusView
    {
        public NetStatusView()
        {
            InitializeComponent();
        }
    }
}
