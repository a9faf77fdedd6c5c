/*
 * Data-contract event args holding a slot index, a SoftKeyFunctionMenuItem and a ReapplyFunctions
 * flag. The constructor sets all three, and each stays settable and serialized afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    using NetworkTypes.MiscAssignerArgs;

    [DataContract]
    public class SoftKeyReplaceFunctionEventArgs : ValueEventArgs
    {
        public SoftKeyReplaceFunctionEventArgs(int index, SoftKeyFunctionMenuItem item, bool reapply)
        {
            Index = index;
            Item = item;
            ReapplyFunctions = reapply;
        }

        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public SoftKeyFunctionMenuItem Item { get; set; }
        [DataMember]
        public bool ReapplyFunctions { get; set; }
    }
}
