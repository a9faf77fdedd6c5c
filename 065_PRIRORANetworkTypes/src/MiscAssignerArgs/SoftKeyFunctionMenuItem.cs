/*
 * Describes one soft-key function menu entry and carries it over both protobuf-net and
 * DataContract serialization. Five fixed values form its identity: function name, regularity,
 * regular number, index and location. GetFunctionId turns exactly these five into a
 * NetworkFunctionId. The display-related texts and the IsDisplayNumber flag can vary without
 * affecting Equals or GetHashCode.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
	[ProtoContract, DataContract]
	public class SoftKeyFunctionMenuItem : IEquatable<SoftKeyFunctionMenuItem>
	{
		/// <summary>
		/// The ProtoMember numbers 1 to 10 are the wire field tags, so changing or reusing one
		/// breaks compatibility with peers that still use the old numbering.
		/// </summary>
		[ProtoMember(1), DataMember]
		private string m_displayName = string.Empty;

		[ProtoMember(2), DataMember]
		private readonly string m_functionName = string.Empty;

		[ProtoMember(3), DataMember]
		private readonly AssignerRegularity m_regularity;

		[ProtoMember(4), DataMember]
		private readonly int m_regular;

		[ProtoMember(5), DataMember]
		private readonly int m_index;

		[ProtoMember(6), DataMember]
		private readonly AssignerFunctionLocation m_location;

		[ProtoMember(7), DataMember] 
		private readonly bool m_isDisplayNumber;

		[ProtoMember(8), DataMember]
		private string m_contextDisplay = string.Empty;

		[ProtoMember(9), DataMember]
		private string m_buttonDisplayName = string.Empty;

		[ProtoMember(10), DataMember]
		private string m_displayNameWithContext = string.Empty;

		/// <summary>
		/// The three optional texts are turned into empty strings when null, but displayName and
		/// functionName are stored exactly as passed, so they may still be null.
		/// </summary>
		public SoftKeyFunctionMenuItem(string displayName, string functionName, AssignerRegularity regularity, int regular, int index, 
			AssignerFunctionLocation location, bool isDisplayNumber, string contextDisplay = null, string buttonDisplayName = null,
			string displayNameWithContext = null)
		{
			m_displayName = displayName;
			m_functionName = functionName;
			m_regularity = regularity;
			m_regular = regular;
			m_index = index;
			m_location = location;
			m_isDisplayNumber = isDisplayNumber;
			m_contextDisplay = contextDisplay ?? string.Empty;
			m_buttonDisplayName = buttonDisplayName ?? string.Empty;
			m_displayNameWithContext = displayNameWithContext ?? string.Empty;
		}

		/// <summary>
		/// Serializers use this constructor, so every field keeps its initializer (empty strings,
		/// zeros) until it is filled from the stream.
		/// </summary>
		public SoftKeyFunctionMenuItem()
		{
		}

		public string DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public string Name
		{
			get { return m_functionName; }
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

		public AssignerFunctionLocation Location
		{
			get { return m_location; }
		}

		public bool IsDisplayNumber
		{
			get { return m_isDisplayNumber; }
		}

		public string ContextDisplay
		{
			get { return m_contextDisplay; }
			set { m_contextDisplay = value; }
		}

		public string ButtonDisplayName
		{
			get { return m_buttonDisplayName; }
			set { m_buttonDisplayName = value; }
		}

		public string DisplayNameWithContext
		{
			get { return m_displayNameWithContext; }
			set { m_displayNameWithContext = value; }
		}

		public NetworkFunctionId GetFunctionId()
		{
			// Builds a new NetworkFunctionId on every call, from the same five values that Equals
			// and GetHashCode use.
			return new NetworkFunctionId(Name, Regularity, Regular, Index, Location);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as SoftKeyFunctionMenuItem);
		}

		public bool Equals(SoftKeyFunctionMenuItem other)
		{
			// If parameter is null return false.
			if (other == null)
			{
				return false;
			}

			// Return true if the fields match:

			if ((object)other == this)
				return true;

			// The string == operator compares Name ordinally and treats two null names as equal.
			// Display texts and IsDisplayNumber are ignored.
			return (other.Name == Name) && (other.Regularity == Regularity)
				&& (other.Regular == Regular) && (other.Index == Index) && (other.Location == Location);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// A null function name counts as 0. The other four fields are then folded in by
				// multiplying by 397 and XOR-ing, with unchecked arithmetic so that overflow
				// wraps.
				int hashCode = m_functionName != null ? m_functionName.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (int)m_regularity;
				hashCode = (hashCode * 397) ^ m_regular;
				hashCode = (hashCode * 397) ^ m_index;
				hashCode = (hashCode * 397) ^ (int)m_location;
				return hashCode;
			}
		}

		public override string ToString()
		{
			StringBuilder deviceName = new StringBuilder();

			// Produces the name, then a double-quote character and a space, then regularity,
			// regular and index separated by spaces.
			deviceName.Append(Name).Append("\" ").
					Append(Regularity).Append(" ").Append(Regular).Append(" ").
					Append(Index);

			return deviceName.ToString();
		}
	}
}
