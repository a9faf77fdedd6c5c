using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Carries device classifications to the displays: one for the device at an index, or the
    /// set a host supports.
    /// </summary>
    [ProtoContract, DataContract]
    public class ClassificationsValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private Classification[] m_classifications;

        public ClassificationsValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public ClassificationsValueEventArgs(params Classification[] classifications)
        {
            m_classifications = classifications;
        }

        public ClassificationsValueEventArgs(IEnumerable<Classification> classifications)
        {
            m_classifications = classifications?.ToArray();
        }

        public Classification[] Classifications => m_classifications ?? (m_classifications = new Classification[0]);

        public override string ToString() => base.ToString() + " [" + string.Join(", ", (object[])Classifications) + "]";

        public override string ToDisplayString() => string.Join(", ", (object[])Classifications);
    }
}
