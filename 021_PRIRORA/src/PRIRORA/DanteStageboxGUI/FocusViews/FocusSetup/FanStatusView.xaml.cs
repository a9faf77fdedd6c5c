/*
 * Code-behind for the fan status view, whose constructor only loads the paired XAML markup and
 * adds no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;
using VirtualKeyboard;
using SubCommands;
using FormatCmdAction;
using PRIRORA.UIFramework;
using PRIRORA.Utils;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    public partial class FanStatusView
    {
        public FanStatusView()
        {
            InitializeComponent();
        }
    }
}
