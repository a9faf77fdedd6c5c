/*
 * Adds nothing to PrepareEventArgs; only the distinct type is carried when serialised.
 */
namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class DeltaPrepareEventArgs : PrepareEventArgs
    {
        public DeltaPrepareEventArgs()
        {
        }
    }
}
