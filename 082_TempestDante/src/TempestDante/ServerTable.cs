/*
 * Takes a string list whose first entry names a Dante device and finds the open routing device
 * with that provisional name. It then sends the displays a list made of the device name followed
 * by the subscription name of each of the device's receive channels, in channel order.
 */
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    /// <summary>
    ///     <para>
    /// Class to export a particular Dante device's subscriptions.
    /// </para>
    /// </summary>
    internal class ServerTable : AssignerFunction
    {
        public ServerTable()
            : base(
                "DanteSubscriptionsFunction",
                AssignerRegularity.OnInput,
                0,
                0,
                DisplayAs.StringList,
                null,
                InputValidity.Required,
                OutputValidity.Required,
                DisplayUnits.Text,
                LedColourType.Off,
                true
            )
        {
        }

        protected override void Input(ValueEventArgs e)
        {
            // Non-string-list input, an empty list, an empty first entry or a name with no
            // matching open device produces no output.
            if (!(e is StringListValueEventArgs stringList)) return;

            var deviceName = stringList.StringListValue.FirstOrDefault();

            if (string.IsNullOrEmpty(deviceName)) return;

            var device = RoutingDevice.GetAllOpenRoutingDevices()
                .FirstOrDefault(candidate => candidate.Names.ProvisionalName == deviceName);

            if (device == null) return;

            var subscriptions = device.DeviceRxChannels
                .AllChannels
                .Select(GetSubscriptionName)
                .ToList();

            if (subscriptions == null) return;

            // For device Amp with two channels, one subscribed to Mic@Stage and one unsubscribed,
            // the list sent is Amp, Mic@Stage and an empty string.
            subscriptions.Insert(0, deviceName);

            this.SendToDisplays(new StringListValueEventArgs(subscriptions));
        }

        private static string GetSubscriptionName(RxChannel channel)
        {
            return channel.SubscriptionName ?? string.Empty;
        }
    }
}
