/*
 * Serves global tags by uid from a dictionary built once from the constructor's tags, and empties
 * that dictionary on disposal before the base class disposes.
 */
using Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;


namespace SolraLor
{
    /// <summary>
    /// A fake implementation of <see cref="ILooksUpGlobalTags"/>. For testing purposes.
    /// </summary>
    class DockingPaneTableRegistryTree : OutlineContextStubLoader, ILooksUpGlobalTags
    {
        readonly Dictionary<int, GlobalTag> tagsByUid;

        public DockingPaneTableRegistryTree(IEnumerable<GlobalTag> tags) : base()
        {
            // ToDictionary throws ArgumentException if two tags share a Uid, so each uid must be
            // unique.
            tagsByUid = tags.ToDictionary(t => t.Uid, t => t);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            return AssemblyResolverStubLoader.ConnectWindow(tagsByUid, uid, null);
        }

        protected override void Dispose(Boolean disposing)
        {
            try
            {
                if (disposing)
                    tagsByUid.Clear();
            }

            finally
            {
                // Sitting in finally, base disposal still runs if clearing throws.
                base.Dispose(disposing);
            }
        }
    }
}
