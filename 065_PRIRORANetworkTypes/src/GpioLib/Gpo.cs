/*
 * One numbered output with a State, ordered and compared by Number alone. CompareTo holds the
 * ordering, and the private static Compare adds null handling. Equals and the operators all go
 * through these two, so two instances with the same Number but a different Status are equal and
 * hash alike.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [ProtoContract]
    [DataContract]
    public class Gpo: IComparable
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly int m_number;

        [DataMember]
        [ProtoMember(2)]
        private readonly State m_status;

        /// <summary>
        /// Private parameterless constructor for serializers; it leaves Number 0 and Status
        /// Unknown.
        /// </summary>
        private Gpo()
        {
        }

        public Gpo(int number, State status)
        {
            m_number = number;
            m_status = status;
        }

        public int Number
        {
            get { return m_number; }
        }

        public State Status
        {
            get { return m_status; }
        }

        public int CompareTo(object obj)
        {
            // Null sorts before any instance, so a non-null Gpo compares as greater.
            if (obj == null)
            {
                return 1;
            }

            Gpo other = obj as Gpo;
            if (other == null)
            {
                throw new ArgumentException("Argument not of type Gpio", "obj");
            }

            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            // Difference of the numbers: 3 against 5 gives -2, and only the sign tells the order.
            return Number - other.Number;
        }

        public override int GetHashCode()
        {
            // Hashes Number only, matching the CompareTo-based equality that ignores Status.
            return m_number.GetHashCode();
        }

        private static int Compare(Gpo left, Gpo right)
        {
            if (ReferenceEquals(left, right))
            {
                return 0;
            }

            // A null left sorts first; a null right reaches CompareTo, which returns 1.
            if (ReferenceEquals(left, null))
            {
                return -1;
            }

            return left.CompareTo(right);
        }

        public override bool Equals(object obj)
        {
            Gpo other = obj as Gpo;
            if (other == null)
            {
                return false;
            }

            return CompareTo(other) == 0;
        }

        public bool Equals(Gpo other)
        {
            return Compare(this, other) == 0;
        }

        public static bool operator ==(Gpo left, Gpo right)
        {
            // Static object.Equals handles a null left, so null == null is true. Otherwise
            // Equals(Gpo) runs, where a null right makes CompareTo return 1, so the result is
            // false.
            return Equals(left, null) ? Equals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Gpo left, Gpo right)
        {
            return !(left == right);
        }

        public static bool operator <(Gpo left, Gpo right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(Gpo left, Gpo right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(Gpo left, Gpo right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(Gpo left, Gpo right)
        {
            return Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            // Formats as [number:state], e.g. [3:On].
            return "[" + m_number + ":" + m_status + "]";
        }

        public enum State
        {
            Unknown,
            On,
            Off,
            PulseOn,
            PulseOff
        }
    }
}
