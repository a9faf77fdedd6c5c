/*
 * Enumerates hardware and software platforms; Unset is zero in both, so it is the default value.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public enum HardwarePlatform
    {
        Unset = 0,
        TempestConsole=1,
        TempestMeterBridge=2,
        PC=3
    }

    public enum SoftwarePlatform
    {
        Unset = 0,
        Windows=1,
        WindowsEmbedded=2,
        MacOS=3,
    }
}
