/*
 * Declares a contract for adding domains and removing one by address.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal interface BookmarkList : IHasSubDomains, IGetsDomains
    {
        bool Add(Domain domain);

        bool Remove(Address address);
    }
}
