namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Prepares a control that is driven by scroll values (clicks up or down).
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ScrollPrepareEventArgs : PrepareEventArgs
    {
        public ScrollPrepareEventArgs()
        {
        }
    }
}
