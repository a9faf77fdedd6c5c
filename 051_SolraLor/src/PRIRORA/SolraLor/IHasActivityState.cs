namespace PRIRORA.SolraLor
{
    using System;

    /// <summary>
    /// Provides activity state, from which you can determine whether a <see cref="Device"/> is 'online' (active) or 'offline' (inactive).
    /// </summary>
    public interface IHasActivityState
    {
        /// <summary>
        /// On/Off (enabled/disabled), a device is either 'online' (active) or 'offline' (inactive).
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Raised when <see cref="IsActive"/> changes.
        /// </summary>
        event EventHandler IsActiveChanged;
    }
}
