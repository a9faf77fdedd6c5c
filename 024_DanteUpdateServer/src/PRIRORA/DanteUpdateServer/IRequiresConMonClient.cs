using PRIRORA.DanteDotNet.ConMon;

namespace PRIRORA.DanteUpdateServer
{
    /// <summary>
    /// Interface used by dll stubs to obtain a client object once available.
    /// </summary>
    public interface IRequiresConMonClient
    {
        /// <summary>
        /// May be called only once a client exists.
        /// </summary>
        void SetConMonClient(Client client);
    }
}
