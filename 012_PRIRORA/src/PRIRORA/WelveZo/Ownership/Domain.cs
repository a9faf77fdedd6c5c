/*
 * Describes a domain as an id, an optional index and a tier, with equality, hashing and text built
 * over all three fields. Build checks the index against whether the id's enum entry is marked
 * indexed and returns null on a mismatch, while the constructors accept any combination.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo.Ownership
{
	[VersionOneFeature]
	public sealed class Domain : IEquatable<Domain>
	{
		#region Data members
		public readonly DomainId Id;
		public const uint NoIndex = 0;
		public readonly uint Index;
		public readonly uint Tier;
		#endregion

		#region Constructor(s), factory methods
		public Domain(DomainId id, uint tier)
		{
			Id = id;
			Index = NoIndex;
			Tier = tier;
		}

		public Domain(DomainId id, uint index, uint tier)
		{
			Id = id;
			Index = index;
			Tier = tier;
		}

		/// <summary>
		/// An indexed id with index 0 gives null, a non-indexed id with index 3 gives null, and an
		/// indexed id with index 3 gets a Domain.
		/// </summary>
		public static Domain Build(DomainId id, uint index, uint tier)
		{
			if (id.IsIndexed())
			{
				if (index == NoIndex)
				{
					return null;
				}

				return new Domain(id, index, tier);
			}
			else
			{
				if (index != NoIndex)
				{
					return null;
				}

				return new Domain(id, tier);
			}
		}
		#endregion

		#region Attributes
		public bool IsIndexed => Index != NoIndex;
		#endregion

		#region IEquatable
		public bool Equals(Domain other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(other, this))
			{
				return true;
			}

			return Id == other.Id
				   && Index == other.Index
				   && Tier == other.Tier;
		}

		#endregion

		#region Comparable
		public override bool Equals(object obj) => Equals(obj as Domain);
		public override int GetHashCode() => ((int)Id * 397 ^ (int)Index) * 397 ^ (int)Tier;
		public override string ToString()
		{
			// Index 2 and tier 1 give the id, then ".2 tier 1"; index 0 leaves out the ".2" part.
			var stringBuilder = new StringBuilder().Append(Id);
			if (Index != NoIndex)
			{
				stringBuilder.Append(".").Append(Index);
			}

			stringBuilder.Append(" tier ").Append(Tier);
			return stringBuilder.ToString();
		}
		#endregion
	}
}
