/*
 * Tells whether a meter entry's DomainId is the DAW meter domain.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.Meters
{
    public static class MeterEntryExtensions
    {
        public static bool IsDawMeter(this MeterEntry meterEntry)
        {
            return meterEntry.DomainId == MeterDomain.Daw;
        }
    }
}
