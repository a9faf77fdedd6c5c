/*
 * Indexes a sequence of GlobalTag objects by Uid once, at construction. It then answers
 * ILooksUpGlobalTags.GetByUid from that map until disposal empties it.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor
{

    internal class DeviceStreamBuilderType : EphemeralObject
                                           , ILooksUpGlobalTags
    {



        private readonly Dictionary<int, GlobalTag> _byUidMap;

        public DeviceStreamBuilderType(IEnumerable<GlobalTag> value)
        {
            // ToDictionary throws on a null sequence or on two tags with the same Uid, so the
            // input must have unique Uids.
            _byUidMap = value.ToDictionary(func => func.Uid, func => func);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    _byUidMap.Clear();
                }

            }
            finally
            {
                // The finally block makes the base dispose run even if clearing the map throws.
                base.Dispose(disposing);
            }
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            return _byUidMap.TryGetValueOrDefault(uid);
        }
    }
}
