using PRIRORA.TempestDante.Metering;

namespace TempestDante.Metering
{
    /// <summary>
    /// The meter slot number.
    /// </summary>
    internal static class MeterSlotNumbers
    {
        /// <summary>
        /// Unused slot number.
        /// </summary>
        public const int Unused = 0;

        /// <summary>
        /// Maximum supported slot number.
        /// </summary>
        public const int Max = 8191;

        /// <summary>
        /// Return default slot number, which is the first non-zero number.
        /// </summary>
        public static int Default()
        {
            return 1;
        }

        /// <summary>
        /// Return if meter slot number is valid.
        /// </summary>
        /// <param name="meterSlot">
        /// Slot number to test.
        /// </param>
        public static bool IsValid(this int meterSlot)
        {
            // Slot 0 means unused. Negative numbers also pass this check, since only 0 and values
            // above Max are rejected.
            return meterSlot != 0 && meterSlot <= Max;
        }
    }
}
