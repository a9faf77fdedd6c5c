/*
 * Declares adding a domain and removing one by address, each returning bool.
 */
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor
{
  interface ComponentHelper : IHasSubDomains, IGetsDomains
  {
    bool Add(Domain domain);
    bool Remove(Address address);
  }
}
