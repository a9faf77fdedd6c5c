/*
 * Keeps a fixed lookup of global tags keyed by Uid, built once from the constructor's sequence,
 * and answers Uid lookups through the explicit interface method; disposing clears the lookup.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal class CommandInterpreter : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> tags;

        public CommandInterpreter(IEnumerable<GlobalTag> tags)
        {
            // ToDictionary throws on a duplicate Uid, so every Uid in the input must be unique.
            this.tags = tags.ToDictionary(t => t.Uid, t => t);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            return tags.TryGetValueOrDefault(uid, null);
        }

        protected override void Dispose(bool disposingManagedResources)
        {
            try
            {
                if (disposingManagedResources)
                {
                    tags.Clear();
                }
            }
            finally
            {
                base.Dispose(disposingManagedResources);
            }
        }
    }
}
