/*
 * Meets IGeneratesIntUids with a method that refuses to generate ids.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using System.Collections.Generic;

    internal abstract class StoreScope : IGeneratesIntUids
    {
        protected StoreScope()
        {
        }

        /// <summary>
        /// Explicit implementation: it always throws NotSupportedException and never reads the set
        /// passed in.
        /// </summary>
        int IGeneratesIntUids.GenerateNext(HashSet<int> captionList)
        {
            throw new System.NotSupportedException();
        }
    }
}
