/*
 * Limits something to an explicit set of addresses. The shared Any instance holds no set and
 * accepts every address.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor
{
    [ DataContract ]
    public class AddressingScope
    {
        public static readonly AddressingScope Any = new AddressingScope();

        [ DataMember ]
        private HashSet<Address> m_hashSetOfAddresses;

        private AddressingScope() { }

        /// <summary>
        /// The HashSet drops duplicate addresses and compares all five fields through
        /// Address.Equals.
        /// </summary>
        private AddressingScope( Address [ ] addresses )
        {
            m_hashSetOfAddresses = new HashSet<Address>( addresses );
        }

        /// <summary>
        /// Null or empty input returns the shared Any rather than an empty scope, so an empty list
        /// never means that no address matches.
        /// </summary>
        public static AddressingScope Build( Address [ ] addresses )
        {
            return addresses == null
                   || addresses.Length == 0 ?
                       AddressingScope.Any :
                       new AddressingScope( addresses );
        }

        /// <summary>
        /// Builds a new array on each read, or returns null for Any.
        /// </summary>
        public Address []Addresses => m_hashSetOfAddresses?.ToArray();

        /// <summary>
        /// Matches exact addresses only, so an address nested under a listed one is out of scope.
        /// </summary>
        public bool AddressIsInScope( IAddressed addressee )
        {
            if ( m_hashSetOfAddresses == null )
                return true;

            var address = addressee.Address;
            return m_hashSetOfAddresses.Contains( address );
        }

        /// <summary>
        /// Returns null for Any instead of a copy.
        /// </summary>
        public AddressingScope DeepClone()
        {
            if ( Addresses == null )
                return null;

            var addresses = new Address[ Addresses.Length ];
            for ( int ix = 0; ix < addresses.Length; ++ix )
                addresses[ ix ] = Addresses[ ix ];

            return new AddressingScope( addresses );
        }
    }
}
