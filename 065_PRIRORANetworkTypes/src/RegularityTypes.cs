/*
 * Adds regularity information to integer-list payloads, and carries the set of regularities that
 * may be chosen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, DataContract]
    public class RegularityIntListValueEventArgs : IntListValueEventArgs
    {
        /// <summary>
        /// Tag 1 does not clash with the base list's tag, because this field sits in the nested
        /// message reached through the base's ProtoInclude 100. Equals and GetHashCode are
        /// inherited, so they compare only the list and the runtime type, not this value.
        /// </summary>
        [ProtoMember(1), DataMember]
        private AssignerRegularity m_representedRegularityValue;

        public RegularityIntListValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public AssignerRegularity RepresentedRegularityValue
        {
            get { return m_representedRegularityValue; }
            set { m_representedRegularityValue = value; }
        }

        public override string ToString()
        {
            return base.ToString() + " " + m_representedRegularityValue;
        }

        /// <summary>
        /// The display text is the regularity, a colon and a space, then the base list text, as in
        /// "&lt;regularity&gt;: 3 5 ".
        /// </summary>
        public override string ToDisplayString()
        {
            return m_representedRegularityValue + ": " + base.ToDisplayString();
        }
    }

    [ProtoContract, DataContract]
    public class RegularityRegularPrepareEventArgs : PrepareEventArgs
    {
        [ProtoMember(1), DataMember]
        private AssignerRegularity[] m_validRegularities;

        public RegularityRegularPrepareEventArgs()
        {
            m_validRegularities = null;
        }

        public IEnumerable<AssignerRegularity> ValidRegularities
        {
            get { return m_validRegularities; }
            // The setter copies the sequence into a new array, so later changes to the caller's
            // collection are not seen. Null stays null, and the getter returns null until a value
            // is set.
            set { m_validRegularities = (value == null) ? null : value.ToArray(); }
        }
    }
}
