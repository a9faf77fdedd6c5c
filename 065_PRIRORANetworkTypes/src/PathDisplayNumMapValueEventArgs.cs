using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract, DataContract]
	public class PathDisplayNumMapValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Represents a mapping from xt output indices to displayed/captioned/hex numbers.
		/// Note that this is indexed by position in the array, which corresponds to the xt out-number.
		/// Note also, the out-numbers are numbers from 0 to the number-of-xt-outputs minus one
		/// </summary>
		[DataMember, ProtoMember(1)]
		private List<int> m_displayNumbers;

		#region Constructors

		/// <summary>
		/// Constructs a new mapping event from a list of display numbers.
		/// </summary>
		public PathDisplayNumMapValueEventArgs(List<int> displayNumbers)
		{
			// A null list is asserted against here; the copy below would throw on null anyway.
			PriroraAssert.Assert(displayNumbers != null);
			// The list is copied so the caller cannot change the map afterwards.
			m_displayNumbers = new List<int>(displayNumbers);
		}

		// For ProtoBuf intantiation
		public PathDisplayNumMapValueEventArgs()
		{
			m_displayNumbers = new List<int>();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Callers get a read-only view, so the map can only be replaced through construction or
		/// Clone.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<int> DisplayNumMap => m_displayNumbers.AsReadOnly();

		#endregion Properties

		#region Methods

		public static bool MapContainsDuplicates(IList<int> displayNumbers)
		{
			// -1 entries are ignored, so several unmapped outputs are not counted as duplicates;
			// for example 3, -1, -1, 5 has none, while 3, 5, 3 does.
			return displayNumbers.Count(curNum => curNum != -1) != displayNumbers.Where(curNum => curNum != -1).Distinct().Count();
		}

		public override object Clone()
		{
			var clonedEvent = (PathDisplayNumMapValueEventArgs)base.Clone();
			// The base clone would share the list, so a fresh copy is made to keep the clone
			// independent.
			clonedEvent.m_displayNumbers = new List<int>(m_displayNumbers);
			return clonedEvent;
		}

		public override string ToString()
		{
			var strRepresentation = new StringBuilder(base.ToString());
			foreach (var curDestNum in m_displayNumbers)
			{
				strRepresentation.Append(" ").Append(curDestNum);
			}
			return strRepresentation.ToString();
		}

		public bool Equals(PathDisplayNumMapValueEventArgs other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(other, this))
			{
				return true;
			}

			if (other.GetType() != GetType()) return false;

			// Maps are equal only when they hold the same numbers in the same positions.
			return m_displayNumbers.SequenceEqual(other.m_displayNumbers);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as PathDisplayNumMapValueEventArgs);
		}

		public override int GetHashCode()
		{
			var hashCode = 0;
			foreach (var curDisplayNum in m_displayNumbers)
			{
				unchecked
				{
					// Each step multiplies by 17 and adds the next number, so order matters; for
					// example 1, 2 gives 19 and 2, 1 gives 35, and an empty map gives 0.
					hashCode *= 17;
					hashCode += curDisplayNum.GetHashCode();
				}
			}
			return hashCode;
		}

		#endregion Methods
	}
}
