/*
 * Contract for a domain set: add a domain or remove one by address, each returning a bool.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
#pragma warning disable CS0649, CS1591
namespace SolraLor
{
    internal interface DeploymentEventArgsServerLayout : IHasSubDomains, IGetsDomains
    {
        bool Add(Domain domain);
        bool Remove(Address address);
    }
}
