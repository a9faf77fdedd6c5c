namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Input value sent when a surface's touch sensor is touched or released on a control: the
    /// function keeps the set of surfaces touching it.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TouchValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly TouchEventType m_touchValue;

        [DataMember]
        [ProtoMember(2)]
        private readonly short m_surfaceId;

        // Serialisation constructor.
        protected TouchValueEventArgs()
        {
        }

        public TouchValueEventArgs(TouchEventType touchValue, short surfaceId)
        {
            m_touchValue = touchValue;
            m_surfaceId = surfaceId;
        }

        public TouchEventType TouchValue => m_touchValue;

        public short SurfaceId => m_surfaceId;

        public override string ToString()
        {
            return base.ToString() + " " + m_touchValue + " surface " + m_surfaceId;
        }
    }
}
