/*
 * Turns a device name, taken from the first entry of a string-list input, into a list sent to the
 * displays. That list starts with the name and follows it with the subscription names of the
 * matching open routing device's receive channels. Input of another type, an empty name or an
 * unknown device produces no output.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    internal class NodeSet : AssignerFunction
    {
        public NodeSet()
            : base("DanteSubscriptionsFunction", AssignerRegularity.EachStateChange, 0, 0, DisplayAs.List, null, InputValidity.TextInput, OutputValidity.TextOutput, DisplayUnits.None, LedColourType.Default, true)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
            string deviceName;
            if (!(e is StringListValueEventArgs stringListArgs))
            {
                return;
            }
            deviceName = stringListArgs.StringListValue.FirstOrDefault();
            if (string.IsNullOrEmpty(deviceName))
            {
                return;
            }
            // The match is on the provisional name, and the first open device with that name is
            // used.
            RoutingDevice device = RoutingDevice.GetAllOpenRoutingDevices().FirstOrDefault(candidate => candidate.Names.ProvisionalName == deviceName);
            if (device == null)
            {
                return;
            }
            List<string> list = device.DeviceRxChannels.AllChannels.Select(channel => channel.SubscriptionName ?? string.Empty).ToList();
            if (list == null)
            {
                return;
            }
            // For example, device "A" with channels subscribed to null and "B" gives ["A", "",
            // "B"].
            list.Insert(0, deviceName);
            SendToDisplays(new StringListValueEventArgs(list));
        }
    }
}
