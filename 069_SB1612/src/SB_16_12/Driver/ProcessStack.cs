/*
 * Represents one digital (AES) input channel of a slot, and PublishImage builds the full set of
 * these channels for the slot. It walks pairs 1 to count/2 and, for each number in
 * AesAudioHelpers.NumbersInPair, creates a channel from an input-style domains provider for that
 * pair. Each channel then derives its mono number from its first network component. Ownership is
 * placed in the routing domain and answered through a local ownership enforcer built in the
 * constructor.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor.DemeterRules;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.SubscriptionChange;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Annotations;
using PRIRORA.SB_16_12.Domains;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.AudioClock;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.TempestDante.IODevice.SampleRate;
using PRIRORA.TempestDante.IODevice.SampleRate.Control;
using PRIRORA.TempestDante.IODevice.Sync;
using PRIRORA.TempestDante.IODevice.Sync.Control;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Ownership;

namespace SB_16_12.Driver
{
    internal sealed class ProcessStack : AudioInputChannel<DigitalInputParameterId>, ITransmittedChannel, IOwnable
    {
        private readonly ushort _number;
        private readonly LocalOwnershipEnforcer<DigitalInputParameterId> _addressSet;

        private ProcessStack(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            // NetComponents.First() throws InvalidOperationException when the provider supplies no
            // components.
            _number = AesAudioHelpers.GetMonoChannelNumber(NetIO, NetComponents.First());
            _addressSet = this.BuildLocalOwnershipEnforcer<DigitalInputParameterId>();

            // Called last, after _number and the ownership enforcer are assigned.
            RefreshName();
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.DigitalInputChannelDriver");

        public static ProcessStack[] PublishImage( Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Pairs are numbered from 1, and integer division drops an odd remainder, so count = 7
            // gives pairs 1 to 3. The assertion below needs pairs times the entries of
            // NumbersInPair to equal count; with count = 8 it holds only if NumbersInPair yields 2
            // numbers per pair.
            var returnValue = Enumerable.Range(1, (count) / 2).SelectMany(
                i => AesAudioHelpers.NumbersInPair.Select(
                    n => new ProcessStack(new AesAudioChannelDomainsProvider(slot, (UInt32)i, RoutingAssignerArgs.IoStyle.Input, 1).GetDomainsProvider(n)))).
                ToArray();

            PriroraAssert.Assert(returnValue.Length == (count), "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, x => x != null), "returnValue.All(!null)");

            return returnValue;
        }

        public override ushort Number => _number;

        #region StringParameters

        public override StringDeviceParameter NameParameter
        {
            get
            {
                // Each access looks the parameter up again and asserts that it exists.
                var param = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.NameParameter);
                PriroraAssert.Assert(param != null);
                return param;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var param = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.LabelParameter);
                PriroraAssert.Assert(param != null);
                return param;
            }
        }

        #endregion

        #region TraceParameters

        public override SeverityTraceSource Trace => TraceSource;

        #endregion

        #region IOwnable

        public sealed override DomainId? OwnershipDomainId => DomainId.Routing;

        /// <summary>
        /// Explicit interface implementation that hands out the context of the enforcer built in
        /// the constructor.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => _addressSet.OwnershipContext;

        #endregion
    }
}
