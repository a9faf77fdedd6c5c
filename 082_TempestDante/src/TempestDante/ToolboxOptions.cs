/*
 * Responds to input naming a Dante device by sending the device's receive-channel subscription
 * names to the displays. The device's provisional name goes first in the list. Input that is not a
 * string list, or that names no open routing device, sends nothing.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    internal class ToolboxOptions : AssignerFunction
    {
        public ToolboxOptions()
            : base(
                "DanteSubscriptionsFunction",
                AssignerRegularity.OnInput,
                0,
                0,
                DisplayAs.Dropdown,
                null,
                InputValidity.Valid,
                OutputValidity.Valid,
                DisplayUnits.NoUnits,
                LedColourType.Default,
                true)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
            // Only string-list input is handled; any other value type is ignored.
            if (!(e is StringListValueEventArgs stringListValueEventArgs))
            {
                return;
            }

            var initialString = stringListValueEventArgs.StringListValue.FirstOrDefault();
            if (string.IsNullOrEmpty(initialString))
            {
                return;
            }

            var device = RoutingDevice.GetAllOpenRoutingDevices()
                .FirstOrDefault(
                    currentKeywords =>
                    currentKeywords.Names.ProvisionalName == initialString);
            // No open routing device has that provisional name, so nothing is sent to the
            // displays.
            if (device == null)
            {
                return;
            }

            // A null subscription becomes an empty string, so each entry stays aligned with its
            // channel.
            var validateBackup = device.DeviceRxChannels.AllChannels
                .Select(x => x.SubscriptionName ?? string.Empty).ToList();
            if (validateBackup == null)
            {
                return;
            }

            // For example, device "A" with channels subscribed to "X" and to nothing gives ["A",
            // "X", ""].
            validateBackup.Insert(0, initialString);
            SendToDisplays(new StringListValueEventArgs(validateBackup));
        }
    }
}
