/*
 * Code-behind for the main view: it registers a GUI diagnostics level with the shared interpreter,
 * publishes itself through a static property, and makes the focused data context follow the device
 * picked in a list. When the selection moves to a device, the previous device's selected input and
 * output channels are cleared first.
 */
using System.Windows.Controls;
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.DanteStageboxGUI
{
    public partial class MainView : FocusedContextControl
    {
        /// <summary>
        /// The device focused before the current selection change; null when the last selection was
        /// not a device.
        /// </summary>
        private DanteDeviceViewModel _lastDanteDevice;

        public MainView()
        {
            InitializeComponent();

            Singleton<Interp>.Instance.FindOrAddLevel("GUInterface", "GUI Diagnostics");

            // Each construction overwrites this, so it refers to the most recently created
            // MainView.
            MainViewInstance = this;
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var added = e.AddedItems;

            if (added.Count == 0)
            {
                FocusedDataContext = null;
                return;
            }

            object newValue = added[0];

            if (newValue is DanteDeviceViewModel)
            {
                FocusedDataContext = newValue;

                // Need to reset selected cells when changing display
                if (_lastDanteDevice != null && _lastDanteDevice.HasChannels)
                {
                    // A device with IHasChannels has its regular channel selections cleared; the
                    // AES channel selections are tried only when it lacks that interface.
                    var lastDeviceWithChannels = _lastDanteDevice as IHasChannels;
                    if (lastDeviceWithChannels != null)
                    {
                        lastDeviceWithChannels.Channels.SelectedInputChannel = null;
                        lastDeviceWithChannels.Channels.SelectedOutputChannel = null;
                    }
                    else
                    {
                        var lastDeviceWithAesChannels = _lastDanteDevice as IHasAesChannels;
                        if (lastDeviceWithAesChannels != null)
                        {
                            lastDeviceWithAesChannels.AesChannels.SelectedInputChannel = null;
                            lastDeviceWithAesChannels.AesChannels.SelectedOutputChannel = null;
                        }
                    }
                }
                _lastDanteDevice = (DanteDeviceViewModel)newValue;
            }
            else
            {
                FocusedDataContext = null;
                _lastDanteDevice = null;
            }
        }

        public static MainView MainViewInstance { get; set; }
    }
}
