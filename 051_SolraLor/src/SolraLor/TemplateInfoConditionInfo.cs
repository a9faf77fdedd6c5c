/*
 * Abstract base for domain sources that report sub-domains; subclasses supply the arrangement,
 * Get, Resolve and Lookup.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace SolraLor
{
    internal abstract class TemplateInfoConditionInfo : IHasSubDomains, IGetsDomains
    {
        public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }

        public abstract Domain Get(Address address);

        public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle = default);

        public abstract DomainName Lookup(Address address, List<string> fields);

        protected TemplateInfoConditionInfo()
        {
        }

        public IEnumerable<Domain> SubDomains
        {
            // The getter only yields break, so SubDomains is always empty here.
            get { yield break; }
        }
    }
}
