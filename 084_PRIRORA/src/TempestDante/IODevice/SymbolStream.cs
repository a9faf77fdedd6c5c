using PRIRORA.DanteDotNet.ConMon;

namespace TempestDante.IODevice
{
    /// <summary>
    ///     Something that can stop polling for a client.
    /// </summary>
    internal interface SymbolStream
    {
        /// <summary>
        ///     Stops polling for the specified client.
        /// </summary>
        /// <param name="client">The client to stop polling for.</param>
        void UncheckPackage(Client client);
    }
}
