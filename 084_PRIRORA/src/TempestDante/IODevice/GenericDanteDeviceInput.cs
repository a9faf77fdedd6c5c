/*
 * Builds Dante device inputs numbered from 1, either unbound or each bound to one receive routing
 * channel of the device.
 */
using System;
using System.Linq;

using PRIRORA.DanteDotNet.Routing;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

using PRIRORA.NetworkTypes.RoutingAssignerArgs;

using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.Severity; // ReSharper disable once CheckNamespace

namespace TempestDante.IODevice
{
    internal sealed class GenericDanteDeviceInput : PRIRORA.TempestDante.IODevice.DanteDeviceIO
    {
        private static readonly SeverityTraceSource TraceField = new SeverityTraceSource("TempestDante.IODevice.GenericDanteDeviceInput");

        public static GenericDanteDeviceInput[] Create(Slot slot, int channelCount)
        {
            // A channelCount of 3 yields inputs 1, 2 and 3 with no routing channel, and 0 yields
            // an empty array.
            return Enumerable.Range(1, channelCount).Select(channelNumber => new GenericDanteDeviceInput(slot, channelNumber, null)).ToArray();
        }

        public static GenericDanteDeviceInput[] Create(Slot slot, DeviceRxChannels routingChannels)
        {
            // Numbering follows the order of AllChannels, so the first routing channel becomes
            // input 1.
            return routingChannels.AllChannels.Select((routingChannel, index) => new GenericDanteDeviceInput(slot, index + 1, routingChannel)).ToArray();
        }

        public override SeverityTraceSource Trace { get { return TraceField; } }

        private GenericDanteDeviceInput(Slot slot, int channelNumber, RxChannel routingChannel = null)
            : base(new DeviceIODomainsBuilder(slot, channelNumber, 1, IoStyle.Input, Signals.Audio, 1))
        {
            RoutingChannel = routingChannel;
        }
    }
}
