/*
 * Data-contract event args pairing a slot index with a new name; both are serialized and can still
 * be set after construction.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    public class SoftKeyRenameFunctionSlotEventArgs : ValueEventArgs
    {
        public SoftKeyRenameFunctionSlotEventArgs(int index, string newName)
        {
            Index = index;
            Name = newName;
        }

        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Name { get; set; }
    }
}
