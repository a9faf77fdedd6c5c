/*
 * Identifies one matrix input as a serializable value event, using an assigner regularity, a
 * device number on it and an input number. The default constructor starts from NotSet, 0 and 0.
 * Equality needs the same concrete type and all three values, and the display text pads the input
 * number to three digits.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract, DataContract]
	public class MatrixInputValueEventArgs : ValueEventArgs
	{
		#region Constructors

		public MatrixInputValueEventArgs()
		{
			Regularity = AssignerRegularity.NotSet;
			Regular = 0;
			InputNumber = 0;
		}

		public MatrixInputValueEventArgs(AssignerRegularity regularity, int regular, int inputNumber)
		{
			Regularity = regularity;
			Regular = regular;
			InputNumber = inputNumber;
		}

		#endregion Constructors

		#region Properties

		[DataMember]
		public AssignerRegularity Regularity { get; private set; }

		/// <summary>
		/// The device number on the given Regularity (or 0xFFFF if unassigned)
		/// </summary>
		[DataMember, ProtoMember(1)]
		public int Regular { get; private set; }

		[DataMember, ProtoMember(2)]
		public int InputNumber { get; private set; }

		#endregion Properties

		#region Event Overrides

		public override string ToString()
		{
			return base.ToString() + " " +
				   Regularity + " " +
				   Regular + " " +
				   InputNumber;
		}

		public override string ToDisplayString()
		{
			// Example: input number 7 shows as 007, after the regularity label and the device
			// number.
			return $"{AssignerRegularityHelper.Label(Regularity)} {Regular} input {InputNumber:000}";
		}

		public bool Equals(MatrixInputValueEventArgs other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (other.GetType() != GetType()) return false;

			return (Regularity == other.Regularity &&
					Regular == other.Regular &&
					InputNumber == other.InputNumber);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MatrixInputValueEventArgs);
		}

		public override int GetHashCode()
		{
			// The enum is first turned into its integer, then XOR-ed with the other two values, so
			// equal events always hash alike.
			return (Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ InputNumber);
		}

		#endregion Event Overrides
	}
}
