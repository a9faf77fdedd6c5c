/*
 * Holds one numbered input or output and whether it is set. Every comparison and equality check
 * here goes through CompareTo, which looks only at Number, and GetHashCode also hashes only
 * Number. As a result, two Gpio objects with the same number and different states are equal.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
	/// <summary>
	/// Class that defines the state of a Generic Purpose Input or Output.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class Gpio : IComparable
	{
		/// <summary>
		/// Specifies the state of the GPIO
		/// </summary>
		public enum State
		{
			/// <summary>
			/// Open is GPIO is not set
			/// </summary>
			NotSet,

			/// <summary>
			/// Closed if GPIO is set
			/// </summary>
			Set,

			/// <summary>
			/// Unknown if GPIO is unknown.
			/// </summary>
			Unknown,
		}

		[ProtoMember(1)]
		[DataMember]
		private readonly int m_number;

		[DataMember]
		[ProtoMember(2)]
		private readonly State m_status;

		public Gpio(int number, State status)
		{
			m_number = number;
			m_status = status;
		}

		/// <summary>
		/// Leaves the number at 0 and the state at NotSet, the enum's first member, rather than
		/// Unknown.
		/// </summary>
		public Gpio()
		{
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

			var otherGpio = obj as Gpio;

			if (otherGpio == null)
			{
				throw new ArgumentException("Argument not of type Gpio", "obj");
			}

			if (ReferenceEquals(this, otherGpio))
			{
				return 0;
			}

			// Subtraction gives the sign of the order: number 2 against 7 returns -5.
			return Number - otherGpio.Number;
		}

		public override int GetHashCode()
		{
			var hash = m_number.GetHashCode();

			return hash;
		}

		/// <summary>
		/// A null left sorts before anything non-null, and two nulls are equal; a null right
		/// reaches CompareTo, which returns 1.
		/// </summary>
		public static int Compare(Gpio left, Gpio right)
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

		public override bool Equals(object obj)
		{
			var gpio = obj as Gpio;

			if (gpio == null)
			{
				return false;
			}

			// Equality means same number only, so [4:Set] equals [4:NotSet].
			return CompareTo(gpio) == 0;
		}

		public bool Equals(Gpio other)
		{
			return Compare(this, other) == 0;
		}

		/// <summary>
		/// Left is checked for null first so that Equals is never called on null; a null right
		/// makes Compare return 1 and so gives false.
		/// </summary>
		public static bool operator ==(Gpio left, Gpio right)
		{
			if (ReferenceEquals(left, null))
			{
				return ReferenceEquals(right, null);
			}

			return left.Equals(right);
		}

		public static bool operator !=(Gpio left, Gpio right)
		{
			return !(left == right);
		}

		public static bool operator <(Gpio left, Gpio right)
		{
			return Compare(left, right) < 0;
		}

		public static bool operator >(Gpio left, Gpio right)
		{
			return Compare(left, right) > 0;
		}

		public static bool operator <=(Gpio left, Gpio right)
		{
			return Compare(left, right) <= 0;
		}

		public static bool operator >=(Gpio left, Gpio right)
		{
			return Compare(left, right) >= 0;
		}

		public override string ToString()
		{
			return "[" + m_number + ":" + m_status + "]";
		}
	}
}
