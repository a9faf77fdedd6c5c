/*
 * Data-contract ValueEventArgs subtype that adds no members of its own.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    public class TileTestModeValueEventArgs : ValueEventArgs
    {
        public TileTestModeValueEventArgs()
        {
        }
    }
}
