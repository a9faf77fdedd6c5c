/*
 * Exposes a switch-style output that shows On while the attached device driver reports itself
 * online, and Off otherwise. The output starts Off and invalid. Assigning DeviceDriver moves the
 * settings subscription from the old driver to the new one, marks the output valid and pushes the
 * current state, while clearing it marks the output invalid. After that, settings changes on the
 * driver that carry an IsOnline value trigger a fresh push. The nested Factory lets generic
 * device-control code create one instance per regular.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Assigner function that provides a status out that models the device communication status.
    /// Shows on when the device is online and off when it is not.
    /// </summary>
    public sealed class DeviceIsOnlineAssignerFunction : SolraLor.GenericControl.OutputOnlyAssignerFunction, IDeviceControlComponent
    {
        private DeviceDriverBase deviceDriver;

        public DeviceIsOnlineAssignerFunction(AssignerRegularity regularity, int regular)
            : base(
                new FunctionId("DeviceIsOnline", regularity, regular, 0),
                DisplayAs.DisplayAsSwitch,
                LedValueEventArgs.Off)
        {
            SetOutputValidity(OutputValidity.OutputInvalid, true);
        }

        public DeviceDriverBase DeviceDriver
        {
            get { return deviceDriver; }
            set
            {
                // Returning early on a repeated assignment keeps the handler from being subscribed
                // twice to the same driver.
                if (deviceDriver == value)
                {
                    return;
                }

                if (deviceDriver != null)
                {
                    // The old driver is detached first, so its later settings changes no longer
                    // drive this output.
                    deviceDriver.SettingsChanged -= OnDriverSettingsChanged;
                }

                deviceDriver = value;

                if (deviceDriver != null)
                {
                    // Validity is set to valid before the current online state is sent to the
                    // displays.
                    SetOutputValidity(OutputValidity.OutputValid, true);
                    deviceDriver.SettingsChanged += OnDriverSettingsChanged;
                    UpdateDisplays();
                }
                else
                {
                    SetOutputValidity(OutputValidity.OutputInvalid, true);
                }
            }
        }

        private void OnDriverSettingsChanged(object sender, SettingsEventArgs eventArgs)
        {
            // Only DeviceSettings carrying a non-null IsOnline cause a refresh; every other
            // settings change is ignored.
            if (eventArgs.Settings is DeviceSettings)
            {
                if ((eventArgs.Settings as DeviceSettings).IsOnline != null)
                {
                    UpdateDisplays();
                }
            }
        }

        private void UpdateDisplays()
        {
            var deviceDriver = this.deviceDriver;	// Local copy to avoid locking complexity.
            // The state shown comes from the driver's IsOnline rather than from the event's
            // settings; with no driver attached, Off is sent.
            SendToDisplays(
                deviceDriver != null && deviceDriver.IsOnline ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }
        #region Builders

        public class Factory : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(
                AssignerRegularity regularity, int regular)
            {
                return new DeviceIsOnlineAssignerFunction(regularity, regular);
            }
        }

        #endregion
    }
}
