using PRIRORA.DanteDotNet.ConMon;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Callback for when a page can be unregistered.
    /// </summary>
    internal interface IconInfo
    {
        /// <summary>
        /// Requests that the connection monitor page be released.
        /// </summary>
        /// <param name="page">The <see cref="Client"/> to release.</param>
        void UnregisterPage(Client page);
    }
}
