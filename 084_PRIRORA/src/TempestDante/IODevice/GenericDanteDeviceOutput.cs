/*
 * Builds Dante device outputs numbered from 1, either unbound or each bound to one transmit
 * routing channel of the device. The outputs are also exposed as transmitted channels, and
 * arguments and results are asserted when routing channels are used.
 */
using System;
using System.Linq;

using PRIRORA.DanteDotNet.Routing;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

using PRIRORA.NetworkTypes.RoutingAssignerArgs;

using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.Severity; // ReSharper disable once CheckNamespace

namespace TempestDante.IODevice
{
    internal sealed class GenericDanteDeviceOutput : DanteDeviceIO, PRIRORA.TempestDante.IODevice.ITransmittedChannel
    {
        private static readonly SeverityTraceSource TraceField = new SeverityTraceSource("TempestDante.IODevice.GenericDanteDeviceOutput");

        public static GenericDanteDeviceOutput[] Create(Slot slot, int channelCount)
        {
            // A channelCount of 2 yields outputs 1 and 2 with no routing channel, and 0 yields an
            // empty array.
            return Enumerable.Range(1, channelCount).Select(channelNumber => new GenericDanteDeviceOutput(slot, channelNumber, null)).ToArray();
        }

        public static GenericDanteDeviceOutput[] Create(Slot slot, DeviceTxChannels routingChannels)
        {
            // Both arguments are checked before AllChannels is enumerated.
            PriroraAssert.Assert(slot != null, "slot != null"); 
            PriroraAssert.Assert(routingChannels != null, "routingChannels != null");

            // The index is zero-based, so the first transmit channel becomes output 1 and order
            // follows AllChannels.
            var result = routingChannels.AllChannels.Select((item, index) => new GenericDanteDeviceOutput(slot, index + 1, item)).ToArray();
            PriroraAssert.Assert(result != null, "result != null");

            return result;
        }

        public override SeverityTraceSource Trace { get { return TraceField; } }

        private GenericDanteDeviceOutput(Slot slot, int channelNumber, TxChannel routingChannel = null)
            : base(new DeviceIODomainsBuilder(slot, channelNumber, 1, IoStyle.Output, Signals.Audio, 1))
        {
            RoutingChannel = routingChannel;
        }

        /// <summary>
        /// Does nothing, so an output's name stays as it was built.
        /// </summary>
        public void RefreshName()
        {
        }
    }
}
