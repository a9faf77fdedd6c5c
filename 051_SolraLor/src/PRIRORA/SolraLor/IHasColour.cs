namespace PRIRORA.SolraLor
{
    using NetworkTypes;

    /// <summary>
    /// Has a colour.
    /// </summary>
    public interface IHasColour
    {
        /// <summary>
        /// Gets the colour of the LED.
        /// </summary>
        LedColourType Colour { get; }
    }
}
