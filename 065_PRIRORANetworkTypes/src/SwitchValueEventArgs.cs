using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Carries one switch event; equality and hash both follow that event. The shared instances
    /// (On, Off, Press...) carry the default surface id.
    /// </summary>
    [ProtoContract, DataContract]
    public class SwitchValueEventArgs : ValueEventArgs
    {
        public static readonly SwitchValueEventArgs NotSet = new SwitchValueEventArgs(SwitchEventType.NotSet);
        public static readonly SwitchValueEventArgs PrePress = new SwitchValueEventArgs(SwitchEventType.PrePress);
        public static readonly SwitchValueEventArgs Press = new SwitchValueEventArgs(SwitchEventType.Press);
        public static readonly SwitchValueEventArgs Release = new SwitchValueEventArgs(SwitchEventType.Release);
        public static readonly SwitchValueEventArgs On = new SwitchValueEventArgs(SwitchEventType.On);
        public static readonly SwitchValueEventArgs Off = new SwitchValueEventArgs(SwitchEventType.Off);

        [ProtoMember(1), DataMember]
        private readonly SwitchEventType m_switchValue;

        public SwitchValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public SwitchValueEventArgs(SwitchEventType switchValue)
        {
            m_switchValue = switchValue;
        }

        public SwitchValueEventArgs(SwitchEventType switchValue, short surfaceId)
            : this(switchValue)
        {
            SurfaceId = surfaceId;
        }

        public SwitchEventType SwitchValue => m_switchValue;

        public override string ToString()
        {
            return base.ToString() + " " + m_switchValue;
        }

        public override string ToDisplayString()
        {
            return m_switchValue.ToString();
        }

        public bool Equals(SwitchValueEventArgs other)
        {
            if (other == null)
                return false;
            // Exact type match keeps a subclass from comparing equal to this base class.
            if (other.GetType() != GetType())
                return false;
            return m_switchValue == other.m_switchValue;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as SwitchValueEventArgs);
        }

        public override int GetHashCode()
        {
            return (int) m_switchValue;
        }
    }
}
