/*
 * Drives digital input channels that are built in pairs. CreateChannels makes one
 * AesAudioChannelDomainsProvider per pair and one driver for each member listed in
 * AesAudioHelpers.NumbersInPair. Each driver computes its mono channel number once from the net IO
 * index and the first component index, reports it as Number, and exposes a local ownership
 * enforcer through IOwnable.
 */
using System;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.TempestDante.IODevice;
using AesAudioHelpers = PRIRORA.TalbeVik.IO.AesAudioHelpers;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
    internal sealed class DigitalInputChannelDriver : AudioInputChannel<DigitalInputParameterId>, ITransmittedChannel, IOwnable
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.DigitalInputChannelDriver");
        /// <summary>
        /// Cached in the constructor, so Number never recomputes it.
        /// </summary>
        private readonly ushort channelNumber;
        private readonly LocalOwnershipEnforcer<DigitalInputParameterId> ownershipEnforcer;

        private DigitalInputChannelDriver(IProvidesChannelDomains domainsProvider) : base(domainsProvider)
        {
            // First throws if the channel has no components, and the helper turns the IO index and
            // component index into a single mono number.
            this.channelNumber = AesAudioHelpers.GetMonoChannelNumber(base.NetIO.Index, base.NetComponents.First<PRIRORA.SolraLor.Domains.Component>().Index);
            // The enforcer is built before RefreshName, as in the analogue input driver.
            this.ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                return this.ownershipEnforcer.OwnershipContext;
            }
        }

        public static DigitalInputChannelDriver[] CreateChannels(PRIRORA.SolraLor.Domains.Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // The loop runs count / 2 pairs with integer division, so a count of 4 gives pairs 1
            // and 2 and an odd count drops its remainder. The length assert holds only when pairs
            // times members per pair equals count.
            DigitalInputChannelDriver[] channels = Enumerable.Range(1, count / 2).SelectMany(pairNumber =>
            {
                // One provider per pair, using the pair number cast to uint, so both members of a
                // pair draw their domains from the same provider.
                AesAudioChannelDomainsProvider pairProvider = new AesAudioChannelDomainsProvider(slot, (uint) pairNumber, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source, 1);
                return AesAudioHelpers.NumbersInPair.Select(numberInPair => new DigitalInputChannelDriver(pairProvider.GetDomainsProvider(numberInPair)));
            }).ToArray();
            PriroraAssert.Assert(channels.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(channels, channel => channel != null), "returnValue.All(!null)");
            return channels;
        }

        /// <summary>
        /// Overrides the base number with the cached pair-derived mono number.
        /// </summary>
        public override ushort Number
        {
            get
            {
                return this.channelNumber;
            }
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.NameAttribute);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.LocalNameAttribute);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return DigitalInputChannelDriver.trace;
            }
        }
        /// <summary>
        /// Sealed, so the domain stays DigitalInputChannel for this driver.
        /// </summary>
        public sealed override DomainId? OwnershipDomainId
        {
            get
            {
                return new DomainId?(DomainId.DigitalInputChannel);
            }
        }
    }
}
