/*
 * Event data for a rename, carrying the old and new names; the generic form also carries the
 * value-type Id of the renamed item.
 */
using System;

namespace PRIRORA.SolraLor
{
    public class NameChangedEventArgs : EventArgs
    {
        public NameChangedEventArgs(string oldName, string newName)
        {
            NewName = newName;
            OldName = oldName;
        }

        public string OldName {get ; private set; }
        public string NewName {get ; private set; }
    }

    /// <summary>
    /// Adds the Id required by IHasId&lt;TId&gt; to the old and new names.
    /// </summary>
    public class NameChangedEventArgs<TId> : NameChangedEventArgs, IHasId<TId> where TId: struct
    {
        public NameChangedEventArgs(TId id, string oldName, string newName) : base(oldName, newName)
        {
            Id = id;
        }

        public TId Id {get; private set; }
    }
}
