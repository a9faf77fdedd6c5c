namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    ///   A prepare event args for assigners whose value updates may be delayed in becoming effective in the desk.
    ///   For instance, a rotary pot. interrogated only when the knob is in a "quiescent state", but
    ///   requiring prepared partial assignment to anticipate human interaction.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class DelayedValueRealPrepareEventArgs : RealPrepareEventArgs
    {
        public DelayedValueRealPrepareEventArgs()
        {
        }

        #region Access functions

        /// <summary>
        /// Protobuf tag 1 is scoped to this type's own contract. Renumbering it breaks wire
        /// compatibility with peers.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int LikelyValueDelayMs { get; set; }

        #endregion
    }
}
