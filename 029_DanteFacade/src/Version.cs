using System;

namespace DanteFacade
{
	/// <summary>A Dante version (dante_version: major.minor.bugfix); <see cref="Null"/> when none is known.</summary>
	public class Version : IComparable<Version>, IEquatable<Version>
	{
		/// <summary>The version reported when none is available (0.0.0).</summary>
		public static readonly Version Null = new Version(0, 0, 0);

		public Version(int major, int minor, int bugfix)
		{
			Major = major;
			Minor = minor;
			Bugfix = bugfix;
		}

		public Version(dante_version version) : this(version.major, version.minor, version.bugfix)
		{
		}

		public int Major { get; }

		public int Minor { get; }

		public int Bugfix { get; }

		public int CompareTo(Version other)
		{
			if (ReferenceEquals(other, null)) return 1;
			int c = Major.CompareTo(other.Major);
			if (c == 0) c = Minor.CompareTo(other.Minor);
			if (c == 0) c = Bugfix.CompareTo(other.Bugfix);
			return c;
		}

		public bool Equals(Version other)
		{
			return CompareTo(other) == 0;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Version);
		}

		public override int GetHashCode()
		{
			return (Major << 24) ^ (Minor << 16) ^ Bugfix;
		}

		public static bool operator <(Version a, Version b) { return a.CompareTo(b) < 0; }
		public static bool operator >(Version a, Version b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(Version a, Version b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(Version a, Version b) { return a.CompareTo(b) >= 0; }

		public override string ToString()
		{
			return Major + "." + Minor + "." + Bugfix;
		}
	}
}
