/*
 * Carries a list of file system entries for display, serialized as a repeated field under tag 1.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display
{
    [ProtoContract]
    [DataContract]
    public class FileSystemEntryListValueEventArgs : ValueEventArgs
    {
        public FileSystemEntryListValueEventArgs(List<FileSystemEntry> entries)
        {
            // Keeps the caller's list itself, not a copy; null is not checked.
            Entries = entries;
        }

        public FileSystemEntryListValueEventArgs()
        {
            // Starts empty, so a default-built instance never exposes a null list.
            Entries = new List<FileSystemEntry>();
        }

        /// <summary>
        ///     Stores the entry list in our class domain.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public List<FileSystemEntry> Entries { get; private set; }
    }
}
