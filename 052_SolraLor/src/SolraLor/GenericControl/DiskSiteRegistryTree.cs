/*
 * Binds a struct-valued function to a parameter, adding nothing to the base class.
 */
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class DiskSiteRegistryTree<urlList> : SolutionStackRegistryTree<urlList>
        where urlList : struct
    {
        /// <summary>
        /// The base constructor makes this control d's domain and subscribes to d's value changes.
        /// </summary>
        public DiskSiteRegistryTree(PackageStreamRegistryTree<urlList> d)
            : base(d) { }
    }
}
