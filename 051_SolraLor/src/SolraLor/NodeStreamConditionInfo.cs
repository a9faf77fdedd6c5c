/*
 * Adds domains and removes them by address, alongside two inherited domain interfaces.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	internal interface NodeStreamConditionInfo : IHasSubDomains, IGetsDomains
	{
		bool Add(Domain domain);
		bool Remove(Address address);
	}
}
