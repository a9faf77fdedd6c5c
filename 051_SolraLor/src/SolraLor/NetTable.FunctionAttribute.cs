using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// <para>Class for quick look-up of GlobalTags by UId. </para>    
    /// </summary>
    /// <remarks>
    /// <para>Construct an instace of this class when an unsorted list of GlobalTag is given and you need to construct a
    /// graph structure from that.</para> 
    /// </remarks>
    internal class FunctionAttribute : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        public FunctionAttribute(IEnumerable<GlobalTag> tags)
        {
            // Duplicate UIDs in the input make ToDictionary throw an ArgumentException; unlike
            // ActionFactory, no rewrap happens.
            tagsByUid = tags.ToDictionary(static v => v.Uid, static v => v);
        }
        
        /// <summary>
        /// Explicit implementation: lookups go through ILooksUpGlobalTags, and unknown UIDs give
        /// null.
        /// </summary>
        GlobalTag ILooksUpGlobalTags.GetByUid(int uid) => tagsByUid.TryGetValueOrDefault(uid, null);

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Only the map is cleared; the tags are not disposed, since other holders may
                    // still reference them.
                    tagsByUid.Clear();
                }
            }
            finally
            {
                // The base Dispose runs even if clearing fails.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
