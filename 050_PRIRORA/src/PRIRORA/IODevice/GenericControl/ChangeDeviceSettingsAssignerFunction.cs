/*
 * Links a DeviceCollection with the displays in both directions for per-device settings. When the
 * collection raises SettingsChanged, the change is traced. If it carries an online flag, an online
 * or offline notice goes to the status bar, and the settings are then forwarded to the displays.
 * Settings that come from a display arrive through Input, which looks up the device by index and
 * applies them. Failures are reported on the status bar and in the trace.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.GenericControl
{
    public sealed class ChangeDeviceSettingsAssignerFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("ChangeDeviceSettingsAssignerFunction", SourceLevels.Information);
        private readonly DeviceCollection devices;

        public ChangeDeviceSettingsAssignerFunction(AssignerRegularity regularity, int functionRegular, int index, DeviceCollection deviceCollection)
            : base("ChangeDeviceSettings", regularity, functionRegular, index, DisplayAs.ReadWriteTab, null, InputValidity.RequiredWithDefault, OutputValidity.RequiredWithDefault, DisplayUnits.Percent, LedColourType.OffWhileUsed, true)
        {
            devices = deviceCollection;
            // The subscription is never removed, so the collection keeps this instance alive for
            // as long as the collection itself lives.
            devices.SettingsChanged += OnSettingsChanged;
        }

        private void OnSettingsChanged(object sender, SettingsEventArgs e)
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "{0} Announcing {1} on {2}.{3}", Id, e.Settings, e.DeviceIndex, e.SettingsIndex);

            // Runs before the settings are forwarded, so the status-bar notice appears before the
            // displays update.
            AnnounceOnlineState(e);

            SendToDisplays(new DeviceIOSettingsValueEventArgs { DeviceIndex = e.DeviceIndex, Settings = e.Settings, SettingsIndex = e.SettingsIndex });
        }

        private void AnnounceOnlineState(SettingsEventArgs e)
        {
            DeviceSettings settings = e.Settings as DeviceSettings;
            // Only a DeviceSettings that carries an IsOnline value triggers a notice. Any other
            // settings type, or a null flag, passes straight through to the displays.
            if (settings == null || settings.IsOnline == null) { return; }

            var device = devices.GetDevice(e.DeviceIndex);
            // An index that no longer matches a device produces no notice, though the displays
            // still receive the settings.
            if (device == null) return;

            var state = settings.IsOnline.Value ? "has come online" : "has gone offline";
            var traceMessage = device + " " + state;
            // For example, a device named "Amp" on host "h1" that goes offline gives the message
            // "Amp" at "h1" has gone offline, with the name and host in quotes.
            var statusMessage = string.Format("\"{0}\" at \"{1}\" {2}", device.Name, device.Host, state);
            // Coming online is logged as Information with a plain status message. Going offline is
            // logged as a Warning with a warning message.
            if (settings.IsOnline.Value)
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, traceMessage);
                StatusBar.SendMessage(new StatusMsgEventArgs(statusMessage));
            }
            else
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, traceMessage);
                StatusBar.SendMessage(new WarningMsgEventArgs(statusMessage));
            }
        }

        /// <summary>
        /// Only DeviceIOSettingsValueEventArgs is accepted. A device index that is not found is
        /// skipped without any report.
        /// </summary>
        protected override void Input(ValueEventArgs valueEventArgs)
        {
            var settingsArgs = valueEventArgs as DeviceIOSettingsValueEventArgs;
            if (settingsArgs != null)
            {
                try
                {
                    var device = devices.GetDevice(settingsArgs.DeviceIndex);
                    if (device != null)
                    {
                        // A false result is reported on the status bar and in the trace but is not
                        // thrown.
                        if (!device.ApplySettings(settingsArgs.SettingsIndex, settingsArgs.Settings))
                        {
                            StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Failed to apply settings to device."));
                            Tracer.TraceEvent(TraceEventType.Error, 0, "{0} Failed to apply settings to device", this);
                        }
                    }
                }
                catch (Exception ex)
                {
                    StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Failed to apply settings to device."));
                    Tracer.TraceEvent(TraceEventType.Error, 0, "{0} Failed to apply settings to device with {1}", this, ex);
                    // After reporting, the exception is rethrown so the caller still sees it.
                    throw;
                }
                return;
            }
            // Any other argument type, including null, ends here.
            throw new ArgumentException("Unexpected event args type", "valueEventArgs");
        }
    }
}
