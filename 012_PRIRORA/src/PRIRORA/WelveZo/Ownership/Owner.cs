/*
 * Holds an owner's id, name and level in read-only fields, with None as a shared sentinel made of
 * OwnerId.None, OwnerName.None and NoLevel. Equality and hashing compare all three fields by
 * value, so any Owner built with those same values counts as None.
 */
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Ownership
{
	/// <summary>
	/// Represents an entity that owns a part of the solution.
	/// </summary>
	[VersionOneFeature]
	public sealed class Owner : System.IEquatable<Owner>
	{
		#region Private
		private readonly OwnerId                              _id;
		private readonly OwnerName                            _name;
		private readonly uint _level;
		#endregion

		#region Constructor(s)
		/// <summary>
		/// Level defaults to NoLevel (0), and the asserts reject a null id or name.
		/// </summary>
		public Owner(OwnerId id, OwnerName name, uint level = NoLevel)
		{
			PriroraAssert.Assert(id != null);
			PriroraAssert.Assert(name != null);

			_id = id;
			_name = name;
			_level = level;
		}

		private Owner()
		{
			_id = OwnerId.None;
			_name = OwnerName.None;
			_level = NoLevel;
		}

		public static readonly Owner None = new Owner();
		#endregion

		#region Attributes
		public OwnerId                         Id     => _id;
		public OwnerName                       Name   => _name;
		public uint                            Level  => _level;

		public const uint NoLevel = 0;
		#endregion

		#region Implements IEquatable
		public bool Equals(Owner other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(other, this))
			{
				return true;
			}

			return Id.Equals(other.Id) && Name.Equals(other.Name) && Level == other.Level;
		}
		#endregion

		#region Comparable
		public override bool Equals(object obj) => Equals(obj as Owner);

		public override int GetHashCode() => (Id.GetHashCode() * 397 ^ Name.GetHashCode()) * 397 ^ (int) Level;

		public override string ToString()
		{
			// Compares by value rather than by reference, so None and any owner equal to it both
			// print "None"; other owners print as id, name and "[level 2]".
			if (Equals(None))
			{
				return "None";
			}

			return $"{Id} {Name} [level {Level}]";
		}
		#endregion
	}
}
