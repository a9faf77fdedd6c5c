/*
 * An immutable key pairing a MemoryBlockId with an index, with value equality so it can key
 * dictionaries such as the file-name maps read from Config.xml.
 */
using System;

namespace PRIRORA.SerialUpdate
{
    public sealed class IndexedMemoryBlockId : IEquatable<IndexedMemoryBlockId>
    {
        public readonly MemoryBlockId MemoryBlockId;
        public readonly ushort Index;

        public IndexedMemoryBlockId(MemoryBlockId memoryBlockId, ushort index = 0)
        {
            MemoryBlockId = memoryBlockId;
            Index = index;
        }

        public bool Equals(IndexedMemoryBlockId other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return MemoryBlockId == other.MemoryBlockId && Index == other.Index;
        }

        public override int GetHashCode()
        {
            // Equal keys always produce equal hashes, since both fields feed the value.
            return (int) MemoryBlockId*397 ^ Index.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // An object of another type becomes null through the as cast, so Equals returns false.
            return Equals(obj as IndexedMemoryBlockId);
        }
    }
}
