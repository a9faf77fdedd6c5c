using PRIRORA.DanteDotNet.ConMon;

namespace TempestDante.IODevice
{
    /// <summary>
    ///     Implemented by parts that need the ConMon client passed to them.
    /// </summary>
    internal interface IConMonClientUser
    {
        /// <summary>
        ///     Hands the part the current ConMon client (null when it goes away).
        /// </summary>
        /// <param name="client">The client to stop polling for.</param>
        void SetConMonClient(Client client);
    }
}
