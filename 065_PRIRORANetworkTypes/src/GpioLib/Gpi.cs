/*
 * Holds one numbered input and the edge last seen on it, for both DataContract and protobuf
 * serialization. Ordering (CompareTo, Compare and the relational operators) looks only at Number.
 * Equals, == and GetHashCode use both Number and Status, so two inputs can sort as equal without
 * being equal.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
	[DataContract]
	[ProtoContract]
	public class Gpi : IComparable
	{
		/// <summary>
		/// Protobuf tags 1 and 2 identify these fields on the wire, so renumbering them changes how
		/// stored or sent data is read.
		/// </summary>
		[ProtoMember(1)]
		[DataMember]
		private readonly int m_number;

		[DataMember]
		[ProtoMember(2)]
		private readonly State m_status;

		/// <summary>
		/// Unknown is the first member and so the enum's default value, which is what a Gpi built
		/// by the private constructor holds until its fields are filled.
		/// </summary>
		public enum State
		{
			Unknown,

			RisingEdge,

			FallingEdge
		}

		private Gpi()
		{
		}

		public Gpi(int number, State status)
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
			if (obj == null)
			{
				return 1;
			}

			var otherGpi = obj as Gpi;

			if (otherGpi == null)
			{
				throw new ArgumentException("Argument not of type Gpio", "obj");
			}

			if (ReferenceEquals(this, otherGpi))
			{
				return 0;
			}

			// Subtracting the numbers gives the sign of the order: 5 against 3 returns 2, and 3
			// against 5 returns -2.
			return Number - otherGpi.Number;
		}

		public bool Equals(Gpi other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(other, this)) return true;
			if (other.GetType() != GetType()) return false;
			return m_number.Equals(other.m_number) && m_status.Equals(other.m_status);
		}

		public override int GetHashCode()
		{
			return m_status.GetHashCode() ^ m_number;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Gpi);
		}

		public static int Compare(Gpi left, Gpi right)
		{
			if (ReferenceEquals(left, right))
			{
				return 0;
			}

			if (ReferenceEquals(left, null))
			{
				return -1;
			}

			return left.CompareTo(right);
		}

		public static bool operator ==(Gpi left, Gpi right)
		{
			if (ReferenceEquals(left, null))
			{
				return ReferenceEquals(right, null);
			}

			return left.Equals(right);
		}

		public static bool operator !=(Gpi left, Gpi right)
		{
			return !(left == right);
		}

		public static bool operator <(Gpi left, Gpi right)
		{
			return Compare(left, right) < 0;
		}

		public static bool operator >(Gpi left, Gpi right)
		{
			return Compare(left, right) > 0;
		}

		public static bool operator <=(Gpi left, Gpi right)
		{
			return Compare(left, right) <= 0;
		}

		public static bool operator >=(Gpi left, Gpi right)
		{
			return Compare(left, right) >= 0;
		}

		public override string ToString()
		{
			return "[" + m_number + ":" + m_status + "]";
		}
	}
}
