using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    ///     Looks up <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" />s by their UIDs in a fixed set of global tags.
    /// </summary>
    /// <seealso cref="T:PRIRORA.SolraLor.Tagging.IHasGlobalTags" />
    /// <seealso cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" />
    internal class DialogResolverPluginEventArgs : DisposableObject, ILooksUpGlobalTags
    {
        /// <summary>The tags indexed by their UIDs.</summary>
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        /// <summary>
        ///     Initializes a new instance with the specified global tags.
        /// </summary>
        public DialogResolverPluginEventArgs(IEnumerable<GlobalTag> tags)
        {
            // Duplicate UIDs throw ArgumentException; the set is fixed after construction.
            tagsByUid = tags.ToDictionary(tag => tag.Uid, tag => tag);
        } // constructor

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            // Returns null for an unknown UID.
            return tagsByUid.TryGetValueOrDefault(uid);
        }

        /// <summary>Perform all tasks required to release the objects resources.</summary>
        /// <param name="canDisposeManagedResources">Indicates whether managed resources can be released</param>
        /// <devdoc>
        ///     <para>
        ///         All <see cref="T:PRIRORA.UtilsLib.DisposableObject" />s use the double-dispose pattern (see
        ///         http://msdn.microsoft.com/library/b1yfkh5e.aspx) and this method performs this object's specific
        ///         tasks.
        ///     </para>
        /// </devdoc>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // The dictionary is cleared only on explicit disposal, not from a finalizer.
                if (canDisposeManagedResources)
                {
                    tagsByUid.Clear();
                }
            }
            finally
            {
                // In finally so the base disposal runs even if clearing throws.
                base.Dispose(canDisposeManagedResources);
            } // try-finally
        } // Dispose ()
    } // class DialogResolverPluginEventArgs
} // namespace SolraLor
