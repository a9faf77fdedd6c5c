/*
 * Extends the two imported domain interfaces with operations to add a Domain and remove by
 * Address.
 */
namespace SolraLor
{
	using Address = PRIRORA.SolraLor.Address;
	using Domain = PRIRORA.SolraLor.Domains.Domain;

	internal interface MenuItemAttribute : PRIRORA.SolraLor.Domains.IHasSubDomains, PRIRORA.SolraLor.Domains.IGetsDomains
	{
		bool Add(Domain domain);

		bool Remove(Address address);
	}
}
