/*
 * Represents one digital (AES) output channel of a slot. PublishImage builds all output channels
 * of the slot in pairs, using the output IO style. Each channel takes its mono number from its
 * first network component, and its name and label are parameters looked up by
 * DigitalOutputParameterId.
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
    internal sealed class ServerContext : AudioOutputChannel<DigitalOutputParameterId>
    {
        private readonly ushort _number;

        private ServerContext(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            // First() throws InvalidOperationException if the domains provider supplied no network
            // components; the number is then fixed for the channel's lifetime.
            _number = AesAudioHelpers.GetMonoChannelNumber(NetIO, NetComponents.First());
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.DigitalOutputChannelDriver");

        public static ServerContext[] PublishImage(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Pair indexes run from 1 to count / 2 with integer division, so an odd count such as
            // 5 yields pairs 1 and 2. The length assertion below holds only when those pairs times
            // the entries of NumbersInPair equal count.
            var returnValue = Enumerable.Range(1,count / 2).SelectMany(
                i => AesAudioHelpers.NumbersInPair.Select(
                    n => new ServerContext(new AesAudioChannelDomainsProvider(slot, (UInt32)i, RoutingAssignerArgs.IoStyle.Output, 1).GetDomainsProvider(n)))).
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
                // The getter fetches the parameter on every access and asserts that it is present,
                // with no caching.
                var param = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.NameParameter);
                PriroraAssert.Assert(param != null);
                return param;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var param = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.LabelParameter);
                PriroraAssert.Assert(param != null);
                return param;
            }
        }

        #endregion

        #region TraceParameters

        public override SeverityTraceSource Trace => TraceSource;

        #endregion
    }
}
