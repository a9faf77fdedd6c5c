using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib {
    /// <summary>
    /// This class provides a repository of constants
    /// </summary>
    public static class EnumToSwitchConstants {
        /// <summary>
        /// A <c>LedON</c> event
        /// </summary>
        public static readonly LedValueEventArgs OnLedValueEventArgs = new LedValueEventArgs(LedStatus.LedON, LedColourType.None, LedColourType.None);
        /// <summary>
        /// A <c>LedOFF</c> event
        /// </summary>
        public static readonly LedValueEventArgs OffLedValueEventArgs = new LedValueEventArgs(LedStatus.LedOFF, LedColourType.None, LedColourType.None);
    }
}
