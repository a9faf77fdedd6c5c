namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Prepares a bus feed control.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class BusFeedPrepareEventArgs : PrepareEventArgs
    {
        public BusFeedPrepareEventArgs()
        {
        }
    }
}
