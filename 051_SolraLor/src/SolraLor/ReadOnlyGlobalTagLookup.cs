using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// A readonly lookup data structure that provides access to tags by looking them up by their UId.
    /// </summary>
    internal class ReadOnlyGlobalTagLookup : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        public ReadOnlyGlobalTagLookup(IEnumerable<GlobalTag> tags)
        {
            // Duplicate uids in the input make ToDictionary throw ArgumentException, so the input
            // must hold unique uids.
            this.tagsByUid = tags.ToDictionary((GlobalTag tag) => tag.Uid, (GlobalTag tag) => tag);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            // An unknown uid returns null. The dictionary is never changed after construction,
            // which is why no lock is taken.
            GlobalTag result = this.tagsByUid.TryGetValueOrDefault(uid, null);

            return result;
        }

        /// <summary>
        /// Clears the lookup
        /// </summary>
        /// <param name="canDisposeManagedResources"></param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Only the lookup's own dictionary is cleared; the tag objects it held are
                    // left as they are.
                    this.tagsByUid.Clear();
                }
            }
            finally
            {
                // The base dispose runs even if clearing throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
