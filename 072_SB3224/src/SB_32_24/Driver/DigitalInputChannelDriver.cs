/*
 * Models each digital input as a mono channel taken from one member of an AES pair. Build walks
 * the AES indices, creates one domains provider per index and one driver per entry of
 * NumbersInPair, then flattens the results into a single array. Each driver works out its mono
 * channel number once, from its NetIO index and the index of its first net component, and reports
 * that value as Number. A local ownership enforcer provides the IOwnable context in the digital
 * input channel domain.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Device.Engine;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.TalbeVik.IO;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Digital input channel driver.
    /// </summary>
    internal sealed class DigitalInputChannelDriver : 
        AudioInputChannel<DigitalInputParameterId>,
        ITransmittedChannel,
        IOwnable
    {
        /// <summary>
        /// Computed once in the constructor and returned by the Number override.
        /// </summary>
        private readonly ushort _monoChannelNumber;
        private readonly LocalOwnershipEnforcer<DigitalInputParameterId> _ownershipHandler;
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_32_24.Driver.DigitalInputChannelDriver");
        private DigitalInputChannelDriver(IProvidesChannelDomains parameters)
            : base(parameters)
        {
            // Relies on NetIO and NetComponents, which come from the domains given to the base
            // constructor.
            _monoChannelNumber = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
            // Built after the base has set up the parameters, and kept for the IOwnable context.
            _ownershipHandler = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }

        /// <inheritdoc/>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                // Explicit interface member, reachable only through IOwnable.
                return _ownershipHandler.OwnershipContext;
            }
        }

        /// <summary>
        /// Builds an array of input channels to represent all Digital Input channels.
        /// </summary>
        /// <param name="slot">The slot in which the device is registered.</param>
        /// <param name="count">The number of inputs.</param>
        /// <returns>The digital input channels.</returns>
        public static DigitalInputChannelDriver[] Build(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // For a single AES index, this creates one provider and yields one driver for each
            // pair number taken from that shared provider.
            Func<int, IEnumerable<DigitalInputChannelDriver>> aesFilter = aesIndex =>
            {
                var aesProvider = new AesAudioChannelDomainsProvider(slot, (uint)aesIndex, IoStyle.Input, 1u);
                return AesAudioHelpers.NumbersInPair.Select(pairNumber =>
                    new DigitalInputChannelDriver(aesProvider.GetDomainsProvider(pairNumber)));
            };

            // count / 2 uses integer division to get the number of AES indices. If NumbersInPair
            // holds two numbers, count 8 gives indices 1 to 4 and 8 drivers, while an odd count
            // such as 7 gives 6 and fails the length assert. The query is lazy, so the drivers are
            // only created when ToArray runs.
            var returnValue =
                Enumerable
                    .Range(1, count / 2)
                    .SelectMany(aesFilter)
                    .ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(returnValue.All(channel => channel != null), "returnValue.All(!null)");
            return returnValue;
        }

        public override ushort Number
        {
            // Replaces the base number with the cached mono channel number.
            get { return _monoChannelNumber; }
        }

        /// <summary>
        /// Gets the name parameter.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // Both string accessors look up by id and assert that the lookup succeeded.
                var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Label);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return TraceSource;
            }
        }

        /// <summary>
        /// Ownership of digital inputs is held in the digital input channel domain.
        /// </summary>
        public override DomainId? OwnershipDomainId
        {
            get
            {
                return DomainId.DigitalInputChannel;
            }
        }
    }
}
