/*
 * Registers a stereo, overload-latching metering profile for the network domain with 8192 slots,
 * and keeps the values cache returned by that registration.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace TempestDante.Metering
{
    internal sealed class MeteringRegistration
    {
        /// <summary>
        /// These constants repeat the values given to the profile below.
        /// </summary>
        public const MeterDomain Domain = MeterDomain.Network;

        public const short ProfileId = 1;

        public const int SlotCount = 8192;

        public MeterValuesCache ValuesCache
        {
            get
            {
                return valuesCache;
            }
        }

        private static readonly MeteringProfile profile = new MeteringProfile(MeterDomain.Network, 1, 8192)
        {
            SignalFormat = SignalFormat.Stereo,
            LatchOverloads = true
        };

        private readonly MeterValuesCache valuesCache;

        internal MeteringRegistration()
        {
            // Each new instance registers the same static profile again.
            valuesCache = MeterSlots.RegisterMetering(profile);
        }
    }
}
