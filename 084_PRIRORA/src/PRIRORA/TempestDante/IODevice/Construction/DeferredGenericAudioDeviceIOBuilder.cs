/*
 * Builder whose channel counts come from a routing device rather than from InputCount or
 * OutputCount: transmit channels become input channels and receive channels become output
 * channels.
 */
using System.Collections.Generic;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class DeferredGenericAudioDeviceIOBuilder : AudioDeviceIOBuilder<GenericDanteDeviceAudioInputChannel, GenericDanteDeviceAudioOutputChannel>
    {
        private readonly RoutingDevice routingDevice;

        public DeferredGenericAudioDeviceIOBuilder(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
            this.routingDevice = routingDevice;
        }

        protected override IEnumerable<GenericDanteDeviceAudioInputChannel> BuildInputChannels(Slot slot)
        {
            // The count is read on each call, so it reflects the routing device at build time, not
            // at construction.
            return GenericDanteDeviceAudioInputChannel.BuildRange(slot, routingDevice.DeviceTxChannels);
        }

        protected override IEnumerable<GenericDanteDeviceAudioOutputChannel> BuildOutputChannels(Slot slot)
        {
            return GenericDanteDeviceAudioOutputChannel.BuildRange(slot, routingDevice.DeviceRxChannels);
        }
    }
}
