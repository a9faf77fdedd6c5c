namespace PRIRORA.SolraLor.Parameters
{
    using System;

    /// <summary>
    /// Interface for value types that support a decibel range.
    /// </summary>
    public interface IDecibelRange
    {
        /// <summary>
        /// The lower decibel limit.
        /// </summary>
        double LowerLimitDecibels { get; }

        /// <summary>
        /// The upper decibel limit.
        /// </summary>
        double UpperLimitDecibels { get; }

        /// <summary>
        /// Raised when the <see cref="LowerLimitDecibels"/> or <see cref="UpperLimitDecibels"/> changes.
        /// </summary>
        event EventHandler RangeChanged;
    }
}
