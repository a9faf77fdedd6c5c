/*
 * Base for domain getters whose name resolution does nothing: Resolve returns Address.FullyMasked
 * and Lookup returns DomainName.Blank whatever the arguments, leaving only Get to subclasses.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{
    internal abstract class FormListGroupAttribute : IGetsDomains
    {
        public abstract Domain Get(Address address);

        protected FormListGroupAttribute()
        {
        }

        public Address Resolve(DomainName domainName, IoStyle ioStyle)
        {
            return Address.FullyMasked;
        }

        public DomainName Lookup(Address address, List<string> fields)
        {
            return DomainName.Blank;
        }
    }
}
