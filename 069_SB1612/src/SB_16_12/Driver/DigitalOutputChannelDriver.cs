/*
 * Represents one mono digital output channel of a slot, and channels are always created in pairs
 * through CreateChannels. One domains provider is made per pair as a destination, and each channel
 * takes its own sub-provider from it. The constructor derives the channel number once from the net
 * IO index and the first net component index and caches it in valuesHeader, which Number returns.
 * The name and label come from the channel's BrandLabel and TailLabel parameters.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.TempestDante.IODevice;
using AesAudioHelpers = PRIRORA.TalbeVik.IO.AesAudioHelpers;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
    /// <summary>
    /// SB_16_12 digital output channel driver.
    /// </summary>
    internal sealed class DigitalOutputChannelDriver :
        AudioOutputChannel<DigitalOutputParameterId>
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.DigitalOutputChannelDriver");

        private readonly ushort valuesHeader;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalOutputChannelDriver"/> class.
        /// </summary>
        /// <param name="domainsProvider">Container providing net domains for this channel.</param>
        private DigitalOutputChannelDriver(IProvidesChannelDomains domainsProvider)
            : base(domainsProvider)
        {
            // Computed once here and cached. First() throws InvalidOperationException if
            // NetComponents is empty.
            this.valuesHeader = AesAudioHelpers.GetMonoChannelNumber(this.NetIO.Index, this.NetComponents.First().Index);
        }

        /// <summary>
        /// Creates the digital output channels of a slot, two per channel pair.
        /// </summary>
        /// <param name="slot">Slot holding the channels.</param>
        /// <param name="count">Number of channels to create.</param>
        /// <returns>The created channels.</returns>
        public static DigitalOutputChannelDriver[] CreateChannels(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Integer division gives the pair count. With two numbers in a pair, count 8 gives
            // pairs 1 to 4 and 8 channels. Count 7 gives 3 pairs and 6 channels, which fails the
            // length assert. Count 0 gives an empty array.
            var returnValue = Enumerable.Range(1, count / 2)
                .SelectMany(pairNumber =>
                {
                    // Both channels of a pair share this provider and differ only by the number
                    // passed to GetDomainsProvider.
                    var domainsProvider = new AesAudioChannelDomainsProvider(slot, (uint)pairNumber, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Destination, 1u);
                    return AesAudioHelpers.NumbersInPair.Select(numberInPair => new DigitalOutputChannelDriver(domainsProvider.GetDomainsProvider(numberInPair)));
                })
                .ToArray();
            // Checks that the pairs produced exactly the requested number of channels, which holds
            // only for an even count.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "returnValue.All(!null)");
            return returnValue;
        }

        #region IBitOrderedChannel implementation

        /// <inheritdoc />
        public override ushort Number
        {
            get { return this.valuesHeader; }
        }

        #endregion
        #region INameable implementation

        /// <inheritdoc />
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The channel name is read from BrandLabel, and the assert requires that parameter
                // to exist.
                var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.BrandLabel);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        #endregion
        #region ITitable implementation

        /// <inheritdoc />
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                // The label is read from TailLabel, a parameter separate from the one used for the
                // name.
                var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.TailLabel);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        #endregion

        /// <inheritdoc />
        public override SeverityTraceSource Trace
        {
            get { return DigitalOutputChannelDriver.trace; }
        }
    }
}
