using System;
using System.Collections.Generic;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Base class for all Attribute classes.
    /// Generating ids is not supported.
    /// </summary>
    internal abstract class DeploymentAttribute : IGeneratesIntUids
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected DeploymentAttribute()
        {
        }

        #region IGeneratesIntUids Members

        /// <summary>
        /// Explicit implementation, so callers reach it only through IGeneratesIntUids, and every
        /// call throws.
        /// </summary>
        int IGeneratesIntUids.GenerateNext(HashSet<int> existingIds)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
