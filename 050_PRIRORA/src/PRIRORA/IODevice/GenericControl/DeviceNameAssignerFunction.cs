/*
 * Exposes an attached device driver's name as a string assigner function. Text input renames the
 * driver, and name changes on the driver are pushed back to the displays. Setting DeviceDriver
 * moves the NameChanged subscription from the old driver to the new one, recomputes validity from
 * the driver's name and refreshes the display. The WithDriver helpers read the field once into a
 * local and skip the callback when no driver is attached, so each call works on a single driver
 * snapshot. Input and output start invalid and stay so until a driver with a non-null name is
 * attached.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Represents device name on device assigner domain.
    /// Allows user to retrieve, and change the name of a given device driver.
    /// </summary>
    public class DeviceNameAssignerFunction : AssignerFunction, IDeviceControlComponent
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(
            "DeviceNameAssignerFunction", SourceLevels.Information);

        private DeviceDriverBase deviceDriver;

        public DeviceNameAssignerFunction(FunctionId id)
            : base(id, DisplayAs.DisplayAsString, null, InputValidity.InputInvalid, OutputValidity.OutputInvalid)
        {}

        public DeviceDriverBase DeviceDriver
        {
            get { return deviceDriver; }
            set
            {
                // Returning early on a repeated assignment keeps the same handler from being
                // subscribed twice.
                if (value == deviceDriver)
                {
                    return;
                }

                // Unsubscribing has to happen before the field changes, otherwise the old driver
                // would keep calling OnDriverNameChanged.
                WithDriver(Unsubscribe);

                deviceDriver = value;

                WithDriver(Subscribe);

                UpdateValidity();
                RefreshDisplay();
            }
        }

        private string DriverName
        {
            // Yields null when no driver is attached, through WithDriver's default(T).
            get { return WithDriver(device => device.Name); }
        }

        /// <summary>
        /// With no driver attached, the callback is skipped and default(T) is returned, which is
        /// null for reference types such as string.
        /// </summary>
        private T WithDriver<T>(Func<DeviceDriverBase, T> e)
        {
            DeviceDriverBase deviceDriver = this.deviceDriver;
            if (deviceDriver != null)
            {
                return e(deviceDriver);
            }
            else
            {
                return default(T);
            }
        }

        private void WithDriver(Action<DeviceDriverBase> e)
        {
            DeviceDriverBase deviceDriver = this.deviceDriver;
            if (deviceDriver != null)
            {
                e(deviceDriver);
            }
        }

        protected override void Input(ValueEventArgs e)
        {
            var args = e as TextValueEventArgs;
            // Input that is not text is dropped without any effect.
            if (args == null)
            {
                return;
            }

            // With no driver attached, the rename is dropped silently.
            WithDriver(
                device =>
                    {
                        trace.TraceEvent(
                            TraceEventType.Information, 0,
                            "Renaming device driver's name from {0} to {1}",
                            device.Name,
                            args.TxtValue);
                        // Returning the assigned value makes the lambda a Func, so the generic
                        // WithDriver overload is chosen. This method does not refresh the displays
                        // itself; that happens only through the driver's NameChanged event.
                        return device.Name = args.TxtValue;
                    });
        }

        private void UpdateValidity()
        {
            // A driver whose name is null is treated like no driver, so both input and output are
            // marked invalid.
            if (DriverName == null)
            {
                SetInputValidity(InputValidity.InputInvalid, false);
                SetOutputValidity(OutputValidity.OutputInvalid, false);
            }
            else
            {
                SetInputValidity(InputValidity.InputValid, false);
                SetOutputValidity(OutputValidity.OutputValid, false);
            }

            PrepareAgain();
        }

        private void RefreshDisplay()
        {
            // With no driver attached, nothing is sent and the displays keep their last value.
            WithDriver(SendNameToDisplays);
        }

        private void OnDriverNameChanged(object sender, EventArgs eventArgs)
        {
            RefreshDisplay();
        }

        private void Unsubscribe(DeviceDriverBase device)
        {
            device.NameChanged -= OnDriverNameChanged;
        }

        private void Subscribe(DeviceDriverBase device)
        {
            device.NameChanged += OnDriverNameChanged;
        }

        private void SendNameToDisplays(DeviceDriverBase device)
        {
            // Normalization of value.
            SendToDisplays(new TextValueEventArgs(device.Name));
        }

        #region Builders

        public class Factory : IBuildsDeviceControlComponent
        {
            private const string Name = "DeviceName";

            IDeviceControlComponent IBuildsDeviceControlComponent.Build(
                AssignerRegularity regularity, int regular)
            {
                // Every function this factory builds uses the name DeviceName and index 0, and
                // differs only in regularity and regular.
                return new DeviceNameAssignerFunction(
                    new FunctionId(Name, regularity, regular, 0));
            }
        }

        #endregion
    }
}
