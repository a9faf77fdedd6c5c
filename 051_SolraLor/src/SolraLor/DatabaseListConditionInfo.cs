/*
 * Abstract domain getter whose subclasses supply Get; Resolve always returns Address.FullyMasked
 * and Lookup always returns DomainName.Blank, whatever the arguments.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace SolraLor
{
    internal abstract class DatabaseListConditionInfo : IGetsDomains
    {
        public abstract Domain Get(Address address);

        protected DatabaseListConditionInfo()
        {
        }

        public Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle)
        {
            return Address.FullyMasked;
        }

        public DomainName Lookup(Address address, List<string> fields)
        {
            return DomainName.Blank;
        }
    }
}
