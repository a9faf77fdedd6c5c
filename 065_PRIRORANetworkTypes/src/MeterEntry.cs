using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names one meter: the meter domain that serves it, the meter type within that domain and
    /// the meter's number (slot) within that type. Two entries naming the same meter are equal.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class MeterEntry
    {
        /// <summary>
        /// Empty constructor for de-serialisation.
        /// </summary>
        public MeterEntry()
        {
        }

        /// <summary>
        /// A meter in the default (<see cref="MeterDomain.Dsp"/>) domain.
        /// </summary>
        public MeterEntry(short meterType, int meterNum)
            : this(default(MeterDomain), meterType, meterNum)
        {
        }

        public MeterEntry(MeterDomain domainId, short meterType, int meterNum)
        {
            DomainId = domainId;
            MeterType = meterType;
            MeterNum = meterNum;
        }

        [ProtoMember(1)]
        [DataMember]
        public MeterDomain DomainId { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public short MeterType { get; private set; }

        [ProtoMember(3)]
        [DataMember]
        public int MeterNum { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is MeterEntry other
                   && DomainId == other.DomainId
                   && MeterType == other.MeterType
                   && MeterNum == other.MeterNum;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (int) DomainId;
                result = (result * 397) ^ MeterType;
                result = (result * 397) ^ MeterNum;
                return result;
            }
        }

        public override string ToString()
        {
            return DomainId + ":" + MeterType + "/" + MeterNum;
        }
    }
}
