/*
 * Wraps a fixed set of global tags in a dictionary keyed by Uid, answering lookups by Uid with
 * null for unknown Uids.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace SolraLor {
    internal class GlobalTagLookup : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        public GlobalTagLookup(IEnumerable<GlobalTag> tags) {
            // Throws if two tags share a Uid, since ToDictionary needs unique keys.
            tagsByUid = tags.ToDictionary(m=>m.Uid, m=>m);
        }

        /// <inheritdoc />
        GlobalTag ILooksUpGlobalTags.GetByUid(int uid) {
            return tagsByUid.TryGetValueOrDefault(uid, null);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try {
                if (canDisposeManagedResources) {
                    // Only managed disposal clears the dictionary; the base Dispose runs in every
                    // case through finally.
                    tagsByUid.Clear();
                }
            }
            finally {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
