/*
 * Wraps a fixed set of global tags in a dictionary keyed by Uid, answers Uid lookups through
 * ILooksUpGlobalTags, and empties the dictionary when disposed.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;
using PRIRORA.SolraLor.Tagging;


namespace SolraLor
{
    internal class ActionTokenConditionInfo : EphemeralObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> dataMapAndoutputDisposed;

        public ActionTokenConditionInfo(IEnumerable<GlobalTag> activeManager)
        {
            // ToDictionary throws if two tags share a Uid or the sequence is null.
            dataMapAndoutputDisposed = activeManager.ToDictionary(tag => tag.Uid, tag => tag);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int activeManager)
        {
            return (dataMapAndoutputDisposed.TryGetValueOrDefault(activeManager));
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The map is cleared only on explicit disposal, and the finally block still runs
                // base disposal if clearing throws.
                if (disposing)
                {
                    dataMapAndoutputDisposed.Clear();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
