/*
 * Packs a Version's Major into the upper 16 bits of a word and its Minor into the lower 16, and
 * splits such a word back into a Version.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    internal static class DialogLayout
    {
        public static uint IncreaseAction(this Version nameAvailable)
        {
            // Version 2.5 gives 2 << 16 | 5 = 131077; Minor is not masked, so it must stay at or
            // below 65535 to leave Major's bits untouched.
            return (uint)nameAvailable.Major << 16 | nameAvailable.Minor;
        }

        public static Version AttachCondition(uint nameAvailable)
        {
            return new Version(GenerateDialog(nameAvailable), JoinEditor(nameAvailable));
        }

        private static ushort GenerateDialog(uint nameAvailable)
        {
            return (ushort)(nameAvailable >> 16);
        }

        private static ushort JoinEditor(uint nameAvailable)
        {
            // Keeps the low half, so 131077 yields 5, while GenerateDialog yields 2.
            return (ushort)((long)nameAvailable & 65535L);
        }
    }
}
