/*
 * Climbs from an address through its nesters to the highest ancestor the domain getter still
 * lacks, stopping under the first known parent or at the host level.
 */
namespace PRIRORA.SolraLor.Domains
{
    public static class GetsDomainsExtensions
    {
        public static Address GetClosestUnknownAncestor(this IGetsDomains domainsGetter, Address address)
        {
            if (domainsGetter.Get(address) != null)
            {
                // FullyMasked tells the caller there is no unknown ancestor to add.
                return Address.FullyMasked; // we already have this address
            }

            var ancestor = address;
            while (!ancestor.IsHostID)
            {
                var parent = ancestor.CreateNester();
                if (domainsGetter.Get(parent) != null)
                {
                    break;
                }

                ancestor = parent;
            }

            return ancestor;
        }
    }
}
