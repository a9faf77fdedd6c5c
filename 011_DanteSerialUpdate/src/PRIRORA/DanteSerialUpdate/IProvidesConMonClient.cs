using System;
using PRIRORA.DanteDotNet.ConMon;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// Provides abilities relating to discovery of remote serial port capable devices.
    /// </summary>
    public interface IProvidesConMonClient
    {
        /// <summary>
        /// Current ConMon client or <c>null</c>.
        /// </summary>
        Client ConMonClient { get; }

        /// <summary>
        /// Fired when the result of <see cref="ConMonClient"/> changes.
        /// </summary>
        event EventHandler ClientChanged;
    }
}
