/*
 * Declares a contract that combines sub-domain and domain access with adding a Domain and removing
 * an entry by Address, each returning a bool.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal interface XmlFileTreeBuilderType : IHasSubDomains
                                              , IGetsDomains
    {
        bool Add(Domain domain);

        bool Remove(Address address);
    }
}
