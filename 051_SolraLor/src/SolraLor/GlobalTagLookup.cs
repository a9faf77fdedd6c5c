/*
 * Provides a fixed UID-to-tag lookup, built once from a sequence of tags, for code that only needs
 * ILooksUpGlobalTags. A duplicate UID or a null sequence makes the constructor throw. Disposing
 * empties the dictionary, after which every lookup returns null.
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
            tagsByUid = tags.ToDictionary(tag => tag.Uid, tag => tag);
        }

        #region Implementation of ILooksUpGlobalTags

        PRIRORA.SolraLor.Tagging.GlobalTag PRIRORA.SolraLor.Tagging.ILooksUpGlobalTags.GetByUid(int uid)
        {
            // Unknown UIDs give null rather than an exception.
            return tagsByUid.TryGetValueOrDefault(uid, null);
        }

        #endregion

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
