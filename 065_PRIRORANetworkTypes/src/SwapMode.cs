namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The swap mode
    /// </summary>
    public enum SwapMode
    {
        /// <summary>
        /// Tile is zero and so is the default swap mode.
        /// </summary>
        Tile = 0,
        Bank,
    }
}
