/*
 * Orders domains by name with invariant-culture comparison, so sorting gives the same result on
 * any machine culture; null domains sort before every non-null domain.
 */
namespace PRIRORA.SolraLor.Comparers
{
    using System;
    using System.Collections.Generic;

    using PRIRORA.SolraLor.Domains;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Comparer class for comparing domain names.
    /// </summary>
    public class DomainNameComparer : Singleton<DomainNameComparer>, IComparer<Domain>
    {
        /// <inheritdoc/>
        public int Compare(Domain x, Domain y)
        {
            // Two nulls compare equal; a null x against a non-null y returns -1, which keeps nulls
            // first.
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }

                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // StringComparer ranks a null name below any non-null name.
            return StringComparer.InvariantCulture.Compare(x.Name, y.Name);
        }
    }
}
