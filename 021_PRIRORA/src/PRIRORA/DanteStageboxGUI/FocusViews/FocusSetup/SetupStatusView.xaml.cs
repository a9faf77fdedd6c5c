/*
 * Exposes three bool dependency properties for its XAML: CanModifyDevice, which is settable and
 * true by default, and the read-only HasChannelAttentions and IsControlLicensed.
 * HasChannelAttentions is recomputed whenever the DataContext changes, from the type of the new
 * model and of its Channels.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    /// <summary>
    /// Interaction logic for SetupStatusView.xaml
    /// </summary>
    public partial class SetupStatusView : UserControl
    {
        public static readonly DependencyProperty CanModifyDeviceProperty = DependencyProperty.Register(nameof(CanModifyDevice), typeof(bool), typeof(SetupStatusView), new PropertyMetadata(true));
        /// <summary>
        /// Registered read-only: writing the value needs this key, which the private setter uses,
        /// while reads go through the key's DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey HasChannelAttentionsPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasChannelAttentions), typeof(bool), typeof(SetupStatusView), new PropertyMetadata(false));
        public static readonly DependencyPropertyKey IsControlLicencedPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsControlLicensed), typeof(bool), typeof(SetupStatusView), new PropertyMetadata(false));

        public SetupStatusView()
        {
            InitializeComponent();
            InitializeState();
        }

        public bool CanModifyDevice { get => (bool) GetValue(CanModifyDeviceProperty); set => SetValue(CanModifyDeviceProperty, value); }
        public bool HasChannelAttentions { get => (bool) GetValue(HasChannelAttentionsPropertyKey.DependencyProperty); private set => SetValue(HasChannelAttentionsPropertyKey, value); }
        public bool IsControlLicensed { get => (bool) GetValue(IsControlLicencedPropertyKey.DependencyProperty); private set => SetValue(IsControlLicencedPropertyKey, value); }



        private void UpdateState()
        {
        }

        private void InitializeState()
        {

        }

        private void SetupStatusView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // True only when the new DataContext implements IHasChannels and its Channels object
            // also implements IHasChannelAttentions; a null or other context gives false.
            HasChannelAttentions = e.NewValue is IHasChannels model && model.Channels is IHasChannelAttentions;
            UpdateState();
        }
    }
}
