/*
 * Gives read-only lookup of a fixed set of global tags by their Uid, built once from the sequence
 * passed to the constructor; Dispose empties the lookup.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

#endregion

namespace SolraLor
{
    internal class AssistantLayout : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> _tagsByUid;

        public AssistantLayout(IEnumerable<GlobalTag> tags)
        {
            // ToDictionary throws ArgumentException if two tags share a Uid, so every tag passed
            // in must have a unique Uid.
            _tagsByUid = tags.ToDictionary(tag => tag.Uid, tag => tag);
        }

        #region Implementation of ILooksUpGlobalTags

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            return _tagsByUid.TryGetValueOrDefault(uid);
        }

        #endregion
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    _tagsByUid.Clear();
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
