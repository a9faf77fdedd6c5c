/*
 * Extends Address with lookups into the domain registries: whether the address's host is online,
 * and which signals the address's domain carries.
 */
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor
{
    public static class AddressExtensions
    {
        /// <summary>
        /// Reduces the address to its host level before the lookup. Returns false when the result
        /// is not a Domain or is not Online.
        /// </summary>
        public static bool IsHostOnline( this Address addressOfDomain ) =>
            CoreComponentsImporter.DomainsManager.GetDomain( new Address( addressOfDomain.HostID ) ) is Domain domain
                && domain.NetStatus == NetworkStatus.Online;

        /// <summary>
        /// Returns Signals.None when the domain found does not carry signals, and also when the
        /// lookup returns null.
        /// </summary>
        public static Signals SignalOfAddress(this Address address) =>
            NetManager.Instance.Domains.GetDomain(address) is ICarriesSignals carrier ?
                                                                               carrier.CarriedSignals :
                                                                               Signals.None;
    }


}
