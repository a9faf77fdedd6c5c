/*
 * Defines the driver objects for the digital input and output audio channels of the device.
 * Constructors are private, so each side's static CreateChannels factory is the only way to build
 * channels. The factory makes one domains provider per channel pair and one driver per channel
 * number in that pair. Each driver computes its mono channel number once at construction and looks
 * up its name and label parameters by id. Only the input driver takes part in ownership, through a
 * local enforcer.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

#endregion Using Directives

namespace SB_32_24.Driver
{
    /// <summary>
    /// Besides the base channel behaviour, the input driver reports itself as a transmitted channel
    /// and as ownable, and it routes ownership queries to the enforcer built in its constructor.
    /// </summary>
    internal sealed class DigitalInputChannelDriver : AudioInputChannel<DigitalInputParameterId>, ITransmittedChannel, IOwnable
    {
        #region Fields
        private readonly ushort number;
        private readonly LocalOwnershipEnforcer<DigitalInputParameterId> ownershipEnforcer;
        #endregion Fields

        #region Constructors
        #region Public

        /// <summary>
        /// NetIO and NetComponents are read right after the base constructor runs, so the base
        /// constructor must already have set them from the domains provider. First() throws if
        /// there is no net component.
        /// </summary>
        private DigitalInputChannelDriver(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            this.number = PRIRORA.TalbeVik.IO.AesAudioHelpers.GetMonoChannelNumber(this.NetIO.Index, this.NetComponents.First().Index);

            this.ownershipEnforcer = this.BuildLocalOwnershipEnforcer();

            this.RefreshName();
        }

        #endregion Public

        #endregion Constructors

        #region Static properties and fields
        #region Private

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.DigitalInputChannelDriver");

        #endregion Private

        #endregion Static properties and fields

        #region Properties
        #region IOwnable members

        IOwnershipContext IOwnable.OwnershipContext => this.ownershipEnforcer.OwnershipContext;

        #endregion IOwnable members
        #region Public

        public static DigitalInputChannelDriver[] CreateChannels(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Pairs are numbered from 1, and count / 2 rounds down, so a count of 8 gives pairs 1
            // to 4. Both channels of a pair share one domains provider, and each channel gets its
            // own per-channel provider from GetDomainsProvider.
            var returnValue = Enumerable.Range(1, count / 2)
                .SelectMany(pairNumber =>
                {
                    // Source style is used for these transmitted channels, while the output
                    // factory passes Destination here instead.
                    var domainsProvider = new AesAudioChannelDomainsProvider(slot, (uint)pairNumber, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source, 1u);

                    return PRIRORA.TalbeVik.IO.AesAudioHelpers.NumbersInPair
                        .Select(channelNumber => new DigitalInputChannelDriver(domainsProvider.GetDomainsProvider(channelNumber)));
                })
                .ToArray();

            // The result must hold exactly count channels, so count has to equal the number of
            // pairs times the number of entries in NumbersInPair. If each pair yields two
            // channels, an odd count loses its last channel in count / 2 and trips this assertion.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "returnValue.All(!null)");

            return returnValue;
        }

        /// <summary>
        /// Returns the number cached in the constructor and does not recompute it.
        /// </summary>
        public override ushort Number => this.number;

        public override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter returnValue = this.GetDeviceParameter<StringDeviceParameter>(
                    DigitalInputParameterId.Name);

                // The Name parameter is expected to exist on every digital input channel; if it is
                // missing, the assertion reports it.
                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter returnValue = this.GetDeviceParameter<StringDeviceParameter>(
                    DigitalInputParameterId.Label);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        public override SeverityTraceSource Trace => trace;

        /// <summary>
        /// Places input channels in their own ownership domain; the output driver does not override
        /// this.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.DigitalInputChannel;

        #endregion Public
        #endregion Properties
    }

    /// <summary>
    /// The output driver mirrors the input driver but has no ownership enforcer and does not
    /// refresh its name at construction.
    /// </summary>
    internal sealed class DigitalOutputChannelDriver : AudioOutputChannel<DigitalOutputParameterId>
    {
        #region Fields
        private readonly ushort number;
        #endregion Fields

        #region Constructors
        #region Public

        private DigitalOutputChannelDriver(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            this.number = PRIRORA.TalbeVik.IO.AesAudioHelpers.GetMonoChannelNumber(this.NetIO.Index, this.NetComponents.First().Index);
        }

        #endregion Public

        #endregion Constructors

        #region Static properties and fields
        #region Private

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.DigitalOutputChannelDriver");

        #endregion Private

        #endregion Static properties and fields

        #region Properties
        #region Public

        public static DigitalOutputChannelDriver[] CreateChannels(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            DigitalOutputChannelDriver[] returnValue = Enumerable.Range(1, count / 2)
                .SelectMany(pairNumber =>
                {
                    // Destination style is used for the output side; the pairing and count rules
                    // are the same as in the input factory.
                    var domainsProvider = new AesAudioChannelDomainsProvider(slot, (uint)pairNumber, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Destination, 1u);

                    return PRIRORA.TalbeVik.IO.AesAudioHelpers.NumbersInPair
                        .Select(channelNumber => new DigitalOutputChannelDriver(domainsProvider.GetDomainsProvider(channelNumber)));
                })
                .ToArray();

            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "returnValue.All(!null)");

            return returnValue;
        }

        public override ushort Number => this.number;

        public override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter returnValue = this.GetDeviceParameter<StringDeviceParameter>(
                    DigitalOutputParameterId.Name);

                // The Name parameter is expected on every digital output channel; if it is
                // missing, the assertion reports it.
                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter returnValue = this.GetDeviceParameter<StringDeviceParameter>(
                    DigitalOutputParameterId.Label);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        public override SeverityTraceSource Trace => trace;

        #endregion Public
        #endregion Properties
    }
}
