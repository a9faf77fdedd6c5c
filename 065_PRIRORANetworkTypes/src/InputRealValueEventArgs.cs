/*
 * Extends a real value with a RealValueLinkingMode, which is serialised with it and included in
 * text, equality and hashing.
 */
namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;
    using UtilsLib;

    [DataContract]
    [ProtoContract]
    public class InputRealValueEventArgs : RealValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private readonly RealValueLinkingMode m_linkingMode;

        /// <summary>
        /// The real value goes to the base class; only the linking mode is stored here.
        /// </summary>
        public InputRealValueEventArgs(double realValue, RealValueLinkingMode linkingMode)
            : base(realValue)
        {
            m_linkingMode = linkingMode;
        }

        // Serialisation constructor.
        public InputRealValueEventArgs()
        {
        }

        public RealValueLinkingMode LinkingMode => m_linkingMode;

        public override string ToString()
        {
            return base.ToString() + " (Linking: " + LinkingMode.ToDescription() + ")";
        }

        public bool Equals(InputRealValueEventArgs other)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;

            // Both the base value and the linking mode must match.
            return base.Equals(other) && LinkingMode.Equals(other.LinkingMode);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            return Equals(obj as InputRealValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Casts the mode to its integer and XORs it with the base hash.
            return (int)LinkingMode ^ base.GetHashCode();
        }
    }
}
