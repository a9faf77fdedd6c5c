/*
 * Registers a logarithmic Dante meter profile of 8192 slots on channel 1, latching overloads, and
 * keeps the value cache the meter library returns.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace TempestDante.Metering
{
    internal sealed class MeteringRegistration
    {
        public const MeterDomain Domain = MeterDomain.Dante;
        public const short Channel = 1;
        public const int SlotCount = 8192;

        public MeterValuesCache Values { get; }

        /// <summary>
        /// Static, so every instance registers this same profile.
        /// </summary>
        private static readonly MeteringProfile profile = new MeteringProfile(Domain, Channel, SlotCount)
        {
            SignalFormat = SignalFormat.Logarithmic,
            LatchOverloads = true
        };

        internal MeteringRegistration() => Values = PRIRORA.MeterSlotsLib.MeterSlots.RegisterMetering(profile);

    }
}
