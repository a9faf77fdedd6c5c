/*
 * Describes one entry of a path assignment menu. It holds a display name and a context text, which
 * can both be changed, plus a fixed regularity, regular number and index. Identity uses only the
 * three fixed numeric values, so Equals and GetHashCode agree, and the text can change while an
 * item sits in a hash set. Two items that differ only in their text count as equal.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    public class PathAssignmentMenuItem : IEquatable<PathAssignmentMenuItem>
    {
        [DataMember]
        private string m_displayName = "";

        [DataMember]
        private readonly AssignerRegularity m_regularity;

        [DataMember]
        private readonly int m_regular;

        [DataMember]
        private readonly int m_index;

        [DataMember]
        private string m_contextDisplay = "";

        public PathAssignmentMenuItem(string displayName, AssignerRegularity regularity, int regular, int index,
            string contextDisplay = "")
        {
            m_displayName = displayName;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            m_contextDisplay = contextDisplay;
        }

        public string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        public int Regular
        {
            get { return m_regular; }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Index
        {
            get { return m_index; }
        }

        public string ContextDisplay
        {
            get { return m_contextDisplay; }
            set { m_contextDisplay = value; }
        }

        public override bool Equals(object obj)
        {
            // The as-cast turns a non-matching type into null, which the typed overload reports as
            // false, and it lets a derived instance compare equal.
            return Equals(obj as PathAssignmentMenuItem);
        }

        public bool Equals(PathAssignmentMenuItem other)
        {
            // If parameter is null return false.
            if (other == null)
            {
                return false;
            }

            // Return true if the fields match:

            if ((object)other == this)
                return true;

            // DisplayName and ContextDisplay are left out on purpose, so that equality matches the
            // hash code, which ignores them too.
            return (other.Regularity == Regularity) && (other.Regular == Regular) && (other.Index == Index);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from the constant 397 instead of a name hash. For example,
                // (int)regularity 1 gives 397 ^ 1 = 396, and regular 0 then gives 396 * 397 =
                // 157212.
                int hashCode = 397 ^ (int)m_regularity;
                hashCode = (hashCode * 397) ^ m_regular;
                hashCode = (hashCode * 397) ^ m_index;
                return hashCode;
            }
        }

        public override string ToString()
        {
            StringBuilder deviceName = new StringBuilder("");

            // The output starts with a double-quote character and a space, followed by Regularity,
            // Regular and Index separated by spaces. With regular 3 and index 7, the text ends in
            // "3 7".
            deviceName.Append("\" ").
            Append(Regularity).Append(" ").Append(Regular).Append(" ").
            Append(Index);

            return deviceName.ToString();
        }

    }
}
