/*
 * Models a digital input channel that comes from an AES pair and builds all of them for a slot.
 * PublishImage makes one AesAudioChannelDomainsProvider per pair and one channel per entry of
 * AesAudioHelpers.NumbersInPair, giving each channel its own domains provider. Each constructor
 * works out the channel's mono number from its network components, sets up a local ownership
 * enforcer and refreshes the name. Number then reports that stored value, and the channel uses
 * ownership domain 3.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

#pragma warning disable CS0436

namespace MixedFormatStageBox.Driver
{
    internal sealed class NodeQueue : AudioInputChannel<DigitalInputParameterId>, ITransmittedChannel, IOwnable
    {
        private NodeQueue(IProvidesChannelDomains captionList)
            : base(captionList)
        {
            // First() throws on an empty sequence, so the domains provider must give the channel
            // at least one network component. The number is computed once here and cached.
            activeOutput = AesAudioHelpers.GetMonoChannelNumber(NetIO, NetComponents.First());
            addressSet = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalInputChannelDriver");

        IOwnershipContext IOwnable.OwnershipContext
            => addressSet.OwnershipContext;

        public static NodeQueue[] PublishImage(PRIRORA.SolraLor.Domains.Slot captionList, ushort firstQuery)
        {
            PriroraAssert.Assert(captionList != null);
            // Integer division turns a count of 8 into pairs 1 to 4. The assertion below requires
            // the channels made from those pairs to add up to exactly the count.
            var result = Enumerable.Range(1, firstQuery / 2)
                                   .SelectMany(pair =>
                                   {
                                       var provider = new AesAudioChannelDomainsProvider(captionList, (uint)pair, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input, 1u);
                                       return AesAudioHelpers.NumbersInPair.Select(n => new NodeQueue(provider.GetDomainsProvider(n)));
                                   })
                                   .ToArray();
            PriroraAssert.Assert(result.Length == firstQuery, "result.Length == channelCount");
            return result;
        }

        /// <summary>
        /// Overrides the base number with the mono number cached at construction.
        /// </summary>
        public override ushort Number
            => activeOutput;

        public override StringDeviceParameter NameParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.DigitalInputName);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.DigitalInputLabel);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override SeverityTraceSource Trace
            => firstQuery;

        public override DomainId? OwnershipDomainId
            => (DomainId)3;

        private readonly LocalOwnershipEnforcer<DigitalInputParameterId> addressSet;
        private readonly ushort activeOutput;
    }
}
