/*
 * Wraps a fixed set of global tags in a uid-keyed dictionary that is built once at construction,
 * and answers uid lookups through ILooksUpGlobalTags. Disposing clears the dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Owns and indexes a collection to GlobalTags
    /// </summary>
    class CommandSerializerEditorSerializer : DisposableObject, ILooksUpGlobalTags
    {
        readonly Dictionary<int, GlobalTag> tagsByUid;


        public CommandSerializerEditorSerializer(IEnumerable<GlobalTag> parentUri) {
            // ToDictionary throws ArgumentException if two tags share a Uid, so the input must
            // have unique uids.
            tagsByUid = parentUri.ToDictionary(tag => tag.Uid, tag => tag);
        } 

        GlobalTag ILooksUpGlobalTags.GetByUid(int parentUri) {
            return tagsByUid.TryGetValueOrDefault(parentUri);
        }

        protected override void Dispose(bool canDisposeManagedResources) {
            try {
                if (canDisposeManagedResources) {
                    tagsByUid.Clear();
                }
            } finally {
                base.Dispose(canDisposeManagedResources);
            }
        }

    }
}
