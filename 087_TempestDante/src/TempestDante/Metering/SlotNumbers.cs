/*
 * A slot number is valid when it is nonzero and not above 0x1FFF; the search for free numbers
 * starts at 1.
 */
namespace TempestDante.Metering
{
    internal static class SlotNumbers
    {
        public const int MinSlotNumber = default;
        public const int MaxSlotNumber = 0x1FFF;

        public static int InitialSlotNumber() => 1;

        public static bool IsValidSlotNumber(this int slotNumber)
            => slotNumber != MinSlotNumber && !(slotNumber > MaxSlotNumber);
    }
}
