/*
 * Code-behind for a user control that adds one bindable flag, ChannelSwitchesEnabled, for its XAML
 * to use.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusInputChannel
{
    /// <summary>
    /// Interaction logic for FocusChannelPairInputParamView.xaml
    /// </summary>
    public partial class FocusChannelPairInputParamView : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind or style it; it reads false until a
        /// parent binds or sets it.
        /// </summary>
        public static readonly DependencyProperty ChannelSwitchesEnabledProperty = DependencyProperty.Register(nameof(ChannelSwitchesEnabled), typeof(bool), typeof(FocusChannelPairInputParamView), new PropertyMetadata(false));
        /// <summary>
        /// Bindings and styles write the dependency property directly and skip this wrapper, so
        /// logic added here would not run for them.
        /// </summary>
        public bool ChannelSwitchesEnabled { get => (bool) GetValue(ChannelSwitchesEnabledProperty); set => SetValue(ChannelSwitchesEnabledProperty, value); }
        public FocusChannelPairInputParamView()
        {
            InitializeComponent();
        }
    }
}
