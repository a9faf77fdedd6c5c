using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract, DataContract]
	public class MatrixBankValueEventArgs : ValueEventArgs
	{
		#region Constructors

		/// <summary>
		/// StartInputNum is zero-based, as described on the property.
		/// </summary>
		public MatrixBankValueEventArgs(int matrixNum, int startInputNum, int startLayerIndex)
		{
			MatrixNum = matrixNum;
			StartInputNum = startInputNum;
			StartLayerIndex = startLayerIndex;
		}

		// For google protocol buffer usage
		public MatrixBankValueEventArgs()
		{
		}

		#endregion Constructors

		#region Properties

		[DataMember, ProtoMember(1)]
		public int MatrixNum { get; private set; }

		/// <summary>
		/// The number of the input that is the beginning of the bank.
		/// This is a 0 based indexing system, NOT based in the number of the input on whatever blade the matrix may be.
		/// For example, an input number 9 would represent the 10th input on the second blade (which has 8 inputs per blade), or input
		/// index 8.
		/// So, in this case StartInputNumber would be 8.
		/// </summary>
		[DataMember, ProtoMember(2)]
		public int StartInputNum { get; private set; }

		[DataMember, ProtoMember(3)]
		public int StartLayerIndex { get; private set; }

		#endregion Properties

		#region Event Overrides

		public override bool Equals(object obj)
		{
			return Equals(obj as MatrixBankValueEventArgs);
		}

		public bool Equals(MatrixBankValueEventArgs other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// An exact type match is required, so a derived type never equals a base instance even
			// with the same fields.
			if (other.GetType() != GetType()) return false;

			return (MatrixNum == other.MatrixNum &&
					StartInputNum == other.StartInputNum &&
					StartLayerIndex == other.StartLayerIndex);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Multiplying by 397 before each XOR makes the field order count; unchecked lets
				// overflow wrap instead of throwing.
				int hashCode = MatrixNum;
				hashCode = (hashCode * 397) ^ StartInputNum;
				hashCode = (hashCode * 397) ^ StartLayerIndex;
				return hashCode;
			}
		}
		#endregion Event Overrides
	}
}
