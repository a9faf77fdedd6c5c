/*
 * Data-contract event args that add no data beyond what ValueEventArgs defines.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    public class SoftKeyClearAllFunctionSlotsValueEventArgs: ValueEventArgs
    {
        public SoftKeyClearAllFunctionSlotsValueEventArgs()
        {
        }
    }
}
