/*
 * Gives read-only uid lookups over a fixed set of tags that is copied into a dictionary at
 * construction. Disposing clears that dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal class ConfigTreeActivityQueue : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        public ConfigTreeActivityQueue(IEnumerable<GlobalTag> tags)
        {
            // Duplicate uids make ToDictionary throw ArgumentException.
            tagsByUid = tags.ToDictionary(tag => tag.Uid,
                tag => tag);
        }

        /// <summary>
        /// An unknown uid yields null.
        /// </summary>
        GlobalTag ILooksUpGlobalTags.GetByUid(int uid) => tagsByUid.TryGetValueOrDefault(
            uid, null);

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
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
