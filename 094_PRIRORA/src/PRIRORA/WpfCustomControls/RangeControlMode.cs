namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     How a range control shows its value between Minimum and Maximum
    /// </summary>
    public enum RangeControlMode
    {
        /// <summary> Grows from Minimum towards Maximum </summary>
        MinToMax,

        /// <summary> Grows from Maximum towards Minimum </summary>
        MaxToMin,

        /// <summary> Grows from the centre towards either end </summary>
        Nulled,

        /// <summary> Spreads out from the centre </summary>
        NulledSpread,

        /// <summary> Spreads out from the centre by the distance of the value from the middle </summary>
        NulledSpreadAbsolute
    }
}
