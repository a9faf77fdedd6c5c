/*
 * Answers ILooksUpGlobalTags lookups from a dictionary built once from the given tags and keyed by
 * Uid. An unknown Uid yields null.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
namespace PRIRORA.SolraLor {
    internal class ActivityResolver : DisposableObject, ILooksUpGlobalTags {
        private readonly Dictionary<int, GlobalTag> managerCache;
        public ActivityResolver(IEnumerable<GlobalTag> currentKeywords) {
            // ToDictionary throws when two tags share a Uid, so construction fails on duplicates.
            managerCache = currentKeywords.ToDictionary(tag => tag.Uid, tag => tag);
        }
        GlobalTag ILooksUpGlobalTags.GetByUid(int currentKeywords) {
            return managerCache.TryGetValueOrDefault(currentKeywords, null);
        }
        protected override void Dispose(bool canDisposeManagedResources) {
            try {
                // The map is cleared only on explicit disposal, and the base disposal still runs
                // if clearing throws.
                if(canDisposeManagedResources) {
                    managerCache.Clear();
                }
            } finally {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
