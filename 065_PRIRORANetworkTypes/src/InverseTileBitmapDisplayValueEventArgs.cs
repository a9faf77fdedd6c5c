namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// True when a tile shows its bitmap inverted. Carried under tag 100 of
    /// <see cref="BoolValueEventArgs"/>.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class InverseTileBitmapDisplayValueEventArgs : BoolValueEventArgs
    {
        // Serialisation constructor.
        protected InverseTileBitmapDisplayValueEventArgs()
        {
        }

        public InverseTileBitmapDisplayValueEventArgs(bool inverse)
            : base(inverse)
        {
        }
    }
}
