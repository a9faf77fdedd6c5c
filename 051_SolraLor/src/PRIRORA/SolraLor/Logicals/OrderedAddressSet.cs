/*
 * Serializable record of the addresses of a group of domains keyed by index. It also holds the IO
 * style, carried signals and summing count derived from those domains at construction.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor.Logicals
{
    [DataContract]
    [KnownType(typeof(FormatId))]
    [KnownType(typeof(Address))]
    public class OrderedAddressSet : ISumsSignals, ICarriesSignals
    {
        [DataMember(Name = "AddressesByIndex")]
        private readonly Dictionary<ushort, Address> m_addressesByIndex;

        public OrderedAddressSet(Dictionary<ushort, Domain> domainsByIndex)
        {
            // Only each domain's address is kept, and the domain objects themselves are not
            // retained.
            m_addressesByIndex = domainsByIndex.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Address);

            var domains = domainsByIndex.Values;
            IoStyle = domains.ExtractCommonIoStyle();
            CarriedSignals = domains.Cast<ICarriesSignals>().ExtractCommonSignals();
            SummingCount = domains.Cast<ISumsSignals>().ExtractSummingCount();
        }

        public Dictionary<ushort, Address> AddressesByIndex
        {
            // Returns a copy, so callers cannot alter the set's own map.
            get { return new Dictionary<ushort, Address>(m_addressesByIndex); }
        }

        [DataMember]
        public PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle IoStyle { get; private set; }

        [DataMember]
        public Signals CarriedSignals { get; private set; }

        [DataMember]
        public uint SummingCount { get; private set; }

        /// <summary>
        /// The only publicly settable member, assigned after construction. The device registry
        /// passes it to the labeller as the format fingerprint.
        /// </summary>
        [DataMember]
        public FormatId FormatId { get; set; }
    }
}
