namespace PRIRORA.SolraLor
{
    using System;

    /// <summary>
    /// Represents enabled status of a <see cref="Device"/>. Do not confuse with <see cref="IHasActivityState"/>, which represents activity status.
    /// </summary>
    public interface IHasEnabledState
    {
        /// <summary>
        /// <see langword="true"/> if <see cref="Device"/> is enabled; otherwise <see langword="false"/>.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Raised when <see cref="IsEnabled"/> changes.
        /// </summary>
        event EventHandler IsEnabledChanged;
    }
}
