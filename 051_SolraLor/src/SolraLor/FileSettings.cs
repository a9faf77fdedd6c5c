using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;


    /// <summary>
    /// A fixed source of global tags.
    /// </summary>
    internal class FileSettings : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        public FileSettings(IEnumerable<GlobalTag> tags)
        {
            // Duplicate UIDs in the input throw from ToDictionary during construction.
            tagsByUid = tags.ToDictionary(tag => tag.Uid, tag => tag);
        }

        /// <summary>
        /// Returns the tag with the given UID, or null if there is none.
        /// </summary>
        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            return this.tagsByUid.TryGetValueOrDefault(uid);
        }


        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // The map is emptied only on an explicit dispose, so lookups after dispose
                    // return null rather than throwing.
                    this.tagsByUid.Clear();
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
