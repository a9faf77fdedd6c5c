using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Answers ILooksUpGlobalTags lookups from a dictionary built once from the given tags and
    /// keyed by Uid; ToDictionary throws ArgumentException if two tags share a Uid.
    /// </summary>
    internal class ControlSetActivityService : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        public ControlSetActivityService(IEnumerable<GlobalTag> globalTags)
        {
            this.tagsByUid = globalTags.ToDictionary(tag => tag.Uid, tag => tag);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(Int32 uid)
        {
            // Passes null as the fallback for a Uid that is not in the dictionary.
            return tagsByUid.TryGetValueOrDefault(uid, null);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // After clearing, every lookup takes the same path as an unknown Uid.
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
