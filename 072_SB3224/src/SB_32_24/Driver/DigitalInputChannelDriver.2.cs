using System;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    /// <summary>
    ///     Instances of this class are used to represent and control input channel drivers of device SB_32_24.
    /// </summary>
    internal sealed class DigitalInputChannelDriver : AudioInputChannel<DigitalInputParameterId>, ITransmittedChannel, IOwnable
    {
        #region Fields

        private readonly ushort channelNumber;
        private readonly LocalOwnershipEnforcer<DigitalInputParameterId> ownershipEnforcer;

        #endregion


        /// <summary>
        ///     Initializes a new instance of the <see cref="DigitalInputChannelDriver" /> class.
        /// </summary>
        /// <param name="domainsProvider">
        ///     The domain helper.
        /// </param>
        private DigitalInputChannelDriver(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            // The channel number comes from the first net component of this channel's domains. It
            // is cached here, so later reads of Number never recompute it.
            channelNumber = AesAudioHelpers.GetMonoChannelNumber(NetIO, NetComponents.First());
            // Both readonly fields are set before RefreshName runs, so the name refresh sees a
            // fully populated instance.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            
            RefreshName();
        }


        /// <summary>
        /// A single static trace source is shared by every input channel driver, so filters set on
        /// one apply to all.
        /// </summary>
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("SB_32_24.Driver.DigitalInputChannelDriver");


        /// <summary>
        ///     Gets an object that wraps the last known ownership token for the associated resource.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => ownershipEnforcer.OwnershipContext;

        /// <summary>
        /// Builds every input channel driver for the slot. The slot must not be null, and count
        /// should be even so that whole pairs are made.
        /// </summary>
        public static DigitalInputChannelDriver[] Create(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // One provider per pair, with indexes 1 to count / 2. Each provider yields the drivers
            // for both channels of its pair, so the array is ordered pair by pair. For example,
            // count 32 gives indexes 1 to 16, and each index adds its two channels in turn, making
            // 32 drivers.
            var returnValue = Enumerable.Range(1, count / 2)
                                        .SelectMany(index =>
                                        {
                                            // Input channels use the OSF I/O style. The output
                                            // driver differs only in using BSTI.
                                            var provider = new AesAudioChannelDomainsProvider(slot, (uint)index, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.AoIp_3_HalfSRate_OSF, 1);
                                            return AesAudioHelpers.NumbersInPair
                                                                  .Select(channel => { return new DigitalInputChannelDriver(provider.GetDomainsProvider(channel)); });
                                        })
                                        .ToArray();
            // An odd count loses its last channel to integer division, so this assertion fails. A
            // count of zero gives an empty array and passes.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, driver => driver != null), "returnValue.All(!null)");
            return returnValue;
        }


        /// <summary>
        ///     Gets the physical number of the channel. For audio channels this is called the socketsub number.
        /// </summary>
        public override ushort Number => channelNumber;

        /// <summary>
        ///     Gets a reference to the string device parameter instance that represents
        ///     the channel name.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                var parameter = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Name);
                // Name is expected to always be a registered string parameter of this channel, so
                // a missing one is treated as an assertion failure rather than returned as null.
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        ///     Gets a reference to the string device parameter instance that represents
        ///     the channel label.
        /// </summary>
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var parameter = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Label);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        ///     Gets an object that shows the severity level filters and listeners for this channel.
        /// </summary>
        public override SeverityTraceSource Trace => traceSource;

        /// <summary>
        ///     Gets a value indicating whether this channel supports ownership, and if so a value indicating the id of the
        ///     ownership domain.
        /// </summary>
        /// <remarks>
        ///     In the current release returning true for this property will enable certain other APIs
        ///     that require the settings of values that are owner qualified
        /// </remarks>
        public override PRIRORA.WelveZo.Ownership.DomainId? OwnershipDomainId
            => PRIRORA.WelveZo.Ownership.DomainId.DigitalInput;
    }
}
