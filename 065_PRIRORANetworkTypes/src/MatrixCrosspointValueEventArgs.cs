using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Value event args that represent a crosspoint action in Switcher.
	/// This is purely used as event args inside Switcher;
	/// the actual entities that are processed are instances of MatrixCrosspointValueEventArgs
	/// </summary>
	[ProtoContract, DataContract]
	public class MatrixCrosspointValueEventArgs : ValueEventArgs
	{
		#region Constructors

		/// <summary>
		/// The crosspoint connects one input of the given matrix to the output found by the
		/// regularity and regular number.
		/// </summary>
		public MatrixCrosspointValueEventArgs(int matrixNum,
											  int inputNum,
											  AssignerRegularity outputRegularity,
											  int outputRegular)
		{
			MatrixNum = matrixNum;
			InputNum = inputNum;
			OutputRegularity = outputRegularity;
			OutputRegular = outputRegular;
		}

		// For protobuf-net
		public MatrixCrosspointValueEventArgs()
		{
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// The zero-based number/ID indicating which matrix this crosspoint refers to (in a matrix bank)
		/// </summary>
		[DataMember, ProtoMember(1)]
		public int MatrixNum { get; private set; }

		/// <summary>
		/// The zero-based number/ID indicating which input is configured (or none, if input is 0xFFFF, if applicable)
		/// </summary>
		[DataMember, ProtoMember(2)]
		public int InputNum { get; private set; }

		/// <summary>
		/// The enum goes on the wire as its underlying integer value, so existing members must keep
		/// their values.
		/// </summary>
		[DataMember, ProtoMember(3)]
		public AssignerRegularity OutputRegularity { get; private set; }

		[DataMember, ProtoMember(4)]
		public int OutputRegular { get; private set; }

		#endregion Properties

		#region Event Overrides

		public override bool Equals(object obj)
		{
			return Equals(obj as MatrixCrosspointValueEventArgs);
		}

		protected bool Equals(MatrixCrosspointValueEventArgs other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(other, this))
			{
				return true;
			}

			// An exact type match is required, so subclasses never compare equal to this type.
			if (other.GetType() != GetType()) return false;

			return (MatrixNum == other.MatrixNum &&
					InputNum == other.InputNum &&
					OutputRegularity == other.OutputRegularity &&
					OutputRegular == other.OutputRegular);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Unchecked multiply-and-XOR keeps all four fields order-sensitive and lets
				// overflow wrap.
				int hashCode = MatrixNum;
				hashCode = (hashCode * 397) ^ InputNum;
				hashCode = (hashCode * 397) ^ (int)OutputRegularity;
				hashCode = (hashCode * 397) ^ OutputRegular;
				return hashCode;
			}
		}

		#endregion Event Overrides
	}
}
