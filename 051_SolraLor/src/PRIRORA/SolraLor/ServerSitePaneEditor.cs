/*
 * Indexes a set of global tags by Uid once, at construction, and answers ILooksUpGlobalTags
 * lookups from that dictionary, emptying it on managed disposal.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// A Global Tag Database lightweight wrapper to simplify the lookup of Global Tags by UID.
    /// </summary>
    internal class ServerSitePaneEditor : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> outputList;

        public ServerSitePaneEditor(IEnumerable<GlobalTag> tags)
        {
            // ToDictionary throws ArgumentException if two tags share a Uid, so the input must
            // have unique Uids; tags added to the source later are not seen.
            outputList = tags.ToDictionary(tag => tag.Uid, tag => tag);
        }

        #region ILookupTags implementation
        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            // Null is passed as the default for a uid that is not in the dictionary.
            return outputList.TryGetValueOrDefault(uid, null);
        }
        #endregion ILookupTags implementation
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    outputList.Clear();
                }
            }
            finally
            {
                // The base Dispose runs in finally, so it still runs if clearing throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
