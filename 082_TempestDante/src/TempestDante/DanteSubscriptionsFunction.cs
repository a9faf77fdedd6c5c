/*
 * Assigner function that takes a device name from the first entry of a string-list input and finds
 * the open routing device with that provisional name. It sends displays the device name followed
 * by each receive channel's subscription name. Any other input type, an empty or missing name, or
 * no matching device produces no output.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;

[assembly: CLSCompliant(true)]

namespace TempestDante
{
    [UsedImplicitly]
    internal class DanteSubscriptionsFunction : AssignerFunction
    {
        [UsedImplicitly]
        public DanteSubscriptionsFunction() : base(
            "DanteSubscriptionsFunction", AssignerRegularity.PerAssigner,
            0, 0, DisplayAs.DisplayAsStringList, null, InputValidity.InputValid,
            OutputValidity.OutputValid,
            DisplayUnits.DisplayUnitsUnknown, LedColourType.NotSet, true)
        {
        }

        protected override void Input([NotNull] ValueEventArgs e)
        {
            if (!(e is StringListValueEventArgs stringListArgs))
            {
                return;
            }

            var deviceName = stringListArgs.StringListValue.FirstOrDefault();
            if (string.IsNullOrEmpty(deviceName))
            {
                return;
            }

            var device = RoutingDevice.GetAllOpenRoutingDevices()
                .FirstOrDefault(d => d.Names.ProvisionalName == deviceName);

            if (device == null)
            {
                return;
            }

            // A null subscription becomes an empty string, so the list keeps one entry per channel
            // in channel order.
            var subscriptions = device.DeviceRxChannels.AllChannels
                .Select(channel => channel.SubscriptionName ?? string.Empty).ToList();

            // Example: device "A" with one channel subscribed to "X" and one unsubscribed gives
            // ["A", "X", ""].
            subscriptions.Insert(0, deviceName);
            SendToDisplays(new StringListValueEventArgs(subscriptions));
        }
    }
}
