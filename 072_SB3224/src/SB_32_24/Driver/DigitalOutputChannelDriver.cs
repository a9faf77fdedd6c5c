using System;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    /// <summary>
    ///     Instances of this class are used to represent and control output channel drivers of device SB_32_24.
    /// </summary>
    internal sealed class DigitalOutputChannelDriver : AudioOutputChannel<DigitalOutputParameterId>
    {
        #region Fields

        private readonly ushort channelNumber;

        #endregion

        #region Construction

        /// <summary>
        ///     Initializes a new instance of the <see cref="DigitalOutputChannelDriver" /> class.
        /// </summary>
        /// <param name="domainsProvider">
        ///     The domain helper.
        /// </param>
        private DigitalOutputChannelDriver(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            // Cached once from the first net component, so Number is fixed for the driver's
            // lifetime.
            channelNumber = AesAudioHelpers.GetMonoChannelNumber(NetIO, NetComponents.First());
        }

        #endregion

        /// <summary>
        /// Shared by all output channel driver instances, so trace settings are per type, not per
        /// channel.
        /// </summary>
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("SB_32_24.Driver.DigitalOutputChannelDriver");

        public static DigitalOutputChannelDriver[] Create(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // count / 2 providers, one per pair. Each yields the pair's two drivers in order, so
            // the array runs pair by pair. For example, count 24 gives indexes 1 to 12 and 24
            // drivers.
            var returnValue = Enumerable.Range(1, count / 2)
                                        .SelectMany(index =>
                                        {
                                            // Same construction as the input drivers, except that
                                            // outputs use the BSTI I/O style.
                                            var provider = new AesAudioChannelDomainsProvider(slot, (uint)index, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.AoIp_3_HalfSRate_BSTI, 1);
                                            return AesAudioHelpers.NumbersInPair
                                                                  .Select(channel => { return new DigitalOutputChannelDriver(provider.GetDomainsProvider(channel)); });
                                        })
                                        .ToArray();
            // An odd count drops its final channel through integer division and trips this
            // assertion. A count of zero yields an empty array and passes.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, driver => driver != null), "returnValue.All(!null)");
            return returnValue;
        }

        #region Properties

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
                var parameter = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Name);
                // A missing Name parameter is treated as an assertion failure, not returned as
                // null.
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
                var parameter = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Label);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        ///     Gets an object that shows the severity level filters and listeners for this channel.
        /// </summary>
        public override SeverityTraceSource Trace => traceSource;

        #endregion
    }
}
