using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// How one meter source is placed in a multichannel format: its label, its component type and
    /// its position (X left below 0 and right above 0, Y, Z).
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class MeterSourceFormattingInfo
    {
        /// <summary>
        /// For sources that know nothing of a format: no label, a plain component at the centre.
        /// </summary>
        public static readonly MeterSourceFormattingInfo FormatUnawareFormattingInfo = new MeterSourceFormattingInfo();

        /// <summary>
        /// Empty constructor for de-serialisation.
        /// </summary>
        public MeterSourceFormattingInfo()
        {
            Label = string.Empty;
        }

        [ProtoMember(1)]
        [DataMember]
        public string Label { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public FormatComponentType ComponentType { get; private set; }

        [ProtoMember(3)]
        [DataMember]
        public float XPos { get; private set; }

        [ProtoMember(4)]
        [DataMember]
        public float YPos { get; private set; }

        [ProtoMember(5)]
        [DataMember]
        public float ZPos { get; private set; }
    }
}
