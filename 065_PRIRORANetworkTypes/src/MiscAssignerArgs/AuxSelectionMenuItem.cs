/*
 * Describes one entry of an auxiliary selection menu: a display name, a regularity, a regular
 * number, an index and a tablet connection command, all serialized as data members. The last four
 * are fixed at construction, and only DisplayName can be changed afterwards. Equality and the hash
 * code both use all five values, so renaming an item changes its identity and hash code.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.TabletBridge;

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
	[DataContract]
	public class AuxSelectionMenuItem : IEquatable<AuxSelectionMenuItem>
	{
		[DataMember]
		private string m_displayName = "";

		[DataMember]
		private readonly AssignerRegularity m_regularity;
		[DataMember]
		private readonly int m_regular;
		[DataMember]
		private readonly int m_index;
		[DataMember]
		private readonly TabletConnectionCommand m_command;

		public AuxSelectionMenuItem(string displayName, AssignerRegularity regularity, int regular, int index, TabletConnectionCommand cmd)
		{
			m_displayName = displayName;
			m_regularity = regularity;
			m_regular = regular;
			m_index = index;
			m_command = cmd;
		}

		/// <summary>
		/// Folds the five fields together by multiplying by 397 and XOR-ing in the next field, with
		/// unchecked arithmetic so that overflow wraps. For example, with a null name,
		/// (int)regularity 2 and regular 5, the value is 0 ^ 2 = 2, then 2 * 397 = 794 ^ 5 = 799.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = ((m_displayName != null ? m_displayName.GetHashCode() : 0) * 397) ^ (int)m_regularity;
				hashCode = (hashCode * 397) ^ m_regular;
				hashCode = (hashCode * 397) ^ m_index;
				hashCode = (hashCode * 397) ^ (int)m_command;
				return hashCode;
			}
		}

		public string DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public int Regular
		{
			get { return m_regular; }
		}

		public AssignerRegularity Regularity
		{
			get { return m_regularity; }
		}

		public int Index
		{
			get { return m_index; }
		}

		public TabletConnectionCommand Command
		{
			get { return m_command; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// An exact type match is required, so an instance of a derived type never equals a
			// base instance.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((AuxSelectionMenuItem)obj);
		}

		public bool Equals(AuxSelectionMenuItem other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
				return true;

			// The display name is compared ordinally, so two names that differ only in case make
			// the items unequal.
			return string.Equals(m_displayName, other.m_displayName, StringComparison.Ordinal) &&
				   m_regularity == other.m_regularity &&
				   m_regular == other.m_regular && 
				   m_index == other.m_index &&
				   m_command == other.m_command;
		}
	}
}
