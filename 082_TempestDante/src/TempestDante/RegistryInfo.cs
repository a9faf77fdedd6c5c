/*
 * Takes a device name from the first entry of an incoming string list and finds the open routing
 * device with that provisional name. It sends displays a list made of that name followed by the
 * subscription name of each receive channel. Any input that cannot be matched produces no output.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;

namespace TempestDante
{
    internal class RegistryInfo : AssignerFunction
    {
        public RegistryInfo() : base("DanteSubscriptionsFunction", AssignerRegularity.Static, 0, 0, DisplayAs.StringList, null, InputValidity.DuringRun, OutputValidity.DuringRun)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
            // Values that are not string lists are ignored.
            if (!(e is StringListValueEventArgs newChannel))
                return;

            string device = newChannel.StringListValue.FirstOrDefault();
            if (string.IsNullOrEmpty(device))
                return;

            // Casts each open device to DanteFacade.Routing.Device; the first device whose
            // provisional name matches is used.
            RoutingDevice routingDevice = RoutingDevice.GetAllOpenRoutingDevices().FirstOrDefault(a => ((DanteFacade.Routing.Device)a).Names.ProvisionalName == device);
            if (routingDevice == null)
                return;

            // Unsubscribed channels give empty strings, so the list keeps one entry per channel in
            // channel order.
            List<string> subscriptions = routingDevice.DeviceRxChannels.AllChannels.Select(chan => ((DanteFacade.Routing.RxChannel)chan).SubscriptionName ?? string.Empty).ToList();
            if (subscriptions == null)
                return;

            // Example: device "X" with channels subscribed to "a" and to nothing sends ["X", "a",
            // ""].
            subscriptions.Insert(0, device);
            SendToDisplays(new StringListValueEventArgs(subscriptions));
        }
    }
}
