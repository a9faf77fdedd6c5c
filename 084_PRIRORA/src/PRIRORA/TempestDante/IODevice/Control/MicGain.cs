using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// The range adjustment a mic gain's GainAdjustmentHandler calls.
    /// </summary>
    public static class MicGain
    {
        /// <summary>
        /// Moves the mic gain range by the accumulated range shift. The range's nominal bounds are
        /// the ones its range attribute built; the accumulator has already left the switched
        /// (pad) shift out while auto-pad or buddy gain is on.
        /// </summary>
        public static void ConfigureMicGainRange(DecibelRange range, bool autoPadEnabled, float rangeShift)
        {
            // A gain built without a range attribute has no range to move.
            if (range != null)
                range.CumulativeShift = rangeShift;
        }
    }
}
