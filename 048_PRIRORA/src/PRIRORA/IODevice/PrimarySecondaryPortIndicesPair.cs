namespace PRIRORA.IODevice
{
    /// <summary>
    /// This structure is designed as a response to some redundancy hardware
    /// interfaces, in which primaries and secondaries for the same port might
    /// not be in logical consecutive order. Instead of a simple bool array,
    /// these pairs can be used to map a redundant port onto the hardware
    /// mask.
    /// </summary>
    public struct PrimarySecondaryPortIndicesPair
    {
        /// <summary>
        /// Index of the hardware port used as primary.
        /// </summary>
        public int PrimaryIndex
        {
            // Nothing limits the range here; the controller checks both indices against
            // NumSettableStates when it uses them.
            get;
            set;
        }

        /// <summary>
        /// Index of the hardware port used as secondary.
        /// </summary>
        public int SecondaryIndex
        {
            get;
            set;
        }
    }
}
