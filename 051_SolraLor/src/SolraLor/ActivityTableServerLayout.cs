/*
 * Keeps a lookup of GlobalTag objects keyed by Uid, built once from the constructor's sequence and
 * queried through the ILooksUpGlobalTags interface. When ConnectProject receives true, the lookup
 * is emptied before the base class runs.
 */
using System.Collections.Generic;
using System.Linq;
using Utils;
using PRIRORA.SolraLor.Tagging;
#pragma warning disable CS0649, CS1591
namespace SolraLor
{
    internal class ActivityTableServerLayout : StubInfoServerLayout, ILooksUpGlobalTags
    {
        readonly Dictionary<int, GlobalTag> syncObjectTokenAndsyncObjectCache;

        public ActivityTableServerLayout(IEnumerable<GlobalTag> nextPropStore)
        {
            // ToDictionary throws ArgumentException if two tags share a Uid, so duplicate Uids
            // make construction fail.
            syncObjectTokenAndsyncObjectCache = nextPropStore.ToDictionary(x => x.Uid, x => x);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int nextPropStore)
        {
            return CommandSiteServerLayout.EnablePane<int, GlobalTag>(syncObjectTokenAndsyncObjectCache, nextPropStore, null);
        }

        protected override void ConnectProject(bool nextPropStore)
        {
            try
            {
                // The finally block runs the base ConnectProject even if clearing throws.
                if (nextPropStore) syncObjectTokenAndsyncObjectCache.Clear();
            }
            finally
            {
                base.ConnectProject(nextPropStore);
            }
        }
    }
}
