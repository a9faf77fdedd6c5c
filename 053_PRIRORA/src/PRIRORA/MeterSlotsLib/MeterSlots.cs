/*
 * Keeps one MeterValuesCache per meter domain and sends each meter lookup to the cache of its
 * entry's domain. RegisterMetering must run for a domain before any lookup on it, because the
 * dictionary indexer throws KeyNotFoundException for an unknown key. GetRawPeakOverloadValue is
 * the one lookup that catches exceptions: it writes the domain to the console and returns null
 * instead.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using Console = System.Console;

namespace PRIRORA.MeterSlotsLib
{
    public static class MeterSlots
    {
        private static readonly Dictionary<MeterDomain, MeterValuesCache> _cache =
            new Dictionary<MeterDomain, MeterValuesCache>();

        /// <summary>
        /// Defines an overall meter set.
        /// </summary>
        public static MeterValuesCache RegisterMetering(MeteringProfile meteringProfile)
        {
            // Each domain registers once; a second profile with the same DomainId throws rather
            // than replacing the existing cache.
            if (_cache.ContainsKey(meteringProfile.DomainId))
            {
                throw new ArgumentException("Specified metering clashes with a registration that has already occurred.");
            }

            var cache = new MeterValuesCache(meteringProfile);
            _cache[meteringProfile.DomainId] = cache;
            return cache;
        }

        public static SignalFormat GetSignalFormat(MeterEntry meterEntry)
        {
            return _cache[(meterEntry.DomainId)].MeteringProfile.SignalFormat;
        }

        public static double GetRawMeterValue(MeterEntry meterEntry)
        {
            return _cache[(meterEntry.DomainId)].GetRawMeterValue(meterEntry);
        }

        /// <summary>
        /// Resolve a meter value by zero-indexed entry number in the default meter domain.
        /// </summary>
        public static double GetRawMeterValueByIndex(int index, int meterType)
        {
            // Looks in whichever domain default(MeterDomain) gives, and builds the entry from the
            // type cast to short plus the index.
            return _cache[default(MeterDomain)].GetRawMeterValue(new MeterEntry((short)meterType, index));
        }

        public static double[] GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            return _cache[meterEntry.DomainId].GetRawAndPeakMeterValue(meterEntry);
        }

        public static MeterValuesCache.MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            try
            {
                // Any exception here, from the dictionary or from the cache call, ends in the
                // console message and a null result.
                return _cache[meterEntry.DomainId].GetRawPeakOverloadValue(meterEntry);
            }
            catch
            {
                Console.WriteLine("MeterSlots.GetRawPeakOverloadValue could not find key {0}", meterEntry.DomainId);
                return null;
            }
        }

        public static bool GetMeterOverload(MeterEntry meterEntry)
        {
            return _cache[meterEntry.DomainId].GetMeterOverload(meterEntry);
        }
    }
}
