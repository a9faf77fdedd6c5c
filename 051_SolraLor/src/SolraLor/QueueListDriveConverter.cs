/*
 * Provides a fixed by-uid lookup over the global tags captured at construction; later changes to
 * the source are not seen.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal class QueueListDriveConverter : DisposableObject, ILooksUpGlobalTags
    {
        #region Construction

        public QueueListDriveConverter(IEnumerable<GlobalTag> tags)
        {
            // ToDictionary throws ArgumentException if two tags share a Uid, so the source tags
            // must have unique uids.
            m_uidToTag = tags.ToDictionary(tag => tag.Uid, tag => tag);
        }

        #endregion

        #region ILooksUpGlobalTags Members

        GlobalTag ILooksUpGlobalTags.GetByUid(int globalTagUid)
        {
            // Reachable only through the ILooksUpGlobalTags interface. An unknown uid, or any uid
            // after disposal has cleared the map, falls back to null.
            return m_uidToTag.TryGetValueOrDefault(globalTagUid, null);
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Owned managed resources.
                    m_uidToTag.Clear();
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion

        #region Fields

        private readonly Dictionary<int, GlobalTag> m_uidToTag;

        #endregion
    }
}
