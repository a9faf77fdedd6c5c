/*
 * Classifies a hardware platform as embedded: the two Tempest values return true and every other
 * value returns false.
 */
namespace PRIRORA.TalbeVik
{
    public static class HardwarePlatformExtensions
    {
        public static bool IsEmbedded(this HardwarePlatform hardwarePlatform)
        {
            switch (hardwarePlatform)
            {
                case HardwarePlatform.TempestConsole:
                case HardwarePlatform.TempestMeterBridge:
                    return true;
                default:
                    return false;
            }
        }
    }
}
