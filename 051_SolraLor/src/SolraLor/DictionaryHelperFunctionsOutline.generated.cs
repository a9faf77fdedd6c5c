/*
 * Wraps a fixed set of global tags in a dictionary keyed by Uid, so a tag can be looked up by its
 * Uid, and empties that dictionary when disposed.
 */
namespace SolraLor
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.UtilsLib;

    internal class GlobalTagLookup : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        public GlobalTagLookup(IEnumerable<GlobalTag> tags)
        {
            // ToDictionary throws ArgumentException if two tags share a Uid, so every tag passed
            // in must have a distinct Uid.
            tagsByUid = tags.ToDictionary(j => j.Uid, j => j);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            // Passes null as the fallback value for a Uid that has no entry.
            return DictionaryHelperFunctions.TryGetValueOrDefault(tagsByUid, uid, null);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    tagsByUid.Clear();
                }
            }
            finally
            {
                // Runs in finally so base cleanup still happens if clearing throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
